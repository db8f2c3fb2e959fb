/// <summary>
/// How long a turn may take in an online game: Realtime or Long.
/// </summary>
public enum OnlineGameTurnTime
{
    Realtime,
    Long
}
