namespace Veltalio.StarRealms.Levels
{
    public class Level31CampaignSetter : CampaignSetter
    {

        public Level31CampaignSetter()
            : base()
        {
        }

        // Update statistics for any human scrapped card so that it can be applied to win conditions.
        public override bool ScrapCard(GameState gs, ref GameCard gc)
        {
            if (gc.owner == gs.HumanPlayer)
            {
                // Only scraps from hand or discard are counted; other locations are not tallied.
                if (gc.loc == CardLoc.Hand || gc.loc == CardLoc.Discard)
                {
                    gs.Tracker.TotalScrapHandDiscard++;
                }
            }
            // The card is not removed from the game; it moves to discard, passed along with the
            // next player.
            gs.MoveCard(gc, CardLoc.Discard, CardMovedReason.Discard, gs.NextPlayer, true);

            return true;
        }
    }
}
