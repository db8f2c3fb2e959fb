using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests {
    public class BoardTests {
        static readonly InitGamePlayerInfo HardAi = new InitGamePlayerInfo("Hard AI", "Brain World", "Hard");

        [Fact]
        public void AGameAgainstTheComputerPlaysToTheEndScreenAndDeletesItsSave() {
            Board.Start(() => AppUi.StartNewVsAi(HardAi, new SelectedExpansions()));
            var save = SaveGameManager.VsAi.Filename;
            Assert.True(Board.Tick(() => Board.HumanToMove));
            Assert.True(Board.CardsInTheirScrollers());
            var sizeAtStart = new FileInfo(save).Length;
            Board.HumanMove();
            Assert.True(new FileInfo(save).Length > sizeAtStart);

            // a shorter game: both start low
            Board.Arrange(g => g.players.ToList().ForEach(p => g.SetAuthority(p, 15)));

            Assert.True(Board.Tick(() => {
                if (Board.HumanToMove) {
                    Board.HumanMove();
                }
                return Board.Ui.wonScreen.activeSelf || Board.Ui.lostScreen.activeSelf;
            }, 300));

            Assert.True(Board.Ui.game.IsEnded);
            Assert.Equal(Board.Ui.game.Winner == Board.Ui.LocalPlayer, Board.Ui.wonScreen.activeSelf);
            Assert.False(SaveGameManager.VsAi.Exists);
        }

        [Fact]
        public void ASavedGameAgainstTheComputerResumesAndReplaysAtTheSameState() {
            Board.Start(() => AppUi.StartNewVsAi(HardAi, new SelectedExpansions()));
            for (var i = 0; i < 25; i++) {
                Assert.True(Board.Tick(() => Board.HumanToMove));
                Board.HumanMove();
            }
            Assert.True(Board.Tick(() => Board.HumanToMove));
            var state = Board.Ui.game.Serialize();

            Board.Start(AppUi.LoadVsAi);
            Assert.True(Board.Tick(() => !Board.Ui.IsAnimating));
            Assert.Equal(state, Board.Ui.game.Serialize());
            Assert.True(Board.CardsInTheirScrollers());

            Board.Start(() => AppUi.SetStartup(new BattleboardVsAiHandler(SaveGameManager.VsAi, true)));
            Assert.True(Board.Tick(() => !Board.Ui.IsAnimating));
            Assert.Equal(state, Board.Ui.game.Serialize());
            Assert.True(Board.CardsInTheirScrollers());
        }

        [Fact]
        public void TheGameMenuShowsTheBattleAndItsLogAndLeavesForTheMainMenu() {
            Board.Start(() => AppUi.StartNewVsAi(HardAi, new SelectedExpansions()));
            Assert.True(Board.Tick(() => Board.HumanToMove));
            Board.HumanMove();
            var menu = GameMenuUI.Find();
            menu.ShowMenu();
            Assert.True(menu.ui.activeSelf);
            var battle = Board.Ui.mEventHandler.GetBattleInfo(Board.Ui);
            Assert.Equal(battle.MainLabel, menu.MainLabel.text);
            Assert.False(menu.OnlineLabel.gameObject.activeSelf);

            menu.ShowGameLog();
            Assert.False(menu.ui.activeSelf);
            Assert.True(menu.LogScript.gameObject.activeSelf);
            Assert.NotEmpty(menu.LogScript.logText.text);

            menu.LeaveGame();
            Assert.True(Board.Tick(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "MainMenu"));
        }

        [Fact]
        public void ComputerAgainstComputerPlaysAWholeGameAndStartsTheNext() {
            Board.Start(() => AppUi.StartAiVsAi("Hard", new SelectedExpansions()));
            var first = Board.Ui.game;

            Assert.True(Board.Tick(() => first.IsEnded, 300));
            Assert.True(Board.Tick(() => Board.Ui != null && Board.Ui.game != null && Board.Ui.game != first));
            Assert.False(Board.Ui.game.IsEnded);
        }

        [Fact]
        public void PassAndPlayHandsTheBoardToTheOtherPlayerAtTheEndOfATurn() {
            Board.Start(() => AppUi.SetStartup(new BattleboardPassAndPlayHandler("Ann", "Bob", new SelectedExpansions(), SaveGameManager.PassPlay)));
            Assert.True(Board.Tick(() => !Board.Ui.IsAnimating));
            var ann = Board.Ui.LocalPlayer;
            var handedOver = 0;
            Board.Ui.GetComponent<PassAndPlayGameController>().PostEndTurnEvents.AddListener(() => handedOver++);

            Board.Ui.gameController.ExecuteMove(new PlayAll2Move(ann.hand.ToArray()));
            Board.Ui.EndTurn();
            Assert.True(Board.Tick(() => !Board.Ui.IsAnimating));

            Assert.Equal(1, handedOver);
            Assert.NotSame(ann, Board.Ui.LocalPlayer);
            Assert.Same(Board.Ui.game.CurrentPlayer, Board.Ui.LocalPlayer);
            Assert.Same(ann, Board.Ui.RemotePlayer);
            Assert.True(Board.CardsInTheirScrollers());
            var state = Board.Ui.game.Serialize();

            Board.Start(AppUi.LoadPassPlay);
            Assert.True(Board.Tick(() => !Board.Ui.IsAnimating));
            Assert.Equal(state, Board.Ui.game.Serialize());
        }
    }
}
