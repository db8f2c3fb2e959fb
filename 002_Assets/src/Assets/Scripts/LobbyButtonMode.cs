/// <summary>
/// The states a lobby game button shows; every state except the two Challenge ones comes in a plain
/// and a League form.
/// </summary>
public enum LobbyButtonMode
{
    Challenge,
    ChallengeInactive,
    YourTurn,
    YourTurnLeague,
    TheirTurn,
    TheirTurnLeague,
    YouWon,
    YouWonLeague,
    YouLost,
    YouLostLeague,
    PleaseWaitMatching,
    PleaseWaitMatchingLeague
}
