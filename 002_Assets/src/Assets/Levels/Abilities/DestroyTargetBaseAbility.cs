/*
 * Lets the current player destroy up to one of the opponent's attackable bases without spending
 * combat. AttackCardLogic supplies the candidates. Process discards each chosen card as destroyed,
 * updates the tracker, notifies the campaign and scraps the card when required.
 */
using System.Collections.Generic;
using System.Linq;

    public class DestroyTargetBaseAbility : TargetedCardAbility
    {
        public override TargetedCardSelection GetSelection(GameContext ctx)
        {
            GamePlayer opp = ctx.game.NextPlayer;
            bool isTargetAttackable; // discard var
            // int.MaxValue is passed as the amount and the out flag is not used. Cards marked
            // damageDestroyOnly are then removed from the options.
            IEnumerable<GameCard> ls = AttackCardLogic.GetAttackables(ctx.game, opp, int.MaxValue, out isTargetAttackable);
            ls = ls.Where(c => !c.def.damageDestroyOnly);
            return new TargetedCardSelection(this, ctx.card, 0, 1, ls.ToList());
        }

        public override void Process(GameContext ctx, CardAbilityInput[] inputs)
        {
            GameState gs = ctx.game;
            foreach (CardAbilityInput cai in inputs)
            {
                GameCard gc = cai.SelectedCard;
                gs.ActionTaker.ShowMessage("Destroy Target Base: " + gc.def.name, ctx, GameMessageType.Normal);
                gs.DiscardCard(gc, CardMovedReason.Destroy);
                if (gs.IsSinglePlayerHuman)
                {
                    gs.Tracker.BasesDestroyedInThisTurn++;
                    gs.Tracker.BasesDestroyedWithoutCombat++;
                }
                gs.Campaign.PostDestroyBaseAction(gc);
                // Scrapping comes after the discard and the campaign hook. It happens when either
                // the card's definition or this card instance calls for it.
                if (gc.def.scrapOnDestroy || gc.scrapOnDiscard)
                {
                    gs.ScrapCard(gc);
                }
            }
        }
        public override string GetDescription()
        {
            return "Destroy Target Base";
        }
    }
