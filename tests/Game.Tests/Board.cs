using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using qualenia.cardsystem;
using starrealms.ai;
using UnityEngine;
using UnityEngine.UI;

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
                Thread.Yield();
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

        // the board waits: no animation runs
        public static void Settle() {
            if (!Tick(() => !Ui.IsAnimating)) {
                throw new TimeoutException("the board is still animating");
            }
        }

        // a change to the game made outside a move; the board shows it as the game tells it, and takes input anew
        public static void Arrange(Action<GameState> change) {
            change(Ui.game);
            foreach (var action in Ui.game.RetrieveViewActions()) {
                action.TakeAction(Ui);
            }
            Ui.gameController.HandleInputMode();
            Settle();
        }

        public static GameCard Give(string name, CardLoc loc, GamePlayer owner = null) {
            GameCard card = null;
            owner = owner ?? Ui.LocalPlayer;
            Arrange(g => card = g.CreateCardIntoGame(name, owner, owner.GetCards(loc), loc));
            return card;
        }

        // a click on a card, as the start delivers it; then the board settles
        public static void Click(GameCard card, bool right = false) {
            Click(card.gameObject, right);
        }

        public static void Click(GameObject go, bool right = false) {
            Host.Program.Deliver("click " + (right ? "right " : "") + Line(go));
            Settle();
        }

        // what a player types to click the object: its place and name, and which of the shown of that name it is
        public static string Line(GameObject go) {
            var name = go.transform.parent.name + "/" + go.name;
            return name + " " + (Host.Program.Controls(name).ToList().IndexOf(go) + 1);
        }

        // the exceptions the game logs while the action runs
        public static List<string> ExceptionsIn(Action action) {
            var exceptions = new List<string>();
            Application.LogCallback onLog = (message, trace, type) => {
                if (type == LogType.Exception) {
                    exceptions.Add(message);
                }
            };
            Application.logMessageReceived += onLog;
            try {
                action();
            } finally {
                Application.logMessageReceived -= onLog;
            }
            return exceptions;
        }

        // a click on a shown IMGUI button, as the start delivers it: the button sends its message to its target
        public static void Click(GuiButton button) {
            if (!button.isActiveAndEnabled) {
                throw new InvalidOperationException(button + " is not shown");
            }
            Host.Program.Deliver("click " + Line(button.gameObject));
        }

        // the shown button at that path under the board, or the shown button with that text
        public static Button Button(string path) {
            var t = Ui.transform.Find(path);
            var button = t != null ? t.GetComponent<Button>() : Ui.GetComponentsInChildren<Button>().FirstOrDefault(b => {
                var text = b.GetComponent<Text>();
                return b.gameObject.activeInHierarchy && text != null && text.text == path;
            });
            return button != null && button.gameObject.activeInHierarchy ? button : null;
        }

        public static void Press(string path) {
            Host.Program.Deliver("click " + Line(Button(path).gameObject));
            Settle();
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
