/*
 * Makes the first card acquired in a turn free when its faction suits the current player: Blob for
 * an AI player, Machine_Cult for a human one. Any acquisition sets a flag that turns the discount
 * off until EndTurn clears it, so the order is clear, acquire, then the flag blocks further free
 * cards.
 */
namespace Veltalio.StarRealms.Levels
{
    public class Level33CampaignSetter : CampaignSetter
    {
        /// <summary>
        /// Set by any acquisition, even an off-faction or full-price one.
        /// </summary>
        bool playerBought;

        public Level33CampaignSetter()
            : base()
        {
        }

        public override void EndTurn(GameState game)
        {
            this.playerBought = false;
            base.EndTurn(game);
        }

        public override int GetAcquireCost(GameCard gc)
        {
            if (!this.playerBought && gc.game.currentPlayer.IsAi && gc.def.IsFaction(StarRealmsFaction.Blob))
            {
                return 0;
            }
            if (!this.playerBought && !gc.game.currentPlayer.IsAi && gc.def.IsFaction(StarRealmsFaction.Machine_Cult))
            {
                return 0;
            }

            return gc.def.tradeCost;
        }

        public override void OnPostCardAcquired(GameState gs, GameCard acquiredCard)
        {
            // Only applies after the first card acquired.
            this.playerBought = true;
            base.OnPostCardAcquired(gs, acquiredCard);
        }

    }
}
