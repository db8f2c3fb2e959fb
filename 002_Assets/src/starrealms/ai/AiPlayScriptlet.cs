/*
 * Defines the AI's play steps. Each scriptlet takes an AiRunContext and either returns a GameMove
 * or returns null so the caller can move on to the next scriptlet. For most subclasses,
 * GetEvaluateCards supplies the candidates (hand, attackable cards, affordable market cards, cards
 * with usable abilities). SelectCard passes that list to the attached Evaluator, and Execute turns
 * the chosen card into a move. PlayAllScriptlet builds its move without the Evaluator.
 * AttackPlayerScriptlet calls the Evaluator directly.
 */
using System.Collections.Generic;
using System.Linq;
using Qualenia.Xml;

namespace starrealms.ai
{
    public class AiPlayScriptlet
    {
        /// <summary>
        /// SelectCard and AttackPlayerScriptlet dereference this without a null check, so it must
        /// be assigned before Execute runs.
        /// </summary>
        public AiEvaluator Evaluator;

        public AiPlayScriptlet()
        {
        }

        /// <summary>
        /// The base class has no candidate source, so any subclass that relies on SelectCard must
        /// override this.
        /// </summary>
        public virtual List<GameCard> GetEvaluateCards(AiRunContext ctx)
        {
            throw new System.NotImplementedException();
        }

        public virtual GameCard SelectCard(AiRunContext ctx)
        {
            return Evaluator.Evaluate(ctx, GetEvaluateCards(ctx));
        }

        /// <summary>
        /// Null means this scriptlet has no move to offer.
        /// </summary>
        public virtual GameMove Execute(AiRunContext ctx)
        {
            return null;
        }


        public override string ToString()
        {
            // Yields the runtime type name, for example "PlayCardScriptlet", which the verbose log
            // prints.
            return GetType().Name;
        }

    }

    class PlayAllScriptlet : AiPlayScriptlet
    {
        public PlayAllScriptlet()
        {

        }

        public override GameMove Execute(AiRunContext ctx)
        {
            if(ctx.Ai.hand.Count > 0)
            {
                // The bulk play is tried first. If it reports an error, the fallback plays just
                // the first hand card whose play-all behavior is Play, with no inputs.
                var result = PlayAllLogic.GetPlayAllCards(ctx.GameState);
                if (result.error == null)
                {
                    return new PlayAll2Move(result.cards);
                }
                else
                {
                    var playCard = ctx.Ai.hand.Where(c => PlayAllLogic.GetPlayAllBehavior(c) == PlayAllBehavior.Play).FirstOrDefault();
                    if (playCard != null) return new PlayCardMove(playCard, CardAbilityInputMap.Empty);
                }
            }
            return null;
        }

    }

    class PlayCardScriptlet : AiPlayScriptlet
    {
        public PlayCardScriptlet()
        {
        }

        public override List<GameCard> GetEvaluateCards(AiRunContext ctx)
        {
            return ctx.Ai.hand;
        }

        public override GameMove Execute(AiRunContext ctx)
        {
            var gc = SelectCard(ctx);
            if (gc != null)
            {
                ctx.Script.Logger.Log("Playing card " + gc.def.name);
                // Cards with a play ability get their inputs filled from the context; cards
                // without one are played with an empty input map.
                return gc.PlayAbilityHolderSafe.Match(
                     eff => new PlayCardMove(gc, ctx.FillInputs(gc, eff.effect)),
                     () => new PlayCardMove(gc, CardAbilityInputMap.Empty));
            }
            return null;
        }
    }

    class AttackBasesScriptlet : AiPlayScriptlet
    {
        public AttackBasesScriptlet()
        {
        }

        public override List<GameCard> GetEvaluateCards(AiRunContext ctx)
        {
            // Candidates are the NextPlayer's cards that the AI can attack with its current
            // combat.
            return ctx.GameState.GetAttackableCards(ctx.GameState.NextPlayer, ctx.Ai.combat);
        }

