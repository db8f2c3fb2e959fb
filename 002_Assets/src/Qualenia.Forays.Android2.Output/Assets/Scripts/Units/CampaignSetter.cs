public class CampaignAcquireBasesToHand : CampaignSetter
{
    public override bool AcquireToHand(GameState gs, GameCard gc)
    {
        return gc.def.cardType == CardType.Base;
    }
}

public class CampaignC6Boss : CampaignSetter
{
    public override bool IsCombatApplicable(GameState gs, int damage)
    {
        if (gs.currentPlayer.IsAi)
            return true;

        return damage >= gs.NextPlayer.authority;
    }

    public override bool IsChangeApplicable(GamePlayer p, PlayerVar pv, ref int newValue)
    {
        if (p.IsAi && pv == PlayerVar.Authority && newValue > 0)
            return false;

        return true;
    }
}
