// A page of a player's cards on the mission briefing.
public class CardPage
{
    public string pageName;
    public CardQty[] cards;
}
