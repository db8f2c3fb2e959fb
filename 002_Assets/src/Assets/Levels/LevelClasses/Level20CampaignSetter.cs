/*
 * At the end of each turn, the current player gets the cheapest center-row card: they are credited
 * its trade cost, then acquire it, and then base end-of-turn handling runs.
 */
using com.belvaro;

namespace Veltalio.StarRealms.Levels
{
    public class Level20CampaignSetter : CampaignSetter
    {
        public Level20CampaignSetter()
            : base()
        {
        }

        public override void EndTurn(GameState game)
        {
            GameCard choice = null;
            foreach (GameCard gc in game.CenterRowCardList)
            {
                // Strict less-than keeps the first card on ties; costs 3, 2, 2 pick the first 2.
                if (choice == null || gc.def.tradeCost < choice.def.tradeCost)
                {
                    choice = gc;
                }
            }
            // An empty center row skips the smuggling, but base EndTurn still runs.
            if (choice != null)
            {
                game.ActionTaker.ShowMessage("Smuggling " + choice.def.name, null, GameMessageType.Normal);
                game.SetTrade(game.currentPlayer, game.currentPlayer.trade + choice.def.tradeCost);
                game.AcquireCard(choice);
            }
            base.EndTurn(game);
        }
    }
}
