/*
 * Ends the game on timeout for a stored winner, marking that player as the timeout winner before
 * ending the game.
 */
using Card = GameCard;

public class EndGameMove : GameMove
{
    /// <summary>
    /// One-based: 1 looks up player 0 and 2 looks up player 1.
    /// </summary>
    public int winnerIdx;
    public EndGameMove()
    {

    }

    public EndGameMove(int winnerIdx)
    {
        this.winnerIdx = winnerIdx;
    }

    public override string GetDescription(IGameState state)
    {
        var p = state.GetPlayer(winnerIdx -1);
        return string.Format("{0} wins the game", p.name);
    }

    public override void Execute(IGameState state)
    {
        base.Execute(state);
        var p = state.GetPlayer(winnerIdx - 1);
        state.SetTimeoutWinner(p);
        state.EndGame(p, EndGameReason.TimeOut);
    }
}
