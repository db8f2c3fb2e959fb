/// <summary>
/// Level 3 with SurviveTurn raised to 40; everything else is inherited.
/// </summary>
public class Level3HardCampaignSetter : Level3CampaignSetter
{
	public Level3HardCampaignSetter()
	{
		SurviveTurn = 40;
	}
}
