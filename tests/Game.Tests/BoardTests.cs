/*
 * Plays whole games on the real board scene with the frame loop ticking in real time, through the
 * Board helpers. Board.Start registers the program, runs a startup action and loads the board.
 * Tick, Press, Click and Settle then drive it until the state being waited for shows. The games
 * covered are one against the hard AI played to its end screen, a saved game resumed in two ways,
 * the in-game menu with its log, concede and leave, and pass-and-play with its hand-over and
 * resume. Each Start resets the engine, so a test can restart the board several times in sequence.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests {
    public class BoardTests {
        /// <summary>
        /// The last argument picks the hard difficulty for the computer player.
        /// </summary>
        static readonly InitGamePlayerInfo HardAi = new InitGamePlayerInfo("Hard AI", "Brain World", "Hard");

        [Fact]
        public void AGameAgainstTheComputerPlaysToTheEndScreenAndDeletesItsSave() {
            Board.Start(() => AppUi.StartNewVsAi(HardAi, new SelectedExpansions()));
            var save = SaveGameManager.VsAi.Filename;
            Assert.True(Board.Tick(() => Board.HumanToMove));
            Assert.True(Board.CardsInTheirScrollers());
            var sizeAtStart = new FileInfo(save).Length;
            Board.HumanMove();
            // The save file must grow after a single human move, so the game is written to disk as
            // it is played.
            Assert.True(new FileInfo(save).Length > sizeAtStart);

            // a shorter game: both start low
            Board.Arrange(g => g.players.ToList().ForEach(p => g.SetAuthority(p, 15)));

            // the human's turns by the board's buttons and cards: a discard made, the hand played, the bases and the computer attacked
            Assert.True(Board.Tick(() => {
                var human = Board.Ui.LocalPlayer;
                if (Board.HumanToMove && human.abilityEffects.Any()) {
                    Board.Click(human.hand[0]);
                    Board.Press("DiscardCardInputMode/DiscardInput/Ok");
                } else if (Board.HumanToMove) {
                    Host.Program.Deliver("click PlayAll");
                    Board.Settle();
                    foreach (var card in Board.Ui.RemotePlayer.RealBases.ToList()) {
                        // Attackable cards are fetched again for each base because combat is spent
                        // by the clicks before.
                        if (Board.Ui.game.GetAttackableCards(Board.Ui.RemotePlayer, human.combat).Contains(card)) {
                            Board.Click(card);
                        }
                    }
                    Host.Program.Deliver("click AttackOpponent");
                    Board.Settle();
                    Host.Program.Deliver("click EndTurn");
                }
                return Board.Ui.wonScreen.activeSelf || Board.Ui.lostScreen.activeSelf;
            }, 300));

            Assert.True(Board.Ui.game.IsEnded);
            var won = Board.Ui.game.Winner == Board.Ui.LocalPlayer;
            Assert.Equal(won, Board.Ui.wonScreen.activeSelf);
            // A finished game against the computer leaves no save behind.
            Assert.False(SaveGameManager.VsAi.Exists);

            // the end screen's OK goes back to the main menu
            Board.Click(Board.Ui.transform.Find((won ? "WonScreen" : "LostScreen") + "/Ok").GetComponent<GuiButton>());
            Assert.True(Menu.To("MainMenu"));
        }

        [Fact]
        public void ASavedGameAgainstTheComputerResumesAndReplaysAtTheSameState() {
            Board.Start(() => AppUi.StartNewVsAi(HardAi, new SelectedExpansions()));
            // Each step waits for the human's turn before moving, so the 25 moves are spread over
            // several turns of both players.
            for (var i = 0; i < 25; i++) {
                Assert.True(Board.Tick(() => Board.HumanToMove));
                Board.HumanMove();
            }
            Assert.True(Board.Tick(() => Board.HumanToMove));
            var state = Board.Ui.game.Serialize();

            // Start resets the engine, so this loads the save into a fresh board; its serialized
            // state must equal the one taken before.
            Board.Start(AppUi.LoadVsAi);
            Assert.True(Board.Tick(() => !Board.Ui.IsAnimating));
            Assert.Equal(state, Board.Ui.game.Serialize());
            Assert.True(Board.CardsInTheirScrollers());

            // A third start goes through a startup handler built on the same save, and it must
            // reach the same state with its cards back in their scrollers.
            Board.Start(() => AppUi.SetStartup(new BattleboardVsAiHandler(SaveGameManager.VsAi, true)));
            Assert.True(Board.Tick(() => !Board.Ui.IsAnimating));
            Assert.Equal(state, Board.Ui.game.Serialize());
            Assert.True(Board.CardsInTheirScrollers());
        }

        // Escape and the controller's Cancel: nothing on the board takes them
        static void EscapeAndCancel() {
            Host.Program.Deliver("key Escape");
            Host.Program.Deliver("button Cancel");
            // The loop is stepped twice so that any handler of the two inputs gets to run; the
            // tests then check that none logs an exception.
            Engine.Step();
            Engine.Step();
        }

        [Fact]
        public void TheGameMenuShowsTheBattleAndItsLogConcedesAndLeavesForTheMainMenu() {
            Board.Start(() => AppUi.StartNewVsAi(HardAi, new SelectedExpansions()));
            Assert.True(Board.Tick(() => Board.HumanToMove));
            Board.HumanMove();
            var menu = GameMenuUI.Find();
            Assert.False(menu.ui.activeSelf);
            Assert.Empty(Board.ExceptionsIn(EscapeAndCancel));

            Board.Press("MenuButton");
            Assert.True(menu.ui.activeSelf);
            var battle = Board.Ui.mEventHandler.GetBattleInfo(Board.Ui);
            Assert.Equal(battle.MainLabel, menu.MainLabel.text);
            Assert.Equal(battle.TurnLabel, menu.TurnLabel.text);
            // The online label stays hidden in a game against the computer.
            Assert.False(menu.OnlineLabel.gameObject.activeSelf);
            Assert.Empty(Board.ExceptionsIn(EscapeAndCancel));
            Assert.True(menu.ui.activeSelf);
            // The menu stays open and the scene stays on the board, so Escape and Cancel close
            // nothing.
            Assert.Equal("gameboard2", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

            Board.Press("GameMenu/Menu/Log");
            Assert.False(menu.ui.activeSelf);
            Assert.True(menu.LogScript.gameObject.activeSelf);
            Assert.Contains(Board.Ui.LocalPlayer.name, menu.LogScript.logText.text);
            Board.Press("GameLog/Close");
            Assert.False(menu.LogScript.gameObject.activeSelf);

            // conceding loses the game, and the board takes no more moves: the hand stays
            var scout = Board.Give("Scout", CardLoc.Hand);
            Board.Press("MenuButton");
            Board.Press("GameMenu/Menu/Concede");
            Assert.False(menu.ui.activeSelf);
            Assert.Same(Board.Ui.RemotePlayer, Board.Ui.game.Winner);
            Assert.True(Board.Tick(() => Board.Ui.lostScreen.activeSelf));
            Host.Program.Deliver("click PlayAll");
            Board.Settle();
            // After conceding, PlayAll no longer plays cards, so the Scout given just before stays
            // in hand.
            Assert.Equal(CardLoc.Hand, scout.loc);

            Board.Press("MenuButton");
            Board.Press("GameMenu/Menu/Leave");
            Assert.True(Menu.To("MainMenu"));
        }

        [Fact]
        public void PassAndPlayHandsTheBoardToTheOtherPlayerWhoPlaysHisTurn() {
            // The log entry is written before the game starts, so the check below shows that a new
            // game starts its log empty.
            GameLogScript.LogEntry("Easy AI > a game before");
            Board.Start(() => AppUi.SetStartup(new BattleboardPassAndPlayHandler("Ann", "Bob", new SelectedExpansions(), SaveGameManager.PassPlay)));
            Assert.True(Board.Tick(() => !Board.Ui.IsAnimating));
            var ann = Board.Ui.LocalPlayer;
            // the new game's log has none of the game before
            Board.Press("MenuButton");
            Board.Press("GameMenu/Menu/Log");
            Assert.DoesNotContain("a game before", GameMenuUI.Find().LogScript.logText.text);
            Board.Press("GameLog/Close");

            Board.Press("PlayAll");
            Board.Press("EndTurn");
            // After the end of turn the board turns to the next player, so the local player
            // becomes Bob and Ann becomes the remote player.
            var bob = Board.Ui.LocalPlayer;
            Assert.NotSame(ann, bob);
            Assert.Same(Board.Ui.game.CurrentPlayer, bob);
            Assert.Same(ann, Board.Ui.RemotePlayer);
            Assert.True(Board.CardsInTheirScrollers());

            // the next player plays his turn by the board's buttons, and hands it back
            Assert.NotNull(Board.Button("PlayAll"));
            Board.Press("PlayAll");
            Assert.Empty(bob.hand);
            Board.Press("EndTurn");
            Assert.Same(ann, Board.Ui.LocalPlayer);
            Assert.Same(ann, Board.Ui.game.CurrentPlayer);
            Assert.NotNull(Board.Button("PlayAll"));
            Assert.True(Board.CardsInTheirScrollers());
            var state = Board.Ui.game.Serialize();

            // Loading the pass-and-play save into a fresh board must give back exactly the state
            // taken once the board was handed back to Ann.
            Board.Start(AppUi.LoadPassPlay);
            Assert.True(Board.Tick(() => !Board.Ui.IsAnimating));
            Assert.Equal(state, Board.Ui.game.Serialize());
        }
    }
}
