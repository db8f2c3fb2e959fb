/// <summary>
/// Sets the current player's combat to 2 at creation, then adds 2 combat after the base StartTurn
/// each turn.
/// </summary>
public class CWChapter2Mission3CampaignSetter : CampaignSetter
{
	public override void StartTurn(GameState game)
	{
		base.StartTurn(game);
		game.SetCombat(game.CurrentPlayer, game.CurrentPlayer.combat + 2);
	}

	public override void OnGameCreated(GameState gs)
	{
		gs.CurrentPlayer.combat = 2;
	}
}
