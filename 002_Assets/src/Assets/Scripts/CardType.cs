/// <summary>
/// Kinds of card; None is the zero, default value.
/// </summary>
public enum CardType
{
    None,
    Ship,
    Base,
    Gambit,
    Mission,
    Hero,
    SrEvent
}
