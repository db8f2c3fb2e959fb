/// <summary>
/// Describes input an ability asks for before it runs: the base holds the ability, MenuPreInput
/// adds choice items, and SelectCardPreInput adds a message, a card count and a filter.
/// </summary>
public class CardAbilityPreInput
{
    public CardAbility Ability;
    public CardAbilityPreInput(CardAbility ab)
    {
        this.Ability = ab;
    }
}
public class MenuPreInput : CardAbilityPreInput
{
    public ChoiceItem[] Items;
    public MenuPreInput(CardAbility ab, ChoiceItem[] items) : base(ab) { Items = items; }
}
public class SelectCardPreInput : CardAbilityPreInput
{
    public string action = "Select";
    public string Message;
    public int Count, MinCount;
    public GameCardFilterDelegate Filter;
    public bool SelectFromHand;
    public bool ZoomTint;
    public SelectCardPreInput(CardAbility ab, string amsg, int acount, GameCardFilterDelegate dlg)
        : base(ab)
    {
        Message = amsg;
        Count = acount;
        Filter = dlg;
    }
}
