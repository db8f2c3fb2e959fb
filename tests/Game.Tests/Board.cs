using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using starrealms.ai;
using UnityEngine;

namespace Game.Tests {
    // Runs the program's scenes as the start registers them, with the frame loop ticking in real time.
    public static class Board {
        public static void Start(Action prepare) {
            Engine.Reset();
            Host.Program.Register();
            prepare();
            Engine.LoadScene("gameboard2");
            Engine.Step();
        }

        public static AppUi Ui { get { return AppUi.Instance; } }

        public static bool Tick(Func<bool> until, double seconds = 60) {
            var clock = Stopwatch.StartNew();
            while (!until()) {
                if (clock.Elapsed.TotalSeconds > seconds) {
                    return false;
                }
                Engine.Step();
                Thread.Sleep(1);
            }
            return true;
        }

        // the board waits for the human: no animation, the human's turn
        public static bool HumanToMove {
            get {
                var game = Ui.game;
                return !Ui.IsAnimating && !game.IsEnded && game.CurrentPlayer == Ui.LocalPlayer && !game.CurrentPlayer.IsAi;
            }
        }

        // a move of the human's, chosen by the hard AI script; the end of turn is the board's button
        public static void HumanMove() {
            var ai = new ScriptedAi2();
            ai.LoadFromXml(Resources.Load<TextAsset>("ai/hard_ai").text);
            var move = ai.RunOnce(new AiRunContext(ai, Ui.game.CurrentPlayer, Ui.game));
            if (move == null) {
                Ui.EndTurn();
            } else {
                Ui.gameController.ExecuteMove(move);
            }
        }

        // each card's object in the scroller of its place
        public static bool CardsInTheirScrollers() {
            return Ui.game.AllCards.All(gc => {
                var info = Ui.scrollerInfos.First(i => i.Loc == gc.loc &&
                    (i.Player == SrScrollerPlayer.Any || i.Player == (gc.owner == Ui.LocalPlayer ? SrScrollerPlayer.Local : SrScrollerPlayer.Remote)));
                return gc.gameObject != null && gc.gameObject.transform.parent == info.Scroller.transform && info.Scroller.elements.Contains(gc.gameObject);
            });
        }
    }
}
