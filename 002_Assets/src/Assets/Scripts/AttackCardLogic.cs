/*
 * Works out which of a target player's bases the given combat can destroy and whether the player
 * can be hit directly. Also reports whether a card still holds a base-destroying ability that
 * should be used first.
 */
using System.Collections.Generic;
using System.Linq;

public static class AttackCardLogic {
    /// <summary>
    /// While any outpost exists, the player and the other bases are shielded, and only outposts
    /// with health at or below combat are returned. With combat 5 and outposts of health 5 and 6,
    /// only the first is returned. Zero or negative combat returns nothing.
    /// </summary>
    public static IEnumerable<GameCard> GetAttackables(IGameState game, GamePlayer target, int combat, out bool isTargetAttackable) {
        if (combat <= 0) {
            isTargetAttackable = false;
            return Enumerable.Empty<GameCard>();
        }
        var outposts = target.Permanents.Where(p => p.def.cardType == CardType.Base && game.Campaign.BaseIsOutpost(p));
        if (outposts.Any()) {
            isTargetAttackable = false;
            return outposts.Where(b => b.CardHealth(game) <= combat).ToList();
        }
        else {
            isTargetAttackable = game.Campaign.IsPlayerAttackable();
            return target.Permanents.Where(p => p.def.IsBase && !(p.CardHealth(game) > combat)).ToList();
        }
    }

    /// <summary>
    /// Searches played cards, then permanents, then hand, and names the first card with a usable
    /// non-scrap ability containing DestroyTargetBaseAbility. Null means nothing needs to be used
    /// first.
    /// </summary>
    public static string CanAbilityDestroyCard(GameState game, GameCard gc) {
        var cards = game.currentPlayer.played.Concat(game.currentPlayer.Permanents).Concat(game.currentPlayer.hand);
        var card = cards.FirstOrDefault(c => c.Abilities.Any(h => h.IsUsable(game) && h.trigger != CardAbilityTrigger.Scrap && h.effect.HasAbility<DestroyTargetBaseAbility>()));
        if (card != null) {
            return "Use " + card.def.name + " first";
        }
        return null;
    }
}
