/// <summary>
/// Conditions a card ability can name; None is the zero, default value.
/// </summary>
public enum CardAbilityCondition
{
    None,
    BasePlayed,
    Min1Base,
    Min2Bases,
    Min3Bases,
    OppMin1Base,
    OppMin2Bases,
    Min1Trade
}
