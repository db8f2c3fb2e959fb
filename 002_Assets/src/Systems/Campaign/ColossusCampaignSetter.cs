/*
 * Campaign setters that widen the scrap abilities and tie the AI's resources to the turn count.
 * Card setup swaps both scrap ability kinds for variants that, on a human's turn, also offer both
 * discard piles. At each end of turn the AI's trade, and on hard its combat too, is set from the
 * turn counter.
 */
using System.Collections.Generic;
using System.Linq;

public abstract class ColossusCampaignSetter : CampaignSetter {
    public abstract bool IncreaseCombat { get; }

    public override void SetupCardDefs()
    {
        base.SetupCardDefs();
        //change some abilities
        ReplaceCardAbilities((def, ah, ab) => {

            if(ab is ScrapHandDiscardAbility) {
                ScrapHandDiscardAbility sh = (ab as ScrapHandDiscardAbility);
                return new ColossusScrapHandDiscardAbility() {
                    value = sh.value,
                };
            }

            if(ab is ScrapAndRedrawAbility) {
                ScrapAndRedrawAbility sh = (ab as ScrapAndRedrawAbility);
                return new ColossusScrapAndRedrawAbility() {
                    Value = sh.Value,
                    ValidFactions = sh.ValidFactions,
                };
            }

            return ab;
        });
    }

    public override void EndTurn(GameState game) {
        if (game.NextPlayer.IsAi) {
            // Sets, rather than adds, the upcoming AI values to Turn/2+1 using integer division,
            // before the base end-of-turn runs: turn 5 gives 3 and turn 1 gives 1.
            game.SetTrade(game.NextPlayer, game.Tracker.Turn / 2 + 1);
            if (IncreaseCombat)
                game.SetCombat(game.NextPlayer, game.Tracker.Turn / 2 + 1);
        }
        base.EndTurn(game);
    }
}

public class ColossusEasyCampaignSetter : ColossusCampaignSetter {
    public override bool IncreaseCombat => false;
}

public class ColossusHardCampaignSetter : ColossusCampaignSetter {
    public override bool IncreaseCombat => true;
}

public class ColossusScrapHandDiscardAbility : ScrapHandDiscardAbility {
    public override string GetDescription() {
        return value == 1 ? "Scrap a card from your hand or either discard piles" : $"Scrap up to {value} cards from your hand or either discard piles";
    }

    public override TargetedCardSelection GetSelection(GameContext ctx) {
        GameState gs = ctx.game;
        // The AI keeps the base selection. A human may pick from 0 up to value cards, never
        // including the source card itself.
        if (gs.currentPlayer.IsAi)
            return base.GetSelection(ctx);

        string msg = GetDescription();

        List<GameCard> cards = ctx.game.CurrentPlayer.hand.Concat(ctx.game.CurrentPlayer.discard).Concat(ctx.game.NextPlayer.discard).Where(c => c != ctx.card).ToList();
        return new TargetedCardSelection(msg, 0, value, cards, this, ctx.card);
    }
}

public class ColossusScrapAndRedrawAbility : ScrapAndRedrawAbility {
    public override TargetedCardSelection GetSelection(GameContext ctx) {
        GameState gs = ctx.game;
        if (gs.currentPlayer.IsAi)
            return base.GetSelection(ctx);

        string msg = GetDescription();

        // Same pool as the other variant, further limited to cards that pass IsValidFaction.
        List<GameCard> cards = ctx.game.CurrentPlayer.hand.Concat(ctx.game.CurrentPlayer.discard).Concat(ctx.game.NextPlayer.discard).Where(c => c != ctx.card && IsValidFaction(c)).ToList();
        return new TargetedCardSelection(msg, 0, Value, cards, this, ctx.card);
    }
}
