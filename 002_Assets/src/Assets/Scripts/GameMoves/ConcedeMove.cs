/*
 * Replayable record of one player conceding; Execute turns the stored id back into a player and
 * passes it to the state's concede logic.
 */
using Card = GameCard;


/// <summary>
/// contains enough info to replay one player action
/// </summary>
public class ConcedeMove : GameMove
{
    public int PlayerId;

    public ConcedeMove()
    {

    }

    public ConcedeMove(int playerId)
    {
        PlayerId = playerId;
    }

    public override string GetDescription(IGameState state)
    {
        return string.Format("{0} conceded", state.GetPlayer(PlayerId));
    }

    public override void Execute(IGameState state)
    {
        base.Execute(state);
        state.Concede(state.GetPlayer(PlayerId));
    }

}