        public override GameMove Execute(AiRunContext ctx)
        {
            var gc = SelectCard(ctx);
            if (gc != null)
            {
                return new AttackCardMove(gc);
            }
            return null;
        }
    }

    class AttackPlayerScriptlet : AiPlayScriptlet
    {
        public AttackPlayerScriptlet()
        {
        }

        public override GameMove Execute(AiRunContext ctx)
        {
            // All three conditions must hold: positive combat, an attackable opponent, and a
            // positive evaluator score for the null target. The cast picks the single-card
            // overload of Evaluate. Null stands for the player here, matching
            // AttackCardMove(null).
            if (ctx.Ai.combat > 0 && ctx.GameState.IsPlayerAttackable(ctx.GameState.NextPlayer) &&
                Evaluator.Evaluate(ctx, (GameCard)null) > 0)
            {
                return new AttackCardMove(null);
            }
            return null;
        }
    }

    class AcquireScriptlet : AiPlayScriptlet
    {
        public AcquireScriptlet()
        {
        }

        public override List<GameCard> GetEvaluateCards(AiRunContext ctx)
        {
            // The explorer row comes first, then the center row. Only cards whose acquire cost is
            // at most the AI's trade remain: with 3 trade, a card costing 4 is dropped.
            var cards = ctx.GameState.ExplorerRow.Concat(ctx.GameState.GetCenterRowCardList);
            return cards.Where(c=> ctx.GameState.GetAcquireCost(c) <= ctx.Ai.trade).ToList();
        }

        public override GameMove Execute(AiRunContext ctx)
        {
            var gc = SelectCard(ctx);
            if (gc != null)
            {
                ctx.Script.Logger.Log("Acquring {0}", gc.def.name);
                return new AcquireCardMove(gc);
            }
            return null;
        }
    }

    class UseAbilityScriptlet : AiPlayScriptlet
    {
        [FromXml]
        public CardAbilityTrigger Trigger;        // Specifies what trigger for an ability the evaluator is being run for

        [FromXml]
        public CardAbilityString ability;

        public UseAbilityScriptlet()
        {
        }


        bool IsValidAbility(CardAbilityHolder holder, IGameState gameState)
        {
            // A holder qualifies only if its trigger matches, it is usable in the current state,
            // and it passes the optional ability filter.
            return (holder.trigger == Trigger) && holder.IsUsable(gameState) && (ability == null || ability.HasAbility(holder.effect));
        }

        public override List<GameCard> GetEvaluateCards(AiRunContext ctx)
        {
            // Pre-play abilities are looked for on cards in hand; every other trigger is looked
            // for on played cards, permanents and missions.
            if (Trigger == CardAbilityTrigger.PrePlay)
            {
                var preplays = from gc in ctx.Ai.hand where gc.Abilities.Any(h => IsValidAbility(h, ctx.GameState)) select gc;
                
                return preplays.ToList();
            }
            var acards = ctx.Ai.played.Concat(ctx.Ai.mPermanents).Concat(ctx.Ai.mMissions);
            return acards.Where(gc => gc.Abilities.Any(h => IsValidAbility(h, ctx.GameState))).ToList();
        }

        public override GameMove Execute(AiRunContext ctx)
        {
            var gc = SelectCard(ctx);
            if (gc != null)
            {
                // Only the first valid holder on the chosen card is used, even if the card has
                // several.
                var holder = gc.Abilities.FirstOrDefault(x => IsValidAbility(x, ctx.GameState));
                if (holder != null)
                {
                    ctx.Script.Logger.Log("Using {0} on {1}", holder.trigger, gc.def.name);
                    return new UseAbilityMove(gc, ctx.FillInputs(gc, holder.effect), holder.CardAbilityHolderId);
                }
                else
                {
                    return null;
                }
            }

            return null;
        }
    }    
}
