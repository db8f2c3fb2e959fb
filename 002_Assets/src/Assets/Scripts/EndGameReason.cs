/// <summary>
/// Why a game ended; it is passed with the winner to IAppUi.EndGame.
/// </summary>
public enum EndGameReason
{
    AuthorityWin,
    MissionsCompleted,
    TimeOut
}
