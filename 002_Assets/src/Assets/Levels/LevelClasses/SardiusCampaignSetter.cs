/*
 * Adds cards to the AI's bases every fourth turn of a campaign. CalcAddedCard picks a fixed named
 * card for turns 4 through 28, and after that a random card from the GambitCardsOnly definitions.
 * EndTurn creates each named card as a base in the AI's permanents. The base end-of-turn logic
 * then runs for both players.
 */
using System;
using System.Linq;
using com.belvaro;

namespace Veltalio.StarRealms.Levels
{
    public class SardiusCampaignSetter : CampaignSetter
    {

        public SardiusCampaignSetter()
            : base()
        {
        }

        protected GameCardDef GetRandomGambit(GameState game)
        {
            GameCardDef[] gcs = CardDefs.Instance.cardDefs.Values.Where(cd => cd.expansion == StarRealmsExpansion.GambitCardsOnly).ToArray();
            return gcs[game.Random.Range(gcs.Length)];
        }

        public virtual string CalcAddedCard(GameState game)
        {
            int t = game.Tracker.Turn;
            QualeniaLogger.Log("Calculating added card for turn=" + t);
            // Turns not divisible by 4 add nothing. Turn 0 passes this check and falls through to
            // the random default.
            if ((t % 4) != 0)
            {
                return null;
            }
            // Halving maps turn 4 to case 2, turn 8 to case 4, and so on up to turn 28 and case
            // 14. Turn 32 gives 16, which means a random gambit.
            t = t / 2;
            switch (t)
            {
                case 2:
                    return "Frontier Fleet";
                case 4:
                    return "Political Maneuver";
                case 6:
                    return "Smuggling Run";
                case 8:
                    return "Rise to Power";
                case 10:
                    return "Bold Raid";
                case 12:
                    return "Unlikely Alliance";
                case 14:
                    return "Surprise Assault";
                default:
                    return GetRandomGambit(game).name;
            }
        }

        public override void EndTurn(GameState game)
        {
            if (game.currentPlayer.IsAi)
            {
                string addedCards = CalcAddedCard(game);
                if (addedCards != null)
                {
                    // The result may list several names separated by commas, and each one is
                    // created in turn.
                    string[] newCards = addedCards.Split(new char[]{','});
                    foreach (string name in newCards)
                    {
                        game.ActionTaker.ShowMessage("Adding " + name, null, GameMessageType.Normal);
                        game.CreateCardIntoGame(
                            name,
                            game.currentPlayer, 
                            game.currentPlayer.mPermanents, 
                            CardLoc.Base);
                    }
                }
            }
            base.EndTurn(game);
        }
    }
}
