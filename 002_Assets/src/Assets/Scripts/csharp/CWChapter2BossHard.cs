/// <summary>
/// Makes Machine Cult ships cost zero for any non-human current player, and answers AcquireToHand
/// true only for bases.
/// </summary>
class CWChapter2BossHard : CampaignSetter {

	public override int GetAcquireCost(GameCard gc) {
		var game = gc.game;
		return gc.def.IsFaction(StarRealmsFaction.Machine_Cult) && gc.def.cardType == CardType.Ship && game.currentPlayer != game.HumanPlayer ? 0 : gc.def.tradeCost;
	}

	public override bool AcquireToHand(GameState gs, GameCard gc)
	{
		return gc.def.IsBase;
	}
}
