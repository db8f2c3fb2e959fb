/*
 * Picks a random card for the bounty whose cost rises with the turn number.
 */
using System;
using System.Linq;
using com.belvaro;

namespace Veltalio.StarRealms.Levels
{
    public class BountyHardCampaignSetter : BountyCampaignSetter
    {
        public BountyHardCampaignSetter()
            : base()
        {
        }

        public override GameCardDef CalcCreateCard(GameState game)
        {
            int t = game.Tracker.Turn;
            // Integer division raises the cost by one every four turns, capped at 8: turn 1 gives
            // 2, turn 5 gives 3, turn 25 gives 8.
            int cost = Math.Min(8, (t - 1) / 4 + 2);
            return GetRandomCardByCost(game, cost);
        }
    }
}
