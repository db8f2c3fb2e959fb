/*
 * Sets up a hard campaign level that turns AI bases into outposts and sets the next player's trade
 * or combat when a turn ends. OnGameCreated gives the first player their resource and converts the
 * AI bases in hand and deck. AcquireToHand converts bases the AI acquires later. EndTurn sets up
 * the next player before the base end-of-turn logic runs.
 */
namespace Veltalio.StarRealms.Levels
{
    public class Level34HardCampaignSetter : CampaignSetter
    {

        public Level34HardCampaignSetter()
            : base()
        {
        }

        public override void EndTurn(GameState game)
        {
            if (game.currentPlayer.IsAi)
            {
                // The opponent of whoever ends the turn gets a fixed amount: the human gets 6
                // trade after an AI turn, and the AI gets 5 combat after a human turn.
                game.SetTrade(game.NextPlayer, 6);
            }
            else
            {
                game.SetCombat(game.NextPlayer, 5);
            }
            base.EndTurn(game);
        }
        public override bool AcquireToHand(GameState gs, GameCard gc)
        {
            if (gs.currentPlayer.IsAi && gc.def.IsBase)
            {
                // The flag is set on the card's definition object before the base acquire logic
                // runs.
                gc.def.isOutpost = true;
            }
            return base.AcquireToHand(gs, gc);
        }

        public override void OnGameCreated(GameState gs)
        {
            if (!gs.currentPlayer.IsAi)
            {
                gs.currentPlayer.trade = 6;
            }
            else
            {
                gs.currentPlayer.combat = 5;
            }
            // Set all AI bases to be outposts.
            for (int i = 0; i < gs.players.Length; ++i)
            {
                if (gs.players[i].IsAi)
                {
                    GamePlayer gp = gs.players[i];
                    gp.hand.ForEach(
                        delegate(GameCard card)
                        {
                            if (card.def.IsBase)
                            {
                                card.def.isOutpost = true;
                            }
                        });
                    gp.deck.ForEach(
                        delegate(GameCard card)
                        {
                            if (card.def.IsBase)
                            {
                                card.def.isOutpost = true;
                            }
                        });
                }
            }
        }

    }
}
