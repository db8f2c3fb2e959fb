/*
 * Replaces every trade-gain ability with a variant that heals the AI instead of giving it trade,
 * while human players still gain trade as usual. The trade deck is the normal start deck with
 * every Machine Cult card removed, shuffled with the game's own random source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

class CWChapter2Boss : CampaignSetter {

	public override void SetupCardDefs()
	{
		base.SetupCardDefs();
		// For example, a +3 trade ability becomes CWChapter2AddTradeAbility(3); abilities of any
		// other type are returned as they are.
		ReplaceCardAbilities((def, ah, ab) => {
			if (ab is AddTradeAbility)
			{
				var abil = (AddTradeAbility)ab;
				return new CWChapter2AddTradeAbility(abil.value);
			}

			return ab;
		});
	}

	public override void CreateTradeDeck(GameState owner, List<GameCard> deck, SelectedExpansions exp)
	{
		CardDefs.Instance.CreateStartDeck(owner, deck, exp);
		deck.RemoveAll(x => x.def.IsFaction(StarRealmsFaction.Machine_Cult));
		deck.Shuffle(owner.Random);
	}
}

public class CWChapter2AddTradeAbility : AddTradeAbility
{
	public CWChapter2AddTradeAbility(int v ) : base(v)
	{
	}

	public override void Process(GameContext ctx, CardAbilityInput[] inputs)
	{
		// When the AI is the current player, the value goes to authority: 3 trade becomes +3
		// authority.
		if (ctx.game.currentPlayer.IsAi) {
			ctx.game.SetAuthority(ctx.game.currentPlayer,ctx.game.currentPlayer.authority + value,ctx);
		} else
			base.Process (ctx, inputs);
		
	}
}
