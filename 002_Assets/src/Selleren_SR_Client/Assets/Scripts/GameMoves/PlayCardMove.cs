using Card = GameCard;

public class PlayAllMove : GameMove
{
    public PlayAllMove()
    {

    }

    public override void Execute(IGameState state)
    {
        base.Execute(state);
        state.PlayAll();
    }

    public override string GetDescription(IGameState state)
    {
        return "Play all";
    }

    protected override int GetExtraTime(IGameState state)
    {
        return state.CurrentPlayer.hand.Count;
    }
}
