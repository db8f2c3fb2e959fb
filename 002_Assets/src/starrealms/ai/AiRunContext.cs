/*
 * Holds the state one AI decision works with: the acting player, its opponent, the game state, a
 * lazily made random source and a MoonSharp script whose globals game, ai and ctx point at these
 * objects. FillInputs walks an ability tree. It passes targeted abilities to FillTargetInputs and
 * choice abilities to FillChoiceInputs, and folds sequences in order, so each step adds to the map
 * returned by the step before. Targets and choices are picked with evaluators from the owning
 * ScriptedAi2, with random picks as the fallback. The other public members are helpers Lua code
 * can call through ctx.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoonSharp.Interpreter;
using com.belvaro;

namespace starrealms.ai
{
    public class AiRunContext
    {
        /// <summary>
        /// Registering the type with MoonSharp lets Lua code run in moonsharpScript read the
        /// members of the ctx global; it runs once, before the first instance is built.
        /// </summary>
        static AiRunContext()
        {
            UserData.RegisterType<AiRunContext>();
        }

        /// <summary>
        /// Opponent is resolved once here, so it stays fixed for this context's lifetime. A null
        /// random defers creation to the Random property.
        /// </summary>
        public AiRunContext(ScriptedAi2 script, GamePlayer ai, IGameState state, QualeniaRandom random = null)
        {
            Script = script;
            Ai = ai;
            GameState = state;
            mRandom = random;
            Opponent = GameState.GetOppPlayer(ai);
            moonsharpScript = LuaScripting.CreateScript();
            moonsharpScript.Globals["game"] = state;
            moonsharpScript.Globals["ai"] = ai;
            moonsharpScript.Globals["ctx"] = this;
        }

        public ScriptedAi2 Script;
        public GamePlayer Ai;
        public GamePlayer Opponent;
        public IGameState GameState;
        public Script moonsharpScript;

        /// <summary>
        /// Created on first use when none was passed in, so a context that never picks randomly
        /// never makes one.
        /// </summary>
        public QualeniaRandom Random
        {
            get
            {
                if (mRandom == null)
                {
                    mRandom = new QualeniaRandom();
                }
                return mRandom;
            }
        }

        /// <summary>
        /// Any value other than Self or Opponent yields null.
        /// </summary>
        public GamePlayer GetPlayer(CardPlayer player)
        {
            switch (player)
            {
                case CardPlayer.Self:
                    return Ai;
                case CardPlayer.Opponent:
                    return Opponent;
                default:
                    return null;
            }
        }

        public CardAbilityInputMap FillInputs(GameCard gc, CardAbility ab)
        {
            return FillInputs(new GameContext(gc), ab, CardAbilityInputMap.Empty);
        }

        /// <summary>
        /// Greedy pick: up to MaxCount times, the target evaluator picks its best card from those
        /// not yet chosen, stopping early when it returns null. If fewer than MinCount were chosen,
        /// random remaining targets fill the gap. With MaxCount 2, MinCount 2 and an evaluator that
        /// returns one card and then null, one random card is added.
        /// </summary>
        private CardAbilityInputMap FillTargetInputs(TargetedCardAbility ab, GameContext gctx, CardAbilityInputMap inputs)
        {
            TargetedCardSelection selection = ab.GetSelection(gctx);
            // With no valid targets the ability is still recorded, with no selected cards.
            if (selection.ValidTargets.Count == 0)
            {
                return inputs.AddInput(ab);
            }
            TargetEvaluator evaluator = Script.GetTargetEvaluator(ab);
            var remainingCards = new List<GameCard>(selection.ValidTargets);
            var outputInputs = new List<CardAbilityInput>();
            for (int i = 0; i < selection.MaxCount; i++)
            {
                GameCard bestValidTarget = evaluator.Evaluator.Evaluate(this, remainingCards);
                if (bestValidTarget == null)
                {
                    break;
                }
                outputInputs.Add(new CardAbilityInput(bestValidTarget));
                remainingCards.Remove(bestValidTarget);
            }
            while (outputInputs.Count < selection.MinCount && remainingCards.Count > 0)
            {
                int randPick = Random.Range(remainingCards.Count);
                Script.Logger.LogWarning("Adding random target for " + ab.GetDescription());
                outputInputs.Add(new CardAbilityInput(remainingCards[randPick]));
                remainingCards.RemoveAt(randPick);
            }
            // Reached only when the valid targets ran out before MinCount was met.
            if (outputInputs.Count < selection.MinCount)
            {
                throw new NotImplementedException(string.Format("ans.count={0} but MinCount={1}", outputInputs.Count, selection.MinCount));
            }
            inputs = inputs.AddInput(ab, outputInputs.ToArray());
            if (ab is StealthShipAbility && outputInputs.Count > 0)
            {
                // the copied ship's play ability takes its inputs too, under the ids the copy will get (as AppUiCardActions.HandleStealthShip)
                int resetId = gctx.game.PeekNextAbilityInstanceId();
                CardAbilityHolder copied = outputInputs[0].SelectedCard.Abilities.Select(h => h.CreateInstance(gctx.game)).FirstOrDefault(h => h.trigger == CardAbilityTrigger.Play);
                inputs = copied == null ? inputs : FillInputs(gctx, copied.effect, inputs);
                // Building the instances above can move the game's id counter. Restoring the
                // peeked value puts it back, so the real copy later receives the ids these inputs
                // were filled for.
                gctx.game.ResetNextAbilityInstanceId(resetId);
            }
            return inputs;
        }

        /// <summary>
        /// Uses the first evaluator item that applies to this ability and index; that item scores
        /// the card gc, not the choice itself. When no item matches, a warning is logged and the
        /// score is 0.
        /// </summary>
        public float EvaluateChoice(ChoiceEvaluator evaluator, ChoiceItem choice, int choiceIndex, AiRunContext ctx, GameCard gc)
        {
            ChoiceEvaluatorItem evaluatorItem = evaluator.ChoiceEvaluators.FirstOrDefault(e => e.AppliesTo(choice.Ability, choiceIndex));
            if (evaluatorItem == null)
            {
                Script.Logger.LogWarning("No evaluator found for " + choice.Ability.GetDescription());
                return 0f;
            }
            return evaluatorItem.Evaluator.Evaluate(ctx, gc);
        }

        /// <summary>
        /// Returns the index of the highest score. OrderByDescending is stable, so a tie goes to
        /// the earliest choice. The choices must be non-empty, because First throws on an empty
        /// sequence.
        /// </summary>
        public int EvaluateChoice(ChoiceEvaluator evaluator, ChoiceItem[] choices, AiRunContext ctx, GameCard gc)
        {
            var ratedChoices = choices.Select((ch, chidx) => new ScoredChoice<ChoiceItem, int, float>(ch, chidx, EvaluateChoice(evaluator, ch, chidx, ctx, gc))).ToList();
            Script.Logger.Log(string.Join(",", ratedChoices.Select(e => e.choice.Title + "=" + e.points).ToArray()));
            return ratedChoices.OrderByDescending(e => e.points).First().idx;
        }

        /// <summary>
        /// The chosen index is stored as this ability's input before the chosen branch fills its
        /// own inputs.
        /// </summary>
        private CardAbilityInputMap FillChoiceInputs(ChoiceAbility ab, GameContext gctx, CardAbilityInputMap inputs)
        {
            ChoiceItem[] choices = ab.Choices;
            if (choices.Length == 0)
            {
                return inputs;
            }
            // A single option needs no evaluation.
            if (choices.Length == 1)
            {
                return FillInputs(gctx, choices[0].Ability, inputs.AddInput(ab, new CardAbilityInput(0)));
            }
            // Choice evaluators are keyed by card definition name. Without a card, or without a
            // matching evaluator, the pick is random.
            ChoiceEvaluator evaluator = gctx.card != null ? Script.GetChoiceEvaluator(gctx.card.def.name) : null;
            int idx;
            if (evaluator == null)
            {
                idx = Random.Range(choices.Length);
                Script.Logger.Log("Random choice {0} = {1}", gctx.card != null ? gctx.card.def.name : "(null)", idx);
            }
            else
            {
                idx = EvaluateChoice(evaluator, choices, this, gctx.card);
            }
            return FillInputs(gctx, choices[idx].Ability, inputs.AddInput(ab, new CardAbilityInput(idx)));
        }

        /// <summary>
        /// Any other kind of ability needs no inputs and returns the map unchanged.
        /// </summary>
        public CardAbilityInputMap FillInputs(GameContext gctx, CardAbility ab, CardAbilityInputMap inputs)
        {
            if (ab is TargetedCardAbility)
            {
                return FillTargetInputs(ab as TargetedCardAbility, gctx, inputs);
            }
            if (ab is ChoiceAbility)
            {
                return FillChoiceInputs(ab as ChoiceAbility, gctx, inputs);
            }
            if (ab is SeqAbility)
            {
                // Sequence steps are filled in order, each one receiving the map produced by the
                // step before.
                return (ab as SeqAbility).Abilities.Aggregate(inputs, (inp, ab2) => FillInputs(gctx, ab2, inp));
            }
            return inputs;
        }

        /// <summary>
        /// Lua-facing helpers: each builds a fresh scriptlet from its arguments and evaluates it
        /// with a null card. Any evaluator the scriptlet caches therefore lasts for only one call.
        /// </summary>
        public float IsTradeUseful(int trade, string refeval, int minimum)
        {
            IsTradeUsefulScriptlet scriptlet = new IsTradeUsefulScriptlet();
            scriptlet.Value = trade;
            scriptlet.RefCardEvaluator = refeval;
            scriptlet.MinimumRating = minimum;
            return scriptlet.Evaluate(this, null);
        }
        public float IsCombatUseful(int combat, string refeval)
        {
            IsCombatUsefulScriptlet scriptlet = new IsCombatUsefulScriptlet();
            scriptlet.Value = combat;
            scriptlet.RefAttackEvaluator = refeval;
            return scriptlet.Evaluate(this, null);
        }


        /// <summary>
        /// Counts the cards for which the Lua closure returns a value that is truthy in Lua terms.
        /// </summary>
        public int CountCards(IEnumerable<GameCard> l, MoonSharp.Interpreter.Closure closure)
        {
            return l.Count(gc => closure.Call(gc).Boolean);
        }

        public int Min2(int i1, int i2)
        {
            return Math.Min(i1, i2);
        }

        public int Max2(int i1, int i2)
        {
            return Math.Max(i1, i2);
        }

        private QualeniaRandom mRandom;
    }
}
