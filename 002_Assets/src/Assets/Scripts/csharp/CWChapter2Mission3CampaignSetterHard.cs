/// <summary>
/// Sets the current player's combat to 2 at creation; at each turn start, after the base StartTurn,
/// AI players gain 3 combat and humans 2.
/// </summary>
public class CWChapter2Mission3CampaignSetterHard : CampaignSetter
{
	public override void StartTurn(GameState game)
	{
		base.StartTurn(game);
		if (game.currentPlayer.IsAi)
			game.SetCombat(game.CurrentPlayer, game.CurrentPlayer.combat + 3);
		else
			game.SetCombat(game.CurrentPlayer, game.CurrentPlayer.combat + 2);
	}

	public override void OnGameCreated(GameState gs)
	{
		gs.CurrentPlayer.combat = 2;
	}
}
