/*
 * Lets the human buy Machine Cult cards one trade cheaper, never below 1, so cost 5→4 and 1→1.
 */
using System;
using System.Linq;

public class CWChapter2Mission2CampaignSetter : CampaignSetter
{
	public override int GetAcquireCost(GameCard gc) {
		var game = gc.game;
		return gc.def.IsFaction(StarRealmsFaction.Machine_Cult) && game.currentPlayer == game.HumanPlayer ? Math.Max(1, gc.def.tradeCost - 1) : gc.def.tradeCost;
	}
}
