/// <summary>
/// Where a card lies in the game; Null, the enum's zero value, comes first.
/// </summary>
public enum CardLoc
{
    Null,
    Hand,
    Deck,
    Discard,
    Played,
    Base,
    Missions,
    CenterRow,
    ExplorerRow,
    MainDeck,
    OtherPlayerHand,
    OtherPlayerDiscard
}
