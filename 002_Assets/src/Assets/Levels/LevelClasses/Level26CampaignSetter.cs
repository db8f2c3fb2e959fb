/*
 * Answers true for every acquired card except one named Explorer.
 */
namespace Veltalio.StarRealms.Levels
{
    public class Level26CampaignSetter : CampaignSetter
    {

        public Level26CampaignSetter()
            : base()
        {
        }

        public override bool AcquireToHand(GameState gs, GameCard gc)
        {
            return gc.def.name != "Explorer";
        }
    }
}
