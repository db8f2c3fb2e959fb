/*
 * Replayable end-of-turn move that hands off to the state's EndTurn; its description reads the
 * current player and turn counter.
 */
using Card = GameCard;

public class EndTurnMove : GameMove
{

    public EndTurnMove()
    {

    }

    public override string GetDescription(IGameState state)
    {
        return string.Format("{0} ends turn {1}", state.CurrentPlayer.name, state.Tracker.Turn);
    }

    public override void Execute(IGameState state)
    {
        base.Execute(state);
        state.EndTurn();

    }
}
