/*
 * Plays the tutorial from start to end through the on-board UI, checking each scripted message and
 * lesson step in turn. Read waits for a message popup, checks its title and dismisses it. Asked
 * waits for a lesson step, checks its text, and checks that only one card in hand can be acted on.
 * The player then makes the asked move with Board clicks and presses until the script returns to
 * the main menu.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests {
    public class TutorialTests {
        /// <summary>
        /// Paths below the board UI to the message popup and to the lesson input mode.
        /// </summary>
        const string Message = "InputModes/TutorialMessage/Popup/";
        const string Lesson = "InputModes/TutorialInputMode/";

        /// <summary>
        /// The controller is looked up again on each use.
        /// </summary>
        static TutorialGameController Tutorial { get { return Object.FindObjectOfType<TutorialGameController>(); } }

        static GameObject Find(string path) {
            // Transform.Find returns null for a missing path, so a wrong path fails with a
            // NullReferenceException here.
            return Board.Ui.transform.Find(path).gameObject;
        }

        static void Read(string text) {
            Assert.True(Board.Tick(() => Find(Message).activeInHierarchy));
            Assert.Equal(text, Find(Message).GetComponent<MessageBoxInputPopup>().titleText.text);
            // Pressing Yes dismisses the message and lets the script go on.
            Board.Press(Message + "Yes");
        }

        // the one card the lesson lets the player act on; the others take no action
        static GameCard Asked(string card, string text) {
            // The lesson is checked only once its input mode is up and no animation is running, so
            // its text and allowed card are current.
            Assert.True(Board.Tick(() => Find(Lesson).activeInHierarchy && !Board.Ui.IsAnimating));
            Assert.Equal(text, Find(Lesson + "Popup").GetComponent<MessageBoxInputPopup>().descriptionLabel.text);
            var allowed = Tutorial.inputMode.allowedCard;
            Assert.Equal(card, allowed.def.name);
            // Every other card in the local hand must evaluate as NotViewable, so the player
            // cannot act on it.
            Assert.All(Board.Ui.LocalPlayer.hand.Where(c => c != allowed), c => Assert.Equal("NotViewable", Tutorial.inputMode.EvaluateState(c.gameObject)));
            return allowed;
        }

        [Fact]
        public void TheTutorialPlaysItsScriptToTheEndOnThePlayersMoves() {
            Board.Start(() => {
                // The script ends by loading MainMenu, so a scene with that name is registered
                // before the tutorial starts.
                Engine.RegisterScene("MainMenu", () => new GameObject("MainMenu"));
                AppUi.StartTutorial("1");
            });
            var human = Board.Ui.LocalPlayer;

            // the tutorial's menu only leaves
            Board.Press("MenuButton");
            Assert.NotNull(Board.Button("GameMenu/Menu/Leave"));
            Assert.Null(Board.Button("GameMenu/Menu/Log"));
            Assert.Null(Board.Button("GameMenu/Menu/Concede"));
            Board.Press("GameMenu/Menu/Close");

            Read("Welcome, Commander. This training battle teaches you how to fight.");
            Assert.True(Find("Tutorial/HandHighlight").activeSelf);
            Read("These are the cards in your hand. A Scout gives you 1 Trade.");
            Assert.False(Find("Tutorial/HandHighlight").activeSelf);

            foreach (var text in new[] { "Play a Scout.", "Play another Scout.", "Play the last Scout." }) {
                var scout = Asked("Scout", text);
                Board.Click(scout);
                Board.Press("InputModes/CardMenuInput/Menu/Play");
                Assert.Equal(CardLoc.Played, scout.loc);
            }
            // The three Scouts give 1 trade each, making 3.
            Assert.Equal(3, human.trade);

            Assert.True(Find("Tutorial/TradeRowHighlight").activeSelf);
            Read("Trade buys new ships from the trade row. They go to your discard pile and join your deck.");
            var cutter = Asked("Cutter", "Acquire the Cutter for 2 Trade.");
            Board.Click(cutter);
            Board.Press("InputModes/CardMenuInputAcquire/Menu/Acquire");
            Assert.Equal(CardLoc.Discard, cutter.loc);

            // EndTurn is the only lesson condition offered at this point; attacking appears later.
            Assert.True(Board.Tick(() => Board.Button(Lesson + "Conditions/EndTurn") != null));
            Assert.Null(Board.Button(Lesson + "Conditions/AttackOpponent"));
            Board.Press(Lesson + "Conditions/EndTurn");

            // the computer plays its turn, then the script goes on
            Read("The Training Drone has played its turn. Now it is yours again.");
            Assert.Same(human, Board.Ui.game.CurrentPlayer);
            // Turn 3 is the player's second turn, after the drone has played turn 2.
            Assert.Equal(3, Board.Ui.game.Tracker.Turn);
            foreach (var text in new[] { "A Viper gives you 1 Combat. Play it.", "Play the other Viper." }) {
                var viper = Asked("Viper", text);
                Board.Click(viper);
                Board.Press("InputModes/CardMenuInput/Menu/Play");
            }
            Read("Combat damages your opponent's Authority. Bring it to zero to win.");
            Assert.True(Board.Tick(() => Board.Button(Lesson + "Conditions/AttackOpponent") != null));
            var drone = Board.Ui.RemotePlayer.authority;
            Board.Press(Lesson + "Conditions/AttackOpponent");
            // The two Vipers' 1 combat each takes 2 from the drone's authority.
            Assert.Equal(drone - 2, Board.Ui.RemotePlayer.authority);

            Read("Well done, Commander. You are ready for the campaign.");
            // The final message is followed by a return to the main menu scene.
            Assert.True(Board.Tick(() => SceneManager.GetActiveScene().name == "MainMenu"));
        }
    }
}
