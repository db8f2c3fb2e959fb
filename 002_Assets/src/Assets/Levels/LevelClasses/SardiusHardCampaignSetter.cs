/*
 * From turn 16 on, the added card is two random gambits whose names are joined with a comma;
 * before that, the base rule decides.
 */
namespace Veltalio.StarRealms.Levels
{
    public class SardiusHardCampaignSetter : SardiusCampaignSetter
    {
        public SardiusHardCampaignSetter()
            : base()
        {
        }

        public override string CalcAddedCard(GameState game)
        {
            int t = game.Tracker.Turn;
            // Turn 15 still uses the base rule.
            if (t >= 16)
            {
                GameCardDef def1 = GetRandomGambit(game);
                GameCardDef def2 = GetRandomGambit(game);
                return def1.name + "," + def2.name;
            }
            return base.CalcAddedCard(game);
        }
    }
}
