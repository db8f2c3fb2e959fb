/*
 * Replaces end-of-turn handling without calling base EndTurn: runs cleanup discarding for the
 * current player and draws six cards for them.
 */
namespace Veltalio.StarRealms.Levels
{
    public class SolarWindsHardCampaignSetter : CampaignSetter
    {
        public SolarWindsHardCampaignSetter()
            : base()
        {
        }

        public override void EndTurn(GameState game)
        {
            game.DiscardPlayerCards(game.currentPlayer, 0, CardMovedReason.Cleanup);
            for (int i = 0; i < 6; i++)
            {
                game.DrawCard(game.currentPlayer);
            }
            // Only a non-AI player has to discard one card afterward; the AI skips this step.
            if (!game.currentPlayer.IsAi)
            {
                game.DiscardAtStart(game.currentPlayer, 1);
            }
        }
    }
}
