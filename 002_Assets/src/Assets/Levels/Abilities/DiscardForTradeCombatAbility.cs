/*
 * Lets the current player discard cards from hand, other than the card using the ability, in
 * return for trade or combat. The isTrade and isCombat flags choose the mode. With one flag, the
 * reward is paid for each discarded card; with both flags, it is paid once, as both trade and
 * combat. GetSelection reuses GetDescription as the prompt and uses min and max as the selection
 * bounds.
 */
using System.Collections.Generic;
using System.Linq;
using Qualenia.Xml;

    public class DiscardForTradeCombatAbility : TargetedCardAbility
    {
        [FromXmlAttribute]
        public int min;
        [FromXmlAttribute]
        public bool isCombat;
        [FromXmlAttribute]
        public bool isTrade;
        [FromXmlAttribute]
        public int max = 1;
        [FromXmlAttribute]
        public int rewardValue = 1;

        /// <summary>
        /// With isCombat, max 2 and rewardValue 1, this reads "Discard up to 2 cards; receive 1
        /// combat for each card discarded". With both flags set, the prefix becomes "You must
        /// discard" and no per-card suffix is added.
        /// </summary>
        public override string GetDescription()
        {
            string s = string.Empty;
            string prefix = "Discard up to";
            string suffix = "for each card discarded";
            if (isTrade && isCombat)
            {
                s = "combat and trade";
                prefix = "You must discard";
                suffix = string.Empty;
            }
            else if (isCombat)
            {
                s = "combat";
            }
            else if (isTrade)
            {
                s = "trade";
            }
            return $"{prefix} {max} cards; receive {rewardValue} {s} {suffix}";
        }

        public override TargetedCardSelection GetSelection(GameContext ctx)
        {
            string desc = GetDescription();
            // The ability's own card is excluded, so it is never among the options.
            IEnumerable<GameCard> ls = ctx.game.CurrentPlayer.hand.Where(c => c != ctx.card);
            return new TargetedCardSelection(desc, min, max, ls.ToList(), this, ctx.card);
        }

        public override void Process(GameContext ctx, CardAbilityInput[] inputs)
        {
            GameState gs = ctx.game;

            // In the combined mode the reward is added once, before any discards. With rewardValue
            // 2, discarding one card or three cards both yield +2 trade and +2 combat.
            if (isTrade && isCombat)
            {
                GameLogScript.LogEntry(ctx.game.CurrentPlayer.name + " is discarding for trade and combat.");
                ctx.game.SetTrade(ctx.game.CurrentPlayer, ctx.game.CurrentPlayer.trade + rewardValue, ctx);
                ctx.game.Tracker.TradeGainedInThisTurn += rewardValue;
                ctx.game.SetCombat(ctx.game.CurrentPlayer, ctx.game.CurrentPlayer.combat + rewardValue, ctx);
                ctx.game.Tracker.CombatGainedInThisTurn += rewardValue;
                foreach (CardAbilityInput cai in inputs)
                {
                    gs.DiscardCard(cai.SelectedCard, CardMovedReason.Discard);
                }
            }
            else
            {
                // In per-card mode each discard pays rewardValue, so three cards with isCombat and
                // rewardValue 2 give +6 combat. With neither flag set, the cards are discarded and
                // nothing is gained.
                foreach (CardAbilityInput cai in inputs)
                {
                    gs.ActionTaker.ShowMessage("Discarding " + cai.SelectedCard.def.name, ctx, GameMessageType.Normal);
                    gs.DiscardCard(cai.SelectedCard, CardMovedReason.Discard);
                    if (isCombat)
                    {
                        GameLogScript.LogEntry(ctx.game.CurrentPlayer.name + " is discarding for combat.");
                        ctx.game.SetCombat(ctx.game.CurrentPlayer, ctx.game.CurrentPlayer.combat + rewardValue, ctx);
                        ctx.game.Tracker.CombatGainedInThisTurn += rewardValue;
                    }
                    else if (isTrade)
                    {
                        GameLogScript.LogEntry(ctx.game.CurrentPlayer.name + " is discarding for trade.");
                        ctx.game.SetTrade(ctx.game.CurrentPlayer, ctx.game.CurrentPlayer.trade + rewardValue, ctx);
                        ctx.game.Tracker.TradeGainedInThisTurn += rewardValue;
                    }
                }
            }
        }
    }
