/*
 * Plays a batch of cards in one move, keeping only their ids so it serializes and resolves back to
 * cards through the state.
 */
using System.Collections.Generic;
using System.Linq;

using Card = GameCard;

public class PlayAll2Move : GameMove
{
    public int[] cardIds;

    public PlayAll2Move()
    {
    }

    public PlayAll2Move(IEnumerable<Card> cards)
    {
        cardIds = cards.Select(c => c.CardId).ToArray();
    }

    public IEnumerable<Card> GetCards(IGameState state)
    {
        return cardIds.Select(state.FindCard);
    }

    public override void Execute(IGameState state)
    {
        base.Execute(state);
        state.PlayAll2(GetCards(state));
    }

    public override string GetDescription(IGameState state)
    {
        return "Play all";
    }

    protected override int GetExtraTime(IGameState state)
    {
        // One unit per card, so an empty batch gives 0, unlike the base default of 1.
        return cardIds.Length;
    }
}
