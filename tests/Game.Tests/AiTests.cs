/*
 * Tests the scripted AI's choice of moves. Most tests build a game with GamePlay, arrange the
 * board, load an AI script from resources and ask RunOnce for a single move. The test then checks
 * the move's type and target, or executes it and checks its effect. One test instead runs a whole
 * computer-only game through AiGameController and the frame loop, to see what happens when a
 * script is broken.
 */
using System.Linq;
using starrealms.ai;
using UnityEngine;
using Xunit;

namespace Game.Tests {
    public class AiTests {
        /// <summary>
        /// The script comes from the text asset named after the type, so "hard" loads "ai/hard_ai".
        /// </summary>
        static ScriptedAi2 LoadAi(string type) {
            var ai = new ScriptedAi2();
            ai.LoadFromXml(Resources.Load<TextAsset>("ai/" + type + "_ai").text);
            return ai;
        }

        // starts a game of two computer players through AiGameController and ticks the frame loop
        // (in real time: the AI thinks off the loop) until the game ends or the time is up
        static (GameState game, RecordingView view) RunControlled(GamePlay play, double seconds) {
            Engine.Reset();
            var controller = new GameObject("controller").AddComponent<AiGameController>();
            controller.Setup(play.Game, play.View);
            controller.StartGame();
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < seconds && !play.Game.IsEnded) {
                Engine.Step();
                System.Threading.Thread.Yield();
            }
            return (play.Game, play.View);
        }

        [Fact]
        public void ABrokenScriptletFallsBackToTheDefaultMove() {
            var play = new GamePlay(5, GameMode.AiVsAi, "broken");
            play.Game.SetCombat(play.Current, 7);
            var opp = play.Game.NextPlayer;

            RunControlled(play, 2);

            // The opponent's authority must end at 43, so the fallback moves still spent the 7
            // combat on the opponent.
            Assert.Equal(43, opp.authority);
        }

        [Fact]
        public void ItAttacksOutpostsBeforeThePlayer() {
            var play = new GamePlay(21, GameMode.AiVsAi, "Hard");
            var outpost = play.Give("Space Station", CardLoc.Base, play.Game.NextPlayer);
            // With the hand empty the AI has nothing to play, so its move has to be an attack, and
            // the outpost must be hit before the player.
            play.Current.hand.Clear();
            play.Game.SetCombat(play.Current, 10);
            var ai = LoadAi("hard");

            var move = ai.RunOnce(new AiRunContext(ai, play.Current, play.Game));

            Assert.Equal(outpost.CardId, Assert.IsType<AttackCardMove>(move).GameCardId);
        }

        [Fact]
        public void ItPlaysAStealthNeedleCopyingAShipWithAChoice() {
            var play = new GamePlay(23, GameMode.AiVsAi, "Hard");
            play.Current.hand.Clear();
            play.Play(play.Give("Patrol Mech", CardLoc.Hand));
            var needle = play.Give("Stealth Needle", CardLoc.Hand);
            var ai = LoadAi("hard");

            var move = Assert.IsType<PlayCardMove>(ai.RunOnce(new AiRunContext(ai, play.Current, play.Game)));
            play.Execute(move);

            // The needle takes on the copied card's definition. Either total is accepted, because
            // the AI may pick either side of the copied card's choice.
            Assert.Equal("Patrol Mech", needle.def.name);
            Assert.True(play.Current.trade == 6 || play.Current.combat == 5);
        }

        [Fact]
        public void ItBuysTheDearestCardItCanAfford() {
            var play = new GamePlay(22, GameMode.AiVsAi, "Hard");
            play.Current.hand.Clear();
            play.Game.SetTrade(play.Current, 3);
            var ai = LoadAi("hard");
            // The explorer row counts as a place to buy from. The affordable set uses the game's
            // own acquire cost, so any discounts are included.
            var affordable = play.Game.CenterRowCardList.Concat(play.Game.explorerRow).Where(c => play.Game.GetAcquireCost(c) <= 3).ToList();

            var move = Assert.IsType<AcquireCardMove>(ai.RunOnce(new AiRunContext(ai, play.Current, play.Game)));

            var bought = play.Game.FindCard(move.GameCardId);
            Assert.Contains(bought, affordable);
            Assert.Equal(affordable.Max(c => play.Game.GetAcquireCost(c)), play.Game.GetAcquireCost(bought));
        }

        [Fact]
        public void ItResolvesAPendingDiscardWithALegalInput() {
            var play = new GamePlay(23, GameMode.AiVsAi, "Hard");
            // The discard becomes a pending effect only after ProcessAfterAction, and only then
            // can the AI answer it with a ResolveEffectMove.
            play.Game.DiscardAtStart(play.Current, 2);
            play.Game.ProcessAfterAction();
            var handBefore = play.Current.hand.ToList();
            var ai = LoadAi("hard");

            var move = Assert.IsType<ResolveEffectMove>(ai.RunOnce(new AiRunContext(ai, play.Current, play.Game)));
            play.Execute(move);

            Assert.Equal(handBefore.Count - 2, play.Current.hand.Count);
            // The two cards must leave the hand for the discard pile, and no effect may be left
            // waiting.
            Assert.Equal(2, play.Current.discard.Count(c => handBefore.Contains(c)));
            Assert.Empty(play.Current.abilityEffects);
        }

        [Fact]
        public void ItChoosesByItsChoiceEvaluator() {
            var play = new GamePlay(24, GameMode.AiVsAi, "Hard");
            play.Current.hand.Clear();
            play.Give("Patrol Mech", CardLoc.Hand);
            var ai = LoadAi("hard");

            play.Execute(ai.RunOnce(new AiRunContext(ai, play.Current, play.Game)));

            // Patrol Mech is the only card, so 5 combat shows the evaluator took the combat side
            // of its choice.
            Assert.Equal(5, play.Current.combat);
        }

        [Fact]
        public void ItEndsItsTurnWhenNothingIsLeft() {
            var play = new GamePlay(25, GameMode.AiVsAi, "Hard");
            play.Current.hand.Clear();
            var ai = LoadAi("hard");

            // A null move means the AI ends its turn; Board.HumanMove treats null in the same way
            // and presses the end-turn button.
            Assert.Null(ai.RunOnce(new AiRunContext(ai, play.Current, play.Game)));
        }
    }
}
