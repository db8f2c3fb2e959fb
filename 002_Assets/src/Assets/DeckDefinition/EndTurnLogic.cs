/*
 * Checks the current player's state before the turn ends and gives back a warning message, or None
 * when nothing is left. Each check returns Option<string>: Some holds the text to show. The checks
 * cover unspent combat, unspent trade, cards still in hand and cards with unused abilities.
 */
using System.Linq;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Loaders;
using qualenia.Functional;

public static class EndTurnLogic
{
    static Option<string> CheckCombat(this GameState game)
    {
        var combatUnspent = false;
        // GetAttackables sets combatUnspent through its out parameter, so the false start value is
        // only a placeholder.
        var attackables   = AttackCardLogic.GetAttackables(game, game.NextPlayer, game.currentPlayer.combat, out combatUnspent);
        // A single point of combat does not count as unspent when the opponent has an "Energy
        // Shield" card in any pile except the deck.
        combatUnspent     = combatUnspent && !(game.currentPlayer.combat == 1 && game.GetOppPlayer(game.currentPlayer).AllCardsInPlay.Where(c => c.def.name == "Energy Shield").Any());
        
        if (attackables.Any() || combatUnspent)
        {
            return Option.Some("You have unspent combat");
        }

        return Option<string>.None;
    }

    static Option<string> CheckTrade(this GameState game)
    {
        // The cheapest card across the center row and the explorer row sets the threshold. There
        // must be at least one card in these rows, because Min throws on an empty sequence.
        var minCostCard = game.CenterRowCardList.Concat(game.ExplorerRow).Min(c => game.GetAcquireCost(c));
        
        if (game.currentPlayer.trade >= minCostCard)
        {
            return Option.Some("You have unspent trade");
        }
        
        return Option<string>.None;
    }

    static Option<string> CheckHand(this GameState game)
    {
        if (game.currentPlayer.hand.Count > 0)
        {
            return Option.Some("You still have cards in hand");
        }

        return Option<string>.None;
    }

    static Option<string> CheckCardActions(this GameState game, GameCard c)
    {
        // Any ability action counts as unused unless it has a Scrap trigger.
        return game.GetCardActions(c).Any(act => act.actionType == GameCardActionType.Ability 
                                              && act.AbilityHolder.trigger != CardAbilityTrigger.Scrap)
            ? Option.Some($"{c.def.name} has unused abilities") 
            : Option<string>.None;
    }

    static Option<string> CheckCardActions(this GameState game)
    {
        // Returns the warning for the first card that has one. Cards are checked in the order
        // permanents, discard, hand, played, missions.
        return game.currentPlayer.AllCardsInPlay.Select(c => game.CheckCardActions(c)).Where(o => o.IsSome).FirstOrDefault();
    }
}
