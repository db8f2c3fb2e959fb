/*
 * Finds each card's ally abilities that are ready to fire, given the other cards in the set and
 * the factions allied globally.
 */
using System.Linq;
using System.Collections.Generic;

public static class AllyLogic {
    static bool IsAllied(GameCard c, CardAbilityHolder ah) {
        return c.AllAllyFactions.Any(f => ah.allies.Contains(f));
    }

    /// <summary>
    /// This is a deferred LINQ query that re-evaluates on each enumeration. An ability qualifies
    /// through a global ally faction or through another card in the set; c != c2 stops a card from
    /// allying itself. Results are grouped per card.
    /// </summary>
    public static IEnumerable<IGrouping<GameCard, CardAbilityHolder>> FindAllyTriggers(IEnumerable<GameCard> cards, IEnumerable<StarRealmsFaction> globalAllies, IGameState state) {
        return from c in cards
                from a in c.Abilities
                where a.trigger == CardAbilityTrigger.Ally && !a.IsAllyTriggered && !a.IsUsed && a.condition.IsMet(state) &&
                    a.allies.All(f => !state.Campaign.IsPreventAllyAbility(f)) &&
                    (globalAllies.Any(f => a.allies.Contains(f)) || cards.Any(c2 => c != c2 && IsAllied(c2, a)))
                group a by c into g select g;
    }
}
