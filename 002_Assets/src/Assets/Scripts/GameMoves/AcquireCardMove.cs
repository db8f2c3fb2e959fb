/*
 * A move that acquires one card, stored by card id and looked up in the state again when executed
 * or described.
 */
using Card = GameCard;

public class AcquireCardMove : GameCardMove
{
    public AcquireCardMove()
    {
    }

    public AcquireCardMove(Card gc)
    {
        GameCardId = gc.CardId;
    }

    public override void Execute(IGameState state)
    {
        base.Execute(state);
        state.AcquireCard(GetCard(state));
    }

    public override string GetDescription(IGameState state)
    {
        return "Acquiring " + GetCard(state).def.DisplayName;
    }
}
