/*
 * Makes Blob draw abilities give 2 combat and every discard ability give 2 authority, and removes
 * Blob cards from the trade deck. The human wins after surviving SurviveTurn turns.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class Level3CampaignSetter : CampaignSetter
{
	public int SurviveTurn = 20;

	public override void SetupCardDefs()
	{
		base.SetupCardDefs();
		ReplaceCardAbilities((def, ah, ab) =>
			{
				if (def.IsFaction(StarRealmsFaction.Blob) && ab is DrawCardAbility)
				{
					return new AddCombatAbility(2);
				}
				if (ab is DiscardCardAbility)
				{
					return new AddAuthorityAbility(2);
				}

				return ab;
			});
	}

	public override void CreateTradeDeck(GameState owner, List<GameCard> deck, SelectedExpansions exp)
	{
		CardDefs.Instance.CreateStartDeck(owner, deck, exp);
		deck.RemoveAll(x => x.def.IsFaction(StarRealmsFaction.Blob));
		deck.Shuffle(owner.Random);
	}

	public override void EndTurn(GameState game)
	{
		// This check runs first, at the end of either player's turn. The AI's authority is set to
		// 0 before the game ends as an authority win.
		if (game.Tracker.Turn >= SurviveTurn)
		{
			game.AiPlayer.authority = 0;
			game.ActionTaker.EndGame(game.HumanPlayer, EndGameReason.AuthorityWin);
		}
		else if (game.currentPlayer.IsAi)
		{
			game.DiscardPlayerCards(game.currentPlayer, 0, CardMovedReason.Cleanup);
			// AI turns skip the base end of turn. With the default SurviveTurn of 20, turn 21 is
			// caught above, so the two-card draw applies only when SurviveTurn is raised.
			game.DrawCards(game.currentPlayer, game.Tracker.Turn >= 21 ? 2 : 1);
		}
		else
		{
			base.EndTurn(game);
		}
	}
}
