using UnityEngine;
using Xunit;

namespace Game.Tests {
    public class MenuTests {
        [Fact]
        public void TheStartComesUpInTheMainMenuWithItsVersionAndTheFirstRunFlashOnlyOnce() {
            PlayerPrefs.DeleteAll();
            var main = Menu.Start();
            Assert.True(Menu.Showing("MainMenu"));
            Assert.StartsWith("v", main.versionLabel.text);
            Assert.True(main.firstTimeFlash.enabled);

            main = Menu.Start();
            Assert.False(main.firstTimeFlash.enabled);
        }

        [Fact]
        public void AgainstTheComputerGoesThroughTheDifficultyScreenToTheBoard() {
            PlayerPrefs.DeleteAll();
            var main = Menu.Start();
            main.StartVsAi();
            Assert.True(Menu.To("SelectAIDifficultyUI"));
            var difficulty = Menu.Screen<SelectAiDifficultyScreenUI>();
            Assert.True(difficulty.lockImage.gameObject.activeSelf);
            difficulty.MedClick();
            difficulty.StartGame();
            Assert.True(Board.Tick(() => AppUi.Instance != null && AppUi.Instance.game != null));
            Assert.Equal("gameboard2", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Equal("Medium", Board.Ui.RemotePlayer.aiType);
        }
    }
}
