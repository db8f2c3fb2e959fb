using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests {
    public class MenuTests {
        static bool OnTheBoard {
            get { return Board.Tick(() => SceneManager.GetActiveScene().name == "gameboard2" && AppUi.Instance != null && AppUi.Instance.game != null); }
        }

        [Fact]
        public void TheStartComesUpInTheMainMenuWithItsVersionAndTheFirstRunFlashOnlyOnce() {
            var main = Menu.StartFresh();
            Assert.True(Menu.Showing("MainMenu"));
            Assert.StartsWith("v", main.versionLabel.text);
            Assert.True(main.firstTimeFlash.enabled);

            main = Menu.Start();
            Assert.False(main.firstTimeFlash.enabled);
        }

        [Fact]
        public void AgainstTheComputerGoesThroughTheDifficultyScreenToTheBoardHardOnlyWithTheMainPackage() {
            var main = Menu.StartFresh();
            main.StartVsAi();
            Assert.True(Menu.To("SelectAIDifficultyUI"));
            var difficulty = Menu.Screen<SelectAiDifficultyScreenUI>();
            Assert.True(difficulty.lockImage.gameObject.activeSelf);
            difficulty.HardClick();
            Assert.True(Menu.To("BuyMainPackageScreen"));

            Registration.Instance.SetPurchased(PackageNames.MainPackage, true);
            main = Menu.Start();
            main.StartVsAi();
            Assert.True(Menu.To("SelectAIDifficultyUI"));
            difficulty = Menu.Screen<SelectAiDifficultyScreenUI>();
            Assert.False(difficulty.lockImage.gameObject.activeSelf);
            difficulty.HardClick();
            difficulty.StartGame();
            Assert.True(OnTheBoard);
            Assert.Equal("Hard", Board.Ui.RemotePlayer.aiType);
            Assert.False(Board.Ui.LocalPlayer.IsAi);
        }

        [Fact]
        public void WithVHeldTheComputerPlaysAgainstItself() {
            var main = Menu.StartFresh();
            main.StartVsAi();
            Assert.True(Menu.To("SelectAIDifficultyUI"));
            Input.Press(KeyCode.V);
            Menu.Screen<SelectAiDifficultyScreenUI>().StartGame();
            Input.Release(KeyCode.V);
            Assert.True(OnTheBoard);
            Assert.True(Board.Ui.LocalPlayer.IsAi && Board.Ui.RemotePlayer.IsAi);
        }

        [Fact]
        public void PassAndPlayIsSoldUntilTheMainPackageIsOwnedThenStartsWithTwoNames() {
            var main = Menu.StartFresh();
            main.StartPassPlay();
            Assert.True(Menu.To("BuyMainPackageScreen"));

            Registration.Instance.SetPurchased(PackageNames.MainPackage, true);
            main = Menu.Start();
            main.StartPassPlay();
            Assert.True(Menu.To("PassAndPlayScreenUI"));
            var passPlay = Menu.Screen<PassAndPlayScreenUI>();
            passPlay.p2.text = passPlay.p1.text;
            passPlay.StartGame();
            Assert.True(passPlay.warningBox.gameObject.activeSelf);
            passPlay.p1.text = "Ann";
            passPlay.p2.text = "Bob";
            passPlay.StartGame();
            Assert.True(OnTheBoard);
            Assert.False(Board.Ui.LocalPlayer.IsAi || Board.Ui.RemotePlayer.IsAi);
        }

        [Fact]
        public void ASavedGameIsOfferedYesResumesItNoStartsAnew() {
            var main = Menu.StartFresh();
            main.StartVsAi();
            Assert.True(Menu.To("SelectAIDifficultyUI"));
            Menu.Screen<SelectAiDifficultyScreenUI>().StartGame();
            Assert.True(OnTheBoard);
            Assert.True(Board.Tick(() => Board.HumanToMove));
            Board.HumanMove();
            Assert.True(SaveGameManager.VsAi.Exists);
            var state = Board.Ui.game.Serialize();

            main = Menu.Start();
            main.StartVsAi();
            Assert.True(main.resumeGameDialog.gameObject.activeSelf);
            main.resumeGameDialog.YesClick();
            Assert.True(OnTheBoard);
            Assert.Equal(state, Board.Ui.game.Serialize());

            main = Menu.Start();
            main.StartVsAi();
            main.resumeGameDialog.NoClick();
            Assert.False(main.resumeGameDialog.gameObject.activeSelf);
            Assert.True(Menu.To("SelectAIDifficultyUI"));
        }

        [Fact]
        public void TheTutorialAndACampaignMissionStartFromTheMenu() {
            var main = Menu.StartFresh();
            main.LoadTutorial("1");
            Assert.True(OnTheBoard);
            Assert.IsType<BattleboardTutorialHandler>(Board.Ui.mEventHandler);

            main = Menu.Start();
            main.StartCampaign();
            Assert.True(Menu.To("SelectCampaignChapterMenuUI"));
            var chapters = Menu.Screen<SelectChapterScreenUI>();
            Assert.True(chapters.rows[0].gameObject.activeSelf);
            chapters.rows[0].OnClick();
            Assert.True(Menu.To("MissionIntroScreenUI"));
            Menu.Screen<MissionIntroScreen2>().SendMessage("AcceptMission");
            Assert.True(OnTheBoard);
            Assert.IsType<BattleboardCampaignHandler>(Board.Ui.mEventHandler);
        }

        [Fact]
        public void BackLeavesAScreenAndExitAsksBeforeItQuits() {
            var main = Menu.StartFresh();
            main.StartVsAi();
            Assert.True(Menu.To("SelectAIDifficultyUI"));
            Input.Press(KeyCode.Escape);
            Engine.Step();
            Input.Release(KeyCode.Escape);
            Assert.True(Menu.To("MainMenu"));

            main.ExitClick();
            Assert.True(main.exitConfirmationDialog.gameObject.activeSelf);
            main.exitConfirmationDialog.NoClick();
            Assert.False(main.exitConfirmationDialog.gameObject.activeSelf);
            Assert.False(Engine.QuitRequested);
            main.ExitClick();
            main.exitConfirmationDialog.YesClick();
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void TheOldImguiScreensStartTheirGamesTheSameWay() {
            var main = Menu.StartFresh();
            main.LoadMenu("SelectAiDifficultyScreen");
            Assert.True(Menu.To("SelectAiDifficultyScreen"));
            Menu.Screen<SelectAiDifficultyScreen>().StartGame();
            Assert.True(OnTheBoard);
            Assert.Equal("Easy", Board.Ui.RemotePlayer.aiType);

            main = Menu.Start();
            main.LoadMenu("PassAndPlayScreen");
            Assert.True(Menu.To("PassAndPlayScreen"));
            var passPlay = Menu.Screen<PassAndPlayScreen>();
            passPlay.p1.text = "Ann";
            passPlay.p2.text = "Bob";
            passPlay.StartGame();
            Assert.True(OnTheBoard);
            Assert.False(Board.Ui.LocalPlayer.IsAi || Board.Ui.RemotePlayer.IsAi);
        }
    }
}
