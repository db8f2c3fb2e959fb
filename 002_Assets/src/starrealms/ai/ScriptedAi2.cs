/*
 * Loads an AI script from XML and runs it. LoadFromXml fills the evaluator, target, choice and
 * play-loop tables, and they are read at decision time. RunOnce first resolves a pending ability
 * effect. If there is none, it tries each play scriptlet in PlayLoop order and returns the first
 * move. GetDefaultMove falls back to attacking bases, then the player, then ending the turn.
 * GetTargetEvaluator uses a random evaluator when no target script matches, and GetChoiceEvaluator
 * falls back to a "global" entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.belvaro;
using Qualenia.Object;
using Qualenia.Xml;
using System.Xml;

namespace starrealms.ai
{
    public class ScriptedAi2
    {
        /// <summary>
        /// Searched in load order, so the first matching script wins.
        /// </summary>
        List<TargetEvaluator> TargetScripts = new List<TargetEvaluator>();
        /// <summary>
        /// Keyed by each choice evaluator's Card value; a later entry with the same key replaces an
        /// earlier one.
        /// </summary>
        Dictionary<string, ChoiceEvaluator> ChoiceScripts = new Dictionary<string, ChoiceEvaluator>();
        List<AiPlayScriptlet> PlayScripts = new List<AiPlayScriptlet>();
        /// <summary>
        /// Holds both Evaluator and CardEvaluator ids; a duplicate id makes Add throw.
        /// </summary>
        public Dictionary<string, AiEvaluator> Evaluators = new Dictionary<string, AiEvaluator>();

        public bool VerboseDebug = false;

        public Dictionary<object, object> RunProperties = new Dictionary<object, object>();
        public QualeniaLog Logger = QualeniaLogger.GetLog("ai");

        public ScriptedAi2()
        {

        }

        public GameMove RunOnce(AiRunContext ctx)
        {
            Logger.Log("RunOnce()");
            // Cleared on every call so no values carry over from a previous decision.
            RunProperties.Clear();
            if(ctx.Ai.abilityEffects.Count > 0)
            {
                // Only the first pending effect is resolved per call; the play loop waits until
                // the list is empty.
                var eff = ctx.Ai.abilityEffects[0];
                var input = ctx.FillInputs(new GameContext(ctx.GameState as GameState, eff.Source), eff.Effect, CardAbilityInputMap.Empty);
                return new ResolveEffectMove(input);
            }
            // PlayLoop order is priority order: an earlier scriptlet that returns a move stops all
            // later ones.
            foreach (var ps in PlayScripts)
            {
                if (VerboseDebug) Logger.Log("Evaluating " + ps);
                var move = ps.Execute(ctx);
                if(move != null)
                {
                    return move;
                }
            }
            return null;
        }

        public GameMove GetDefaultMove(AiRunContext ctx)
        {
            try
            {
                // Only attack scriptlets are considered here. Other scriptlets are skipped so the
                // fallback never plays or buys cards.
                var attBasesPlayList = from ps in PlayScripts where ps is AttackBasesScriptlet select ps;
                var attPlayerPlayList = from ps in PlayScripts where ps is AttackPlayerScriptlet select ps;
                // Select is lazy, so scriptlets after the first one that returns a move are not
                // executed.
                GameMove move = attBasesPlayList.Select(s => s.Execute(ctx)).Where(m => m != null).FirstOrDefault();
                if (move == null) move = attPlayerPlayList.Select(s => s.Execute(ctx)).Where(m => m != null).FirstOrDefault() ?? new EndTurnMove();
                return move;
            }
            catch(Exception e)
            {
                // Any failure ends the turn, so the caller still receives a move.
                QualeniaLogger.LogException(e);
                SrTelemetry.Instance.SaveException(e, "ScriptedAi2.GetDefaultMove");
                return new EndTurnMove();
            }
        }


        AiEvaluatorScriptlet ParseEvaluatorScriptlet(XmlElement root)
        {
            // The element name picks the type, for example <Foo> creates
            // starrealms.ai.FooScriptlet. Compound scriptlets recurse into their child elements,
            // and Lua scriptlets take the element text as their code.
            var ess = ("starrealms.ai." + root.Name + "Scriptlet").CreateFromString<AiEvaluatorScriptlet>();
            ess.SetAttributesFromXml(root);
            if (ess is AiEvaluatorCompoundScriptlet)
            {
                var children = from e in root.GetElements() select ParseEvaluatorScriptlet(e);
                (ess as AiEvaluatorCompoundScriptlet).children = children.ToList();
            }
            else if(ess is LuaScriptlet)
            {
                (ess as LuaScriptlet).code = root.InnerText;
            }
            return ess;
        }

        AiEvaluator ParseAiEvaluator(XmlElement root)
        {
            // A ref reuses an evaluator that is already registered. Because LoadFromXml registers
            // ids in section order, Evaluator and Target elements cannot refer to CardEvaluator
            // ids, while PlayLoop elements can refer to both.
            if (root.HasAttribute("ref"))
            {
                var evalref = root.GetAttribute("ref");
                AiEvaluator ase;
                if (Evaluators.TryGetValue(evalref, out ase))
                {
                    return ase;
                }
                throw new ArgumentException("No such evaluator '" + evalref + "'");
            }
            var eval = new AiEvaluator();
            // Each child element becomes one scriptlet, in document order.
            eval.Evaluators = root.GetElements().Select(e => ParseEvaluatorScriptlet(e)).ToList();
            return eval;
        }

        TargetEvaluator ParseTarget(XmlElement root)
        {
            var eval = new TargetEvaluator();
            eval.SetAttributesFromXml(root);
            eval.Evaluator = ParseAiEvaluator(root);
            return eval;
        }

        ChoiceEvaluatorItem ParseChoiceEvaluatorItem(XmlElement root)
        {
            var item = new ChoiceEvaluatorItem();
            item.SetAttributesFromXml(root);
            item.Evaluator = ParseAiEvaluator(root);
            return item;
        }


        ChoiceEvaluator ParseChoiceEvaluator(XmlElement root)
        {
            var eval = new ChoiceEvaluator();
            eval.SetAttributesFromXml(root);
            eval.ChoiceEvaluators = (from e in root.GetElements("Choice") select ParseChoiceEvaluatorItem(e)).ToList();
            return eval;
        }

        CardEvaluator ParseCardEvaluator(XmlElement root)
        {
            var eval = new CardEvaluator();
            foreach(var card in root.GetElements("card"))
            {
                // Keyed by card name; a repeated name makes Add throw.
                eval.cards.Add(card.GetRequiredAttribute("name"), ParseAiEvaluator(card));
            }
            return eval;
        }

        public void LoadFromXml(string xmldoc)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(xmldoc);

            // Parsed first so that later sections can refer to these ids.
            foreach (var eval in document.DocumentElement.GetElements("Evaluator"))
            {
                var ase = ParseAiEvaluator(eval);
                Evaluators.Add(eval.GetRequiredAttribute("id"), ase);
            }
            
            foreach (var target in document.DocumentElement.GetElements("Target"))
            {
                TargetScripts.Add(ParseTarget(target));
            }

            foreach (var choice in document.DocumentElement.GetElements("ChoiceEvaluator"))
            {
                var eval = ParseChoiceEvaluator(choice);
                ChoiceScripts[eval.Card] = eval;
            }

            foreach (var card in document.DocumentElement.GetElements("CardEvaluator"))
            {
                var eval = ParseCardEvaluator(card);
                Logger.Log("Parsed Card Evaluator {0}:{1}", card.GetRequiredAttribute("id"), eval.cards.Count);
                // The card evaluator is wrapped in an AiEvaluator so that it can be referenced by
                // id like any other evaluator.
                Evaluators.Add(card.GetRequiredAttribute("id"), new AiEvaluator(eval));     
            }

            var playEvals = document.DocumentElement.GetRequiredElement("PlayLoop").GetElements();
            foreach (var element in playEvals)
            {
                // Same name mapping as for evaluator scriptlets: <PlayCard> creates
                // starrealms.ai.PlayCardScriptlet.
                var script = ("starrealms.ai." + element.Name + "Scriptlet").CreateFromString<AiPlayScriptlet>();
                script.SetAttributesFromXml(element);
                if (element.HasElement("Evaluator"))
                {
                    script.Evaluator = ParseAiEvaluator(element.GetChildElement("Evaluator"));
                }
                else
                {
                    // A step without a nested Evaluator picks at random.
                    script.Evaluator = AiEvaluator.RANDOM_EVALUATOR;
                }
                PlayScripts.Add(script);
            }

            Logger.Log("Script compiled {0} Play {1} Targets {2} Choices", PlayScripts.Count, TargetScripts.Count, ChoiceScripts.Count);
        }

        public TargetEvaluator GetTargetEvaluator(CardAbility ab)
        {
            var script = TargetScripts.FirstOrDefault(s => s.appliesTo.AppliesTo(ab));
            // When nothing matches, a new random evaluator is built from the ability's type name
            // on every call; it is not cached.
            if (script == null) return new TargetEvaluator() { appliesTo = CardAbilityString.Parse(ab.GetType().Name), Evaluator = AiEvaluator.RANDOM_EVALUATOR };
            return script;
        }

        public ChoiceEvaluator GetChoiceEvaluator(string name)
        {
            ChoiceEvaluator ev = null;
            if (!ChoiceScripts.TryGetValue(name, out ev))
            {
                // If neither the named entry nor "global" exists, ev stays null and null is
                // returned.
                ChoiceScripts.TryGetValue("global", out ev);
            }
            return ev;
        }
    }
}
