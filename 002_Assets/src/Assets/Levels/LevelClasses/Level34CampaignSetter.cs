/*
 * Gives each player a fixed pool at the start of their turn: 6 trade after an AI turn ends, 5
 * combat after a human turn ends.
 */
namespace Veltalio.StarRealms.Levels
{
    public class Level34CampaignSetter : CampaignSetter
    {

        public Level34CampaignSetter()
            : base()
        {
        }

        public override void EndTurn(GameState game)
        {
            if (game.currentPlayer.IsAi)
            {
                game.SetTrade(game.NextPlayer, 6);
            }
            else
            {
                game.SetCombat(game.NextPlayer, 5);
            }
            base.EndTurn(game);
        }

        public override void OnGameCreated(GameState gs)
        {
            // At game creation the first player gets the matching value directly: 6 trade if not
            // AI, 5 combat if AI.
            if (!gs.currentPlayer.IsAi)
            {
                gs.currentPlayer.trade = 6;
            }
            else
            {
                gs.currentPlayer.combat = 5;
            }
        }
    }
}
