/*
 * Lets the player pick at most one card from the center row or the explorer row that passes an
 * acquire filter, with an optional cost cap, and acquires it for free. GetSelection builds the
 * list of candidates. The chosen card comes back to Process as the first input, and Process moves
 * it to the discard pile or to forceDestination and writes a log entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Qualenia.Xml;

    public class AcquireFreeAbility : TargetedCardAbility
    {
        [FromXmlAttribute]
        public int MaxCost = 0;

        [FromXmlAttribute(IsRequired = true)]
        public AcquireEffectFilter acquireFilter;

        [FromXmlAttribute]
        public CardLoc forceDestination = CardLoc.Discard;

        public override string GetDescription()
        {
            return string.Format("Acquire any {0}{1}{2}",
                AcquireEffectLogic.GetDescription(acquireFilter),
                MaxCost > 0 ? " of cost " + MaxCost + " or less" : " ",
                forceDestination == CardLoc.Discard ? string.Empty : " to " + forceDestination.ToString().ToLower());
        }

        public override TargetedCardSelection GetSelection(GameContext ctx)
        {
            IEnumerable<GameCard> ls = ctx.game.CenterRowCardList.Concat(ctx.game.ExplorerRow).Where(c => AcquireEffectLogic.IsApplicable(acquireFilter, c));
            // A MaxCost of 0 means there is no cap. Otherwise the cap is checked against the
            // adjusted cost from GetAcquireCost, so any active cost reductions count.
            if (MaxCost > 0)
            {
                ls = ls.Where(c => ctx.game.GetAcquireCost(c) <= MaxCost);
            }
            // The minimum is 0 and the maximum is 1, so the player may also choose nothing.
            return new TargetedCardSelection(this, ctx.card, 0, 1, ls.ToList());
        }


        public override void Process(GameContext ctx, CardAbilityInput[] inputs)
        {
            // With no selection, nothing is acquired or logged.
            if (inputs.Length > 0)
            {
                GameState gs = ctx.game;
                GameCard gc = inputs[0].SelectedCard;
                // The discard case uses the overload that takes no destination argument.
                if (forceDestination == CardLoc.Discard)
                {
                    gs.AcquireCard(gc, 0);
                }
                else
                {
                    gs.AcquireCard(gc, 0, forceDestination);
                }
                GameLogScript.LogEntry(string.Format("Acquired {0}", GameLogScript.ColorCardString(gc.def)));
            }
        }
    }
