/*
 * Defines the leaf and compound scriptlets that AI evaluators combine to score a card; each
 * overrides RawEvaluate with the run context and the card being scored. Many return 1 or 0 as a
 * yes/no test. Others return a raw quantity, such as a cost or a player variable, or fixed
 * priority bands. Fields tagged FromXml are filled from the evaluator definitions. Several
 * scriptlets look up other named evaluators through ctx.Script.Evaluators, so evaluators can nest,
 * and compound scriptlets combine what their children return from Evaluate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoonSharp.Interpreter;
using UnityEngine;
using Qualenia.Xml;

namespace starrealms.ai
{
    internal class HasUnusedAbilityScriptlet : AiEvaluatorScriptlet
    {
        [FromXml] public CardAbilityTrigger Trigger;

        public HasUnusedAbilityScriptlet()
        {
        }

        /// <summary>
        /// Returns 1 if any of the card's abilities with the configured trigger is usable now, else
        /// 0.
        /// </summary>
        public override float RawEvaluate(AiRunContext ctx, GameCard gc)
        {
            return gc.Abilities.Any(h => h.trigger == Trigger && h.IsUsable(ctx.GameState)) ? 1f : 0f;
        }
    }


    internal class IsCardToTopScriptlet : AiEvaluatorScriptlet
    {
        public IsCardToTopScriptlet()
        {
        }

        /// <summary>
        /// Returns 1 when any acquire effect active in the card's game has a filter that matches
        /// this card.
        /// </summary>
        public override float RawEvaluate(AiRunContext ctx, GameCard gc)
        {
            return gc.game.acquireEffects.Any(a => AcquireEffectLogic.IsApplicable(a.Filter, gc)) ? 1f : 0f;
        }
    }

    internal class IsCombatUsefulScriptlet : AiEvaluatorScriptlet
    {
        [FromXml] public int Value;
        [FromXml] public string RefAttackEvaluator;

        public IsCombatUsefulScriptlet()
        {
        }

        /// <summary>
        /// Lists the next player's cards that can be attacked with the given combat and lets the
        /// reference evaluator pick the best one, which may be null.
        /// </summary>
        private GameCard ConsiderAttack(AiRunContext ctx, int combat, AiEvaluator evaluator)
        {
            var attackableCards = ctx.GameState.GetAttackableCards(ctx.GameState.NextPlayer, combat);
            ctx.Script.Logger.Log("ConsiderAttack combat={0} cards={1}", combat, string.Join(",", attackableCards.Select(c => c.def.name).ToArray()));
            var bestCardToKill = evaluator.Evaluate(ctx, attackableCards.ToList());
            ctx.Script.Logger.Log("ConsiderAttack combat={0} ans={1}", combat, bestCardToKill);
            return bestCardToKill;
        }

        /// <summary>
        /// Compares the best attack target at current combat with the best one at Value extra.
        /// Because &amp;&amp; binds tighter than ||, the result is 1 if the extra changes the
        /// target, or if the extra first brings combat up to the opponent's authority. For example,
        /// combat 5, Value 3 and authority 8 give 1 even when the target is unchanged.
        /// </summary>
        public override float RawEvaluate(AiRunContext ctx, GameCard gc)
        {
            var att = ctx.Script.Evaluators[RefAttackEvaluator];
            var bestCardToKillValue0 = ConsiderAttack(ctx, ctx.Ai.combat, att);
            var bestCardToKill = ConsiderAttack(ctx, ctx.Ai.combat + Value, att);
            ctx.Script.Logger.Log("IsCombatUseful v={0} ans={1}", Value, bestCardToKillValue0 != bestCardToKill);
            if (bestCardToKill != bestCardToKillValue0 || ctx.Ai.combat + Value >= ctx.Opponent.authority && ctx.Ai.combat < ctx.Opponent.authority)
            {
                return 1f;
            }
            return 0f;
        }
    }

    internal class IsOutpostScriptlet : AiEvaluatorScriptlet
    {
        [FromXml] public string Name;

        public IsOutpostScriptlet()
        {
        }

        /// <summary>
        /// Scores by the card definition's outpost flag alone.
        /// </summary>
        public override float RawEvaluate(AiRunContext ctx, GameCard gc)
        {
            if (gc.def.isOutpost)
                return 1f;

            return 0f;
        }
    }

    internal class IsTradeUsefulScriptlet : AiEvaluatorScriptlet
    {
        [FromXml] public string RefCardEvaluator;
        private AiEvaluator evaluator;
        [FromXml] public int Value;
        [FromXml(IsRequired = true)] public float MinimumRating;
        [FromXml] public bool ShipsOnly;

        public IsTradeUsefulScriptlet()
        {
        }

        /// <summary>
        /// Candidates are the explorer row plus the center row, limited to cards whose acquire cost
        /// is within the given trade.
        /// </summary>
        private GameCard ConsiderAcquire(AiRunContext ctx, int trade)
        {
            var centerRowCards = ctx.GameState.ExplorerRow.Concat(ctx.GameState.GetCenterRowCardList);
            // Filter out cards we can't afford. This isn't unfair - a good evaluator will have figured this out
            centerRowCards = centerRowCards.Where(c => ctx.GameState.GetAcquireCost(c) <= trade);
            return evaluator.Evaluate(ctx, centerRowCards.ToList());
        }

        /// <summary>
        /// The reference evaluator is looked up on first use and kept in this instance.
        /// </summary>
        public override float RawEvaluate(AiRunContext ctx, GameCard gc)
        {
            if (evaluator == null)
            {
                evaluator = ctx.Script.Evaluators[RefCardEvaluator];
            }
            // Returns 1 only when the extra Value trade changes the best affordable card, that
            // card rates above MinimumRating and, with ShipsOnly, it is a ship. For example, with
            // trade 3 and Value 2, picking a 5-cost card instead of a 3-cost one that rates above
            // the minimum gives 1.
            var bestCardToBuyWithoutBonusValue0 = ConsiderAcquire(ctx, ctx.Ai.trade);
            var bestCardToBuy = ConsiderAcquire(ctx, ctx.Ai.trade + Value);
            if (bestCardToBuy == null) return 0f; // can't afford anything
            var rating = evaluator.Evaluate(ctx, bestCardToBuy);
            // The new bonus was not enough to get a better card
            var ans = bestCardToBuyWithoutBonusValue0 != bestCardToBuy && rating > MinimumRating;
            if (ShipsOnly)
                ans = ans && bestCardToBuy.def.IsShip;
            var bestCardToBuyWithoutBonusValue0Id = bestCardToBuyWithoutBonusValue0 == null ? "(null)" : bestCardToBuyWithoutBonusValue0.def.name;
            var bestCardToBuyId = bestCardToBuy.def.name;
            ctx.Script.Logger.Log("IsTradeUseful v={0} c1={3} min={1} c2={4} rating={2} ans={5}", Value, MinimumRating, rating, bestCardToBuyWithoutBonusValue0Id, bestCardToBuyId, ans);
            if (ans) return 1f;
            return 0f;
        }
    }

    internal class KillZoneScriptlet : AiEvaluatorScriptlet
    {
        public KillZoneScriptlet()
        {
        }

        /// <summary>
        /// Sums the AddCombat values found anywhere in the effect tree of each usable ability.
        /// </summary>
        private int GetCardCombat(GameCard gc)
        {
            return gc.Abilities.Sum(h => !h.IsUsable(gc.game) ? 0 : h.effect.IterateAbilities().Sum(a => a is AddCombatAbility ? (a as AddCombatAbility).value : 0));
        }

        /// <summary>
        /// Compares all the combat the AI's hand, deck, permanents and missions could produce, plus
        /// combat already held, with the opponent's authority plus outpost health. A non-negative
        /// margin scores margin + 1, so an exact kill still scores above 0: combat 12 against
        /// health 10 scores 3, and against health 12 scores 1.
        /// </summary>
        public override float RawEvaluate(AiRunContext ctx, GameCard gc)
        {
            var combat = ctx.Ai.hand.Concat(ctx.Ai.deck).Concat(ctx.Ai.mPermanents).Concat(ctx.Ai.mMissions).Sum(c => GetCardCombat(c)) + ctx.Ai.combat;
            var player = ctx.GameState.GetOppPlayer(ctx.Ai);
            var health = player.mPermanents.Sum(c => c.def.isOutpost ? c.def.health : 0) + player.authority;
            ctx.Script.Logger.Log("KillZone = {0}-{1}", combat, health);
            var killzone = combat - health;
            if (killzone >= 0)
            {
                return killzone + 1;
            }
            return 0f;
        }
    }

    internal class LuaScriptlet : AiEvaluatorScriptlet
    {
        /// <summary>
        /// Lua source that runs on every evaluation; its returned value becomes the score.
        /// </summary>
        public string code;

        public LuaScriptlet()
        {
        }

        /// <summary>
        /// The card is put in the shared script's card global, where it stays after the call. If
        /// the result cannot be cast to a number, Value throws.
        /// </summary>
        public override float RawEvaluate(AiRunContext ctx, GameCard gc)
        {
            ctx.moonsharpScript.Globals["card"] = gc;
            var ans = ctx.moonsharpScript.DoString(code);
            return (float) ans.CastToNumber().Value;
        }
    }

    internal class MultiplyScriptlet : AiEvaluatorCompoundScriptlet
    {
        public MultiplyScriptlet()
        {
        }

        /// <summary>
        /// Product of all children, starting at 1: no children gives 1, and a zero child gives 0,
        /// although every child is still evaluated.
        /// </summary>
        public override float RawEvaluate(AiRunContext ctx, GameCard gc)
        {
            float value = 1;
            foreach (var aiEvaluatorScriptlet in children)
            {
                value *= aiEvaluatorScriptlet.Evaluate(ctx, gc);
            }
            return value;
        }
    }

    internal class OrScriptlet : AiEvaluatorCompoundScriptlet
    {
        public OrScriptlet()
        {
        }

        /// <summary>
        /// Returns 1 at the first child whose score is not effectively zero, negative scores
        /// included, and skips the remaining children; returns 0 if there is none.
        /// </summary>
        public override float RawEvaluate(AiRunContext ctx, GameCard gc)
        {
            foreach (var aiEvaluatorScriptlet in children)
            {
                var score = aiEvaluatorScriptlet.Evaluate(ctx, gc);
                if (ctx.Script.VerboseDebug)
                    ctx.Script.Logger.Log("OrScriptlet {0}={1}", aiEvaluatorScriptlet, score);
                if (Math.Abs(score) > Single.Epsilon)
                {
                    return 1f;
                }
            }
            return 0f;
        }
    }

    internal class PlayerVarCompareScriptlet : AiEvaluatorScriptlet
    {
        [FromXml] public PlayerVar aiVar;
        [FromXml] public PlayerVar humanVar;
        [FromXml] public bool morethan;
        [FromXml] public bool lessthan;

        public PlayerVarCompareScriptlet()
        {
        }

        /// <summary>
        /// Only Authority, DiscardAtStart and Combat are supported; any other value throws.
        /// </summary>
        private float getPlayerVar(GamePlayer pl, PlayerVar playerVar)
        {
            switch (playerVar)
            {
                case PlayerVar.Authority:
                    return pl.authority;
                case PlayerVar.DiscardAtStart:
                    return pl.discardAtStart;
                case PlayerVar.Combat:
                    return pl.combat;
                default:
                    throw new ArgumentException("Invalid var " + playerVar);
            }
        }

        /// <summary>
        /// morethan is checked first and wins if both flags are set. Both comparisons include
        /// equality, and with neither flag set the values must be exactly equal.
        /// </summary>
        public override float RawEvaluate(AiRunContext ctx, GameCard gc)
        {
            if (morethan)
            {
                return getPlayerVar(ctx.Ai, aiVar) >= getPlayerVar(ctx.GameState.GetOppPlayer(ctx.Ai), humanVar) ? 1f : 0f;
            }
            if (lessthan)
            {
                return getPlayerVar(ctx.Ai, aiVar) <= getPlayerVar(ctx.GameState.GetOppPlayer(ctx.Ai), humanVar) ? 1f : 0f;
            }
            //default == case
            return getPlayerVar(ctx.Ai, aiVar) == getPlayerVar(ctx.GameState.GetOppPlayer(ctx.Ai), humanVar) ? 1f : 0f;
        }
    }

    internal class PlayerVarScriptlet : AiEvaluatorScriptlet
    {
        [FromXml] public CardPlayer player;
        [FromXml] public PlayerVar playerVar;

        public PlayerVarScriptlet()
        {
        }

        /// <summary>
        /// Any value other than Self selects the opponent.
        /// </summary>
        private GamePlayer getPlayer(AiRunContext ctx)
        {
            return player == CardPlayer.Self ? ctx.Ai : ctx.GameState.GetOppPlayer(ctx.Ai);
        }

        /// <summary>
        /// Unlike the compare scriptlet, this one does not handle Combat, which throws.
        /// </summary>
        private float getPlayerVar(GamePlayer pl)
        {
            switch (playerVar)
            {
                case PlayerVar.Authority:
                    return pl.authority;
                case PlayerVar.DiscardAtStart:
                    return pl.discardAtStart;
                default:
                    throw new ArgumentException("Invalid var " + playerVar);
            }
        }

        public override float RawEvaluate(AiRunContext ctx, GameCard gc)
        {

            return getPlayerVar(getPlayer(ctx));
        }
    }

    internal class ReturnForKillZoneScriptlet : AiEvaluatorScriptlet
    {
        public ReturnForKillZoneScriptlet()
        {
        }

        private int GetCardCombat(GameCard gc)
        {
            return gc.Abilities.Sum(h => !h.IsUsable(gc.game) ? 0 : h.effect.IterateAbilities().Sum(a => a is AddCombatAbility ? (a as AddCombatAbility).value : 0));
        }
        /// <summary>
        /// When the AI's potential combat falls short of the opponent's authority plus outpost
        /// health, checks whether returning outposts could close the gap.
        /// </summary>
        public override float RawEvaluate(AiRunContext ctx, GameCard gc)
        {
            var combat = ctx.Ai.hand.Concat(ctx.Ai.deck).Concat(ctx.Ai.mPermanents).Concat(ctx.Ai.mMissions).Sum(c => GetCardCombat(c)) + ctx.Ai.combat;
            var player = ctx.GameState.GetOppPlayer(ctx.Ai);
            var health = player.mPermanents.Sum(c => c.def.isOutpost ? c.def.health : 0) + player.authority;
            ctx.Script.Logger.Log("KillZone = {0}-{1}", combat, health);
            var killzone = combat - health;
            if (killzone < 0)
            {
                var targets = ctx.GameState.GetOppPlayer(ctx.Ai).mPermanents.Where(c => c.def.isOutpost).ToList();
                // Takes cards in the current player's play area that have a return-base ability or
                // any sequence ability. The loop below drops those whose only return route would
                // be their first sequence, when that sequence has no return-base step.
                var bounceCards = ctx.GameState.CurrentPlayer.AllCardsInPlay.Where(c => c.def.Abilities.Count(a => a.effect is ReturnTargetBaseAbility || a.effect is SeqAbility) > 0).ToList(); //What cards have a return to base ability
                var nonSeqBounceCards = new List<GameCard>();
                nonSeqBounceCards.AddRange(bounceCards);
                foreach (var gameCard in bounceCards)
                {
                    if (gameCard.def.Abilities.Count(a => a.effect is SeqAbility) > 0 && gameCard.def.Abilities.Count(a => a.effect is ReturnTargetBaseAbility) == 0)
                    {
                        var seqBounce = gameCard.def.Abilities.Where(a => a.effect is SeqAbility).First().effect as SeqAbility;
                        if (seqBounce.Abilities.Count(a => a is ReturnTargetBaseAbility) < 1)
                        {
                            nonSeqBounceCards.Remove(gameCard);
                        }
                    }
                }

                // Each qualifying card is counted as removing one outpost, matched to outposts in
                // list order, and their health is added back to the margin. For example, a margin
                // of -5, two such cards and outposts of health 4 and 3 give 2, so the score is
                // 100.
                if (nonSeqBounceCards.Count > 0)
                {
                    int killCards = 0;
                    for (int i = 0; i < nonSeqBounceCards.Count; i++)
                    {
                        if (targets.Count == i)
                        {
                            break;
                        }
                        killCards += targets[i].def.health;
                    }
                    return (killCards + killzone) >= 0 ? 100 : 0;
                }
            }
            return 0f;
        }
    }

    internal class ScrapCenterRowScriptlet : AiEvaluatorScriptlet
    {
        [FromXml] public string RefCardEvaluator;
        private AiEvaluator evaluator;
        public ScrapCenterRowScriptlet()
        {
        }

        /// <summary>
        /// Counts, for each main faction, the ally factions across all of the opponent's cards;
        /// ally factions outside MAIN_FACTIONS are ignored. The map is cached in the script's
        /// RunProperties under OppAllyCounts, and later calls reuse it for as long as that entry
        /// exists.
        /// </summary>
        public Dictionary<StarRealmsFaction, int> GetCounts(AiRunContext ctx)
        {
            if (!ctx.Script.RunProperties.ContainsKey("OppAllyCounts"))
            {
                var counts = new Dictionary<StarRealmsFaction, int>();
                foreach (var faction in StarRealmsFaction.MAIN_FACTIONS)
                {
                    counts.Add(faction, 0);
                }
                foreach (var card in ctx.Opponent.AllCards)
                {
                    foreach (var faction in card.AllAllyFactions)
                    {
                        int count;
                        if (counts.TryGetValue(faction, out count))
                        {
                            counts[faction] = count + 1;
                        }
                    }
                }
                ctx.Script.RunProperties.Add("OppAllyCounts", counts);
            }
            return (ctx.Script.RunProperties["OppAllyCounts"] as Dictionary<StarRealmsFaction, int>);
        }

        private GameCard ConsiderAcquire(AiRunContext ctx, int trade)
        {
            IEnumerable<GameCard> centerRowCards = ctx.GameState.GetCenterRowCardList;
            // Filter out cards we can't afford. This isn't unfair - a good evaluator will have figured this out
            centerRowCards = centerRowCards.Where(c => ctx.GameState.GetAcquireCost(c) <= trade);
            return evaluator.Evaluate(ctx, centerRowCards.ToList());
        }

        private int GetCardTrade(GameCard gc)
        {
            return gc.Abilities.Sum(h => !h.IsUsable(gc.game) ? 0 : h.effect.IterateAbilities().Sum(a => a is AddTradeAbility ? (a as AddTradeAbility).value : 0));
        }

        /// <summary>
        /// Trade from five average cards of the full deck, in integer arithmetic: 12 total trade
        /// over 10 cards gives 60 / 10 = 6.
        /// </summary>
        private int GetAverageTrade(AiRunContext ctx)
        {
            return (ctx.Ai.TotalDeck.Sum(c => GetCardTrade(c)) * 5 / ctx.Ai.TotalDeck.Count);
        }

        /// <summary>
        /// Priority bands for scrapping a center-row card: 1000 if its cost is at least 2 above the
        /// average hand's trade, 900 if it allies with the faction most common in the opponent's
        /// ally counts, 800 if it costs 2 or less while the AI has under 40 authority, else 0. When
        /// the campaign overrides scrapping, the reference evaluator scores the card instead. For
        /// example, an average of 6 sends cards costing 8 or more to 1000.
        /// </summary>
        public override float RawEvaluate(AiRunContext ctx, GameCard gc)
        {
            if (evaluator == null)
            {
                evaluator = ctx.Script.Evaluators[RefCardEvaluator];
            }
            if (ctx.GameState is GameState && (ctx.GameState as GameState).mCampaignSetting.ScrapCardOverridden) {
                return evaluator.Evaluate(ctx, gc);
            }
            var averageTrade = GetAverageTrade(ctx);
            if (ctx.GameState.GetAcquireCost(gc) >= averageTrade + 2)
            {
                return 1000f;
            }
            var counts = GetCounts(ctx);
            var faction = counts.OrderByDescending(f => f.Value).First().Key; //cards with the most ally connections

            if (gc.HasAllyFaction(faction))
            {
                return 900;
            }
            if (ctx.Ai.authority < 40 && ctx.GameState.GetAcquireCost(gc) <= 2)
            {
                return 800;
            }
            return 0f;
        }
    }

    internal class TradeCostScriptlet : AiEvaluatorScriptlet
    {
        public TradeCostScriptlet()
        {
        }

        /// <summary>
        /// Raw acquire cost, so costlier cards score higher.
        /// </summary>
        public override float RawEvaluate(AiRunContext ctx, GameCard gc)
        {
            return ctx.GameState.GetAcquireCost(gc);
        }
    }

    internal class TrueScriptlet : AiEvaluatorScriptlet
    {
        public TrueScriptlet()
        {
        }

        public override float RawEvaluate(AiRunContext ctx, GameCard gc)
        {
            return 1;
        }
    }

    internal class UseCardEvaluatorScriptlet : AiEvaluatorScriptlet
    {
        [FromXml] public string RefCardEvaluator;

        public UseCardEvaluatorScriptlet()
        {
        }

        /// <summary>
        /// Passes the card to the named evaluator, which is looked up again on every call.
        /// </summary>
        public override float RawEvaluate(AiRunContext ctx, GameCard gc)
        {
            return ctx.Script.Evaluators[RefCardEvaluator].Evaluate(ctx, gc);
        }
    }
}
