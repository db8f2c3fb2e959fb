/*
 * Tests that drive the program from its start through the main menu and its screens, using Menu's
 * clicks, controller presses and waits. Menu.StartFresh clears prefs and save files, while
 * Menu.Start keeps them, so a test can check what one run leaves for the next. Purchases are set
 * through Registration.Instance and are undone in a finally where a test leaves them. A test
 * reaches a game when OnTheBoard holds, and then inspects the game through Board.Ui.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests {
    public class MenuTests {
        /// <summary>
        /// Polls through Board.Tick with its default limit and returns whether the board scene
        /// became active with a game attached, so a test can assert on it rather than hang.
        /// </summary>
        static bool OnTheBoard {
            get { return Board.Tick(() => SceneManager.GetActiveScene().name == "gameboard2" && AppUi.Instance != null && AppUi.Instance.game != null); }
        }

        [Fact]
        public void TheStartComesUpInTheMainMenuWithItsVersionAndTheFirstRunFlashOnlyOnce() {
            // A fresh start clears prefs, so this run counts as the first and the flash is
            // enabled.
            var main = Menu.StartFresh();
            Assert.True(Menu.Showing("MainMenu"));
            Assert.StartsWith("v", main.versionLabel.text);
            Assert.True(main.firstTimeFlash.enabled);

            // Menu.Start keeps what the first run stored, so the flash must now be off.
            main = Menu.Start();
            Assert.False(main.firstTimeFlash.enabled);
        }

        // a cloud build's version carries its commit id after the numbers
        [Fact]
        public void ACloudBuildsVersionWithItsCommitIdComparesByItsNumbers() {
            var manifest = Path.Combine(Resources.Folder, "UnityCloudBuildManifest.json.txt");
            // Writes a manifest that holds only a commit id. The comparisons below must still go
            // by the numbers.
            File.WriteAllText(manifest, "{\"scmCommitId\":\"abcdef12\"}");
            try {
                // 1.2.3 is before 1.2.10 only if the last parts compare as numbers, 3 < 10.
                // Compared as text, "10" would sort before "3".
                Assert.True(new QualeniaVersionNumber("1.2.3").IsBefore(new QualeniaVersionNumber("1.2.10")));
                Assert.False(new QualeniaVersionNumber("1.2.10").IsBefore(new QualeniaVersionNumber("1.2.3")));
            } finally {
                // Deleted in the finally even when an assertion fails, so the manifest can't reach
                // later tests.
                File.Delete(manifest);
            }
        }

        [Fact]
        public void AFadeOutWithoutDestroyLeavesItsElementHidden() {
            Engine.Reset();
            var element = new GameObject("Faded").AddComponent<GuiLabel>();
            // A fade of 0.2 seconds with no destroy. The element must end up inactive rather than
            // gone.
            GuiElementFader.FadeOut(element.gameObject, 0.2f);
            // The fader component removes itself when it finishes. Waiting up to 5 ticks for it to
            // vanish marks the fade's end.
            Assert.True(Board.Tick(() => Object.FindObjectOfType<GuiElementFader>() == null, 5));
            Assert.False(element.gameObject.activeSelf);
        }

        [Fact]
        public void AgainstTheComputerGoesThroughTheDifficultyScreenToTheBoardHardAndExpansionsOnlyWhenOwned() {
            Menu.StartFresh();
            Menu.Click("VsAi");
            Assert.True(Menu.To("SelectAIDifficultyUI"));
            // With nothing bought, the lock over the paid options shows.
            Assert.True(Menu.Screen<SelectAiDifficultyScreenUI>().lockImage.gameObject.activeSelf);
            Menu.Click("Hard");
            Assert.True(Menu.To("BuyMainPackageScreen"));
            // Escape leaves the buy screen and returns to the difficulty screen under it.
            Host.Program.Deliver("key Escape");
            Assert.True(Menu.To("SelectAIDifficultyUI"));
            Menu.Click("CrisisEvents");
            Assert.True(Menu.To("BuyExpansionScreenUI"));
            // The expansion screen is told which package to sell through a static field, read
            // here.
            Assert.Equal(PackageNames.CrisisEvents, BuyExpansionScreenUI.InitPackage);

            Registration.Instance.SetPurchased(PackageNames.MainPackage, true);
            Registration.Instance.SetPurchased(PackageNames.CrisisEvents, true);
            // The finally clears the expansion's purchase even if the game fails to start.
            try {
                Menu.Start();
                Menu.Click("VsAi");
                Assert.True(Menu.To("SelectAIDifficultyUI"));
                Assert.False(Menu.Screen<SelectAiDifficultyScreenUI>().lockImage.gameObject.activeSelf);
                Menu.Click("Hard");
                Menu.Click("CrisisEvents");
                Menu.Click("Start");
                Assert.True(OnTheBoard);
                Assert.Equal("Hard", Board.Ui.RemotePlayer.aiType);
                Assert.False(Board.Ui.LocalPlayer.IsAi);
                // The expansion's card names, checked non-empty first so that the DoesNotContain
                // below can't pass on an empty list.
                var events = CardDefs.Instance.GetExpansionDictionary(StarRealmsExpansion.CrisisEvents).Keys.Select(d => d.name).ToList();
                Assert.NotEmpty(events);
                // No card of the expansion may be in the started game's cards.
                Assert.DoesNotContain(Board.Ui.game.AllCards, c => events.Contains(c.def.name));
            } finally {
                Registration.Instance.SetPurchased(PackageNames.CrisisEvents, false);
            }
        }

        [Fact]
        public void AControllerAloneTakesThePlayerFromTheStartToAGameAgainstTheComputer() {
            Menu.StartFresh();
            // Down then Up returns to the entry the menu starts on, and Submit must open the
            // difficulty screen.
            Menu.Press("Down");
            Menu.Press("Up");
            Menu.Press("UISubmit");
            Assert.True(Menu.To("SelectAIDifficultyUI"));
            Menu.Press("Down");
            Menu.Press("UISubmit");
            // Two Downs move from the chosen difficulty to Start. The Medium assertion pins which
            // button one Down selected.
            Menu.Press("Down");
            Menu.Press("Down");
            Menu.Press("UISubmit");
            Assert.True(OnTheBoard);
            Assert.Equal("Medium", Board.Ui.RemotePlayer.aiType);
        }

        [Fact]
        public void WithVHeldTheComputerPlaysAWholeGameAgainstItselfAndStartsTheNext() {
            Menu.StartFresh();
            Menu.Click("VsAi");
            Assert.True(Menu.To("SelectAIDifficultyUI"));
            // V is held only across the Start click, and that click must make both sides computer
            // players.
            Host.Program.Deliver("key V down");
            Menu.Click("Start");
            Host.Program.Deliver("key V up");
            Assert.True(OnTheBoard);
            Assert.True(Board.Ui.LocalPlayer.IsAi && Board.Ui.RemotePlayer.IsAi);
            var first = Board.Ui.game;
            // Sets each player's authority to 15 so the game between the two computers ends within
            // the 300-tick wait below.
            Board.Arrange(g => g.players.ToList().ForEach(p => g.SetAuthority(p, 15)));

            Assert.True(Board.Tick(() => first.IsEnded, 300));
            // A different game object on the board shows that the next game has started.
            Assert.True(Board.Tick(() => Board.Ui != null && Board.Ui.game != null && Board.Ui.game != first));
            Assert.False(Board.Ui.game.IsEnded);
        }

        [Fact]
        public void PassAndPlayIsSoldUntilTheMainPackageIsOwnedThenStartsWithTwoNames() {
            Menu.StartFresh();
            Menu.Click("PassAndPlay");
            Assert.True(Menu.To("BuyMainPackageScreen"));

            Registration.Instance.SetPurchased(PackageNames.MainPackage, true);
            Menu.Start();
            Menu.Click("PassAndPlay");
            Assert.True(Menu.To("PassAndPlayScreenUI"));
            var passPlay = Menu.Screen<PassAndPlayScreenUI>();
            // Gives both players the same name, which must raise the warning box on Start.
            passPlay.p2.text = passPlay.p1.text;
            Menu.Click("Start");
            Assert.True(passPlay.warningBox.gameObject.activeSelf);
            Menu.Click("Yes");
            Assert.False(passPlay.warningBox.gameObject.activeSelf);
            // Distinct names typed into the two fields, after which Start leads to the board.
            Host.Program.Deliver("type Player1 Ann");
            Host.Program.Deliver("type Player2 Bob");
            Menu.Click("Start");
            Assert.True(OnTheBoard);
            Assert.False(Board.Ui.LocalPlayer.IsAi || Board.Ui.RemotePlayer.IsAi);
        }

        [Fact]
        public void ASavedGameIsOfferedYesResumesItNoStartsAnew() {
            Menu.StartFresh();
            Menu.Click("VsAi");
            Assert.True(Menu.To("SelectAIDifficultyUI"));
            Menu.Click("Start");
            Assert.True(OnTheBoard);
            Assert.True(Board.Tick(() => Board.HumanToMove));
            // One human move must be enough for the save file against the computer to exist.
            Board.HumanMove();
            Assert.True(SaveGameManager.VsAi.Exists);
            // The serialized state, compared after resuming to show that the resumed game is the
            // saved one.
            var state = Board.Ui.game.Serialize();

            var main = Menu.Start();
            Menu.Click("VsAi");
            Assert.True(main.resumeGameDialog.gameObject.activeSelf);
            Assert.Equal("yes, resume", main.resumeGameDialog.buttonYesText.text);
            // Yes must restore exactly the saved state.
            Menu.Click("Yes");
            Assert.True(OnTheBoard);
            Assert.Equal(state, Board.Ui.game.Serialize());

            main = Menu.Start();
            Menu.Click("VsAi");
            // No hides the dialog and goes on to the difficulty screen, as for a new game.
            Menu.Click("No");
            Assert.False(main.resumeGameDialog.gameObject.activeSelf);
            Assert.True(Menu.To("SelectAIDifficultyUI"));
        }

        [Fact]
        public void TheTutorialAndACampaignMissionStartFromTheMenu() {
            Menu.StartFresh();
            Menu.Click("Tutorial");
            Assert.True(OnTheBoard);
            // The board's event handler type tells the tutorial apart from a campaign mission.
            Assert.IsType<BattleboardTutorialHandler>(Board.Ui.mEventHandler);

            Menu.Start();
            Menu.Click("Campaign");
            Assert.True(Menu.To("SelectCampaignChapterMenuUI"));
            Menu.Click("Chapter0");
            Assert.True(Menu.To("MissionIntroScreenUI"));
            // The intro's accept button is clicked through Board.Click rather than Menu.Click.
            Board.Click(Menu.Screen<MissionIntroScreen2>().acceptButton);
            Assert.True(OnTheBoard);
            Assert.IsType<BattleboardCampaignHandler>(Board.Ui.mEventHandler);
        }

        [Fact]
        public void TheMenusOtherEntriesOpenTheirScreensAndRestoreAsksToLogInFirst() {
            var main = Menu.StartFresh();
            // Each pair is a menu entry and the screen it must open. Escape must bring each one
            // back to the main menu.
            foreach (var entry in new[] { ("Online", "OnlineLoginScreen"), ("Store", "StoreScreenUI"), ("Settings", "SettingsScreen") }) {
                Menu.Click(entry.Item1);
                Assert.True(Menu.To(entry.Item2));
                Host.Program.Deliver("key Escape");
                Assert.True(Menu.To("MainMenu"));
            }
            Menu.Click("RestorePurchases");
            Assert.True(main.msgBoxUi.gameObject.activeSelf);
            // Without a login, restoring purchases only shows a message asking the player to log
            // in.
            Assert.StartsWith("To restore purchases", main.msgBoxUi.label.text);
            Menu.Click("Ok");
            Assert.False(main.msgBoxUi.gameObject.activeSelf);
        }

        [Fact]
        public void AScreenOpenedAgainAnswersItsButtons() {
            Menu.StartFresh();
            Menu.Click("VsAi");
            Assert.True(Menu.To("SelectAIDifficultyUI"));
            // Leaves and reopens the screen, so the buttons below are tested on a screen opened a
            // second time.
            Menu.Click("Back");
            Assert.True(Menu.To("MainMenu"));
            Menu.Click("VsAi");
            Assert.True(Menu.To("SelectAIDifficultyUI"));
            Menu.Click("Medium");
            // The chosen difficulty's button becomes non-interactable, which is how the selection
            // is checked.
            Assert.False(Menu.Screen<SelectAiDifficultyScreenUI>().medBtn.button.interactable);
            Menu.Press("Cancel");
            Assert.True(Menu.To("MainMenu"));
            Menu.Click("VsAi");
            Assert.True(Menu.To("SelectAIDifficultyUI"));
            Menu.Click("Start");
            Assert.True(OnTheBoard);
            // The Medium choice outlasts Cancel and a reopening, since Start uses it without a new
            // pick.
            Assert.Equal("Medium", Board.Ui.RemotePlayer.aiType);
        }

        [Fact]
        public void BackLeavesAScreenAndExitAsksBeforeItQuits() {
            var main = Menu.StartFresh();
            Menu.Click("VsAi");
            Assert.True(Menu.To("SelectAIDifficultyUI"));
            Host.Program.Deliver("key Escape");
            // An extra frame after Escape before the wait for the main menu.
            Engine.Step();
            Assert.True(Menu.To("MainMenu"));

            Menu.Click("Exit");
            Assert.True(main.exitConfirmationDialog.gameObject.activeSelf);
            Assert.Equal("Exit", main.exitConfirmationDialog.titleText.text);
            Menu.Click("No");
            Assert.False(main.exitConfirmationDialog.gameObject.activeSelf);
            Assert.False(Engine.QuitRequested);
            // by the controller: Down to No
            Menu.Click("Exit");
            // One Down in the exit dialog moves to No, so Submit must close it without a quit
            // request.
            Menu.Press("Down");
            Menu.Press("UISubmit");
            Assert.False(main.exitConfirmationDialog.gameObject.activeSelf);
            Assert.False(Engine.QuitRequested);
            Menu.Click("Exit");
            Menu.Click("Yes");
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void TheRateItPromptShowsWhenTheStartsReachItsThresholdAndMaybeLaterPutsItOff() {
            Menu.StartFresh();
            var popup = Menu.Screen<RateItPopupController>().popup;
            Assert.False(popup.activeSelf);
            // Sets the start counter straight to the threshold so the next Menu.Start shows the
            // prompt.
            PlayerPrefs.SetInt("rateit.counter", RateItTracker.Instance.popupThreshold);
            Menu.Start();
            popup = Menu.Screen<RateItPopupController>().popup;
            Assert.True(popup.activeSelf);
            Menu.Click("MaybeLater");
            Assert.False(popup.activeSelf);
            // Maybe Later sets the counter back to 0, so the next start stays under the threshold
            // and shows no prompt.
            Assert.Equal(0, RateItTracker.Instance.GetCounterValue());
            Menu.Start();
            Assert.False(Menu.Screen<RateItPopupController>().popup.activeSelf);
        }
    }
}
