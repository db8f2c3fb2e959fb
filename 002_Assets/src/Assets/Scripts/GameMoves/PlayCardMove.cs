/*
 * Two game moves that hand their work to the game state after running the base move's Execute: one
 * plays a single card together with its ability inputs, the other calls PlayAll for the current
 * player.
 */
using System.Linq;

using Card = GameCard;

public class PlayCardMove : CardInputMove
{
    public PlayCardMove()
    {
    }

    public PlayCardMove(Card gc, CardAbilityInputMap input)
    {
        GameCardId = gc.CardId;
        // The inputs are kept as a list of serialized records, and Execute turns them back into a
        // map with Deserialize before playing the card.
        InputRecs = input.Serialize().ToList();
    }

    public override void Execute(IGameState state)
    {
        base.Execute(state);
        state.PlayCard2(GetCard(state), CardAbilityInputMap.Deserialize(InputRecs));
    }

    public override string GetDescription(IGameState state)
    {
        return "Playing " + GetCard(state).def.DisplayName;
    }
}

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
        // The extra time grows with hand size; for example, a hand of five cards adds 5.
        return state.CurrentPlayer.hand.Count;
    }
}
