/// <summary>
/// Names of the per-player values: Trade, Combat, Authority and DiscardAtStart.
/// </summary>
public enum PlayerVar
{
    Trade,
    Combat,
    Authority,
    DiscardAtStart
}
