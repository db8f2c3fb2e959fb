// whose move a sent message carries, or which player's win ends the game
public enum SrNetworkMessageMoveType
{
    Player1,
    Player2,
    GameCompleteP1Wins,
    GameCompleteP2Wins
}
