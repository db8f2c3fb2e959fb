/*
 * Walks the tree of composite abilities (sequences, choices and pushed effects) and answers
 * questions over it. These include whether an ability type is present, whether player input is
 * needed, whether the ability can run automatically, and which of a card's abilities can be
 * offered as actions. Each query relies on IterateAbilities visiting every node.
 */
using System.Linq;
using System.Collections.Generic;

public static class CardAbilityLogic {
    public static T FindAbility<T>(this CardAbility ab) where T : CardAbility {
        return (from a in IterateAbilities(ab) where a is T select a as T).FirstOrDefault();
    }

    public static bool HasAbility<T>(this CardAbility ab) where T : CardAbility {
        return FindAbility<T>(ab) != null;
    }

    /// <summary>
    /// Traverses depth-first in pre-order: the node itself, then a sequence's children in order,
    /// each choice's ability, or a pushed effect's current effect when one is set. FindAbility
    /// returns the first match in this order.
    /// </summary>
    public static IEnumerable<CardAbility> IterateAbilities(this CardAbility ab) {
        yield return ab;
        if (ab is SeqAbility) {
            foreach (var a in (ab as SeqAbility).Abilities) {
                foreach (var a2 in IterateAbilities(a)) {
                    yield return a2;
                }
            }
        }
        else if (ab is ChoiceAbility) {
            foreach (var a in (ab as ChoiceAbility).Choices.Select(c => c.Ability)) {
                foreach (var a2 in IterateAbilities(a)) {
                    yield return a2;
                }
            }
        }
        else if (ab is PushEffectAbility) {
            var pe = ab as PushEffectAbility;
            if (pe.currentEffect != null) {
                foreach (var a in IterateAbilities(pe.currentEffect)) {
                    yield return a;
                }
            }
        }
    }

    /// <summary>
    /// Any ChoiceAbility needs input. A targeted ability needs input only while it has valid
    /// targets in ctx.
    /// </summary>
    public static bool RequiresInput(this CardAbility ab, GameContext ctx) {
        return IterateAbilities(ab).Any(a => (a is TargetedCardAbility && (a as TargetedCardAbility).HasValidTargets(ctx))
             || (a is ChoiceAbility));
    }

    /// <summary>
    /// True only when every node is one of the listed simple types and the root's overrideAuto is
    /// false. One choice or targeted ability anywhere in the tree makes it manual.
    /// </summary>
    public static bool IsAuto(this CardAbility ab) {
        return IterateAbilities(ab).All(a => (a is SeqAbility
            || a is AddCombatAbility
            || a is AddTradeAbility
            || a is AddAuthorityAbility
            || a is DrawCardAbility
            || a is DiscardCardAbility
            || a is NextAcquireAbility
            || a is TriggerAllyAbility) && !ab.overrideAuto);
    }

    public static bool IsAbilityUseful(GameCard gc, CardAbility ability) {
        var tca = ability as TargetedCardAbility;
        if (tca != null && !tca.HasValidTargets(new GameContext(gc)))
            return false;
        return true;
    }

    /// <summary>
    /// A card named Supply Depot offers nothing while the hand is empty. Scrap abilities are
    /// offered even without valid targets, and IsAbilityUseful checks only the top-level effect.
    /// </summary>
    public static IEnumerable<CardAbilityHolder> GetAbilityActions(this GameState game, GameCard gc) {
        if (gc.def.name == "Supply Depot" && game.currentPlayer.hand.Count == 0) {
            return new CardAbilityHolder[0];
        }
        return gc.Abilities.Where(h => h.IsUsable(game) &&
                !h.IsContinuous &&
                (h.trigger == CardAbilityTrigger.Scrap || IsAbilityUseful(gc, h.effect)));
    }
}
