/*
 * Makes the AI hard to hurt. The human's combat applies only when it is lethal, and the AI's
 * authority cannot be changed to any positive value.
 */
namespace Veltalio.StarRealms.Levels
{
    public class Level32CampaignSetter : CampaignSetter
    {

        public Level32CampaignSetter()
            : base()
        {
        }

        public override bool IsCombatApplicable(GameState gs, int damage)
        {
            bool isAi = gs.currentPlayer.IsAi;

            // AI combat always applies. Human combat needs damage of at least the opponent's
            // authority: against 20 authority, 15 damage is rejected and 20 is accepted.
            return isAi || damage >= gs.NextPlayer.authority;
        }

        public override bool IsChangeApplicable(GamePlayer p, PlayerVar pv, ref int newValue)
        {
            // Make it so no healing!
            if (p.IsAi && pv == PlayerVar.Authority && newValue > 0)
            {
                // Lowering is rejected as well as raising whenever the result stays positive, so
                // only changes to zero or below go through.
                return false;
            }
            return true;
        }
    }
}
