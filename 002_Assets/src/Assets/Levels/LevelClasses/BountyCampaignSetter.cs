/*
 * Changes how the AI ends its turn in a campaign. The AI skips the base EndTurn: it discards
 * through DiscardPlayerCards with the Cleanup reason, draws four cards and gains a new card in
 * hand whose trade cost rises with the turn number. Candidates are card definitions with an exact
 * cost match from two expansion values. The human player's turns use the base behavior.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.belvaro;

namespace Veltalio.StarRealms.Levels
{
    public class BountyCampaignSetter : CampaignSetter
    {
        public BountyCampaignSetter()
            : base()
        {
        }


        public GameCardDef GetRandomCardByCost(GameState game, int cost)
        {
            List<GameCardDef> ls = new List<GameCardDef>();
            foreach (KeyValuePair<string, GameCardDef> kv in CardDefs.Instance.cardDefs)
            {
                GameCardDef def = kv.Value;
                if (def.tradeCost == cost)
                {
                    if (def.expansion == StarRealmsExpansion.CoreSet || def.expansion == StarRealmsExpansion.GambitShipsOnly)
                    {
                        ls.Add(kv.Value);
                    }
                }
            }
            return ls[game.Random.Range(ls.Count)];
        }

        public virtual GameCardDef CalcCreateCard(GameState game)
        {
            int t = game.Tracker.Turn;
            QualeniaLogger.Log("Calculating added card for turn=" + t);
            // The cost rises by one every four turns and stops at 8: turns 1-4 give 1, turns 5-8
            // give 2, and turn 29 onward gives 8.
            int cost = Math.Min(8, (t - 1) / 4 + 1);

            return GetRandomCardByCost(game, cost);
        }

        public override void EndTurn(GameState game)
        {
            if (game.currentPlayer.IsAi)
            {
                GameCardDef newCardDef = CalcCreateCard(game);
                game.DiscardPlayerCards(game.currentPlayer, 0, CardMovedReason.Cleanup);
                game.DrawCards(game.currentPlayer, 4);
                // Only an override of the virtual CalcCreateCard can return null here, and null
                // skips adding the new card.
                if (newCardDef != null)
                {
                    game.ActionTaker.ShowMessage(newCardDef.name + " joins the Hunters!", null, GameMessageType.Normal);
                    game.CreateCardIntoGame(
                        newCardDef.name,
                        game.currentPlayer,
                        game.currentPlayer.hand,
                        CardLoc.Hand);
                }
            }
            else
            {
                base.EndTurn(game);
            }
        }
    }
}
