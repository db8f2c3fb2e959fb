/// <summary>
/// Events that can set off a card ability; None is the zero, default value.
/// </summary>
public enum CardAbilityTrigger
{
    None,
    Play,
    PrePlay,
    Purchased,
    Action,
    Ally,
    Scrap,
    Mission,
    PreOpponentAttack,
    TriggerShipPlayed,
    TriggerStarEmpireShipPlayed,
    TriggerViperPlayed
}
