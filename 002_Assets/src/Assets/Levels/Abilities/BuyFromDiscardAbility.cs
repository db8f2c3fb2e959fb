/*
 * Lets the current player pick one affordable card from their discard pile, pays its acquire cost
 * out of their trade and returns the card to their hand.
 */
using System.Collections.Generic;
using System.Linq;

    public class BuyFromDiscardAbility : TargetedCardAbility
    {
        public override string GetDescription()
        {
            return "Pay the trade cost of a card in your discard pile and put it into your hand.";
        }

        public override TargetedCardSelection GetSelection(GameContext ctx)
        {
            IEnumerable<GameCard> ls = ctx.game.CurrentPlayer.Discard.Where(c => ctx.game.GetAcquireCost(c) <= ctx.game.CurrentPlayer.trade);
            // Exactly one card must be picked, and only cards whose adjusted cost is at most the
            // current trade are offered: with 4 trade, a card costing 5 is left out.
            return new TargetedCardSelection(this, ctx.card, 1, 1, ls.ToList());
        }

        public override void Process(GameContext ctx, CardAbilityInput[] inputs)
        {
            if (inputs.Length > 0)
            {
                GameState gs = ctx.game;
                GameCard gc = inputs[0].SelectedCard;
                // The cost is looked up again here, so the amount paid is the adjusted cost at the
                // time of processing.
                gs.SetTrade(gs.CurrentPlayer, gs.CurrentPlayer.trade - ctx.game.GetAcquireCost(gc), ctx);
                gs.ReturnToHand(gc);
            }
        }
    }
