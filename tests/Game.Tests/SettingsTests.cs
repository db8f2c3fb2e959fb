/*
 * Drives the menus, settings screen, music controller and developer console through the same Menu,
 * Board, Host.Program and Engine helpers the app runs on. Settings are changed, the menu is
 * restarted with Menu.Start, and the test checks that the values persisted in PlayerPrefs come
 * back on the screen, in the audio mixer, in the screen and quality settings and on the game
 * board. PlayerPrefs is cleared around the tests that depend on it, so values from one test do not
 * carry into the next.
 */
using System;
using System.IO;
using System.Linq;
using com.belvaro;
using qualenia.diag;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests {
    public class SettingsTests {
        /// <summary>
        /// The AI opponent used when the settings test starts a game on the board.
        /// </summary>
        static readonly InitGamePlayerInfo HardAi = new InitGamePlayerInfo("Hard AI", "Brain World", "Hard");

        /// <summary>
        /// Fails the test unless the Settings click actually lands on SettingsScreen.
        /// </summary>
        static SettingsScreen OpenSettings() {
            Menu.Click("Settings");
            Assert.True(Menu.To("SettingsScreen"));
            return Menu.Screen<SettingsScreen>();
        }

        // the entry of a scroller's list that shows this text
        static TextMeshProUGUI Item(Component scroller, string text) {
            // First throws if no entry shows exactly this text.
            return scroller.GetComponentsInChildren<TextMeshProUGUI>().First(t => t.text == text);
        }

        static float Mixer(string name) {
            float value;
            // GetFloat returns false when the mixer has no parameter by that name, so a renamed
            // parameter fails here rather than reading as 0.
            Assert.True(MusicController.Instance.mixer.GetFloat(name, out value));
            return value;
        }

        /// <summary>
        /// Captures everything written to the console while act runs. The finally block restores
        /// the old writer even when act throws, so later tests still print normally.
        /// </summary>
        static string Output(Action act) {
            var output = new StringWriter();
            var old = System.Console.Out;
            System.Console.SetOut(output);
            try {
                act();
            } finally {
                System.Console.SetOut(old);
            }
            return output.ToString();
        }

        [Fact]
        public void TheSettingsAreAppliedKeptAcrossARestartAndReadByTheBoard() {
            PlayerPrefs.DeleteAll();
            try {
                Menu.Start();
                // a second visit is a copy of the screen, with the scene's buttons
                OpenSettings();
                Menu.Click("Back");
                Assert.True(Menu.To("MainMenu"));
                var settings = OpenSettings();
                foreach (var line in new[] { "type SoundVolume -30", "type MusicVolume -65", "type MyAnimationSpeed 3", "type OppAnimationSpeed 2", "click StaticCamera", "click DynamicStarfield" }) {
                    // Each line is fed in as user input: type sets a slider by name and click
                    // toggles a check box.
                    Host.Program.Deliver(line);
                }
                Assert.Equal(-30f, Mixer("sfxVolume"));
                // The music value typed as -65 is read back from the mixer as -80, so the slider
                // value does not reach the mixer unchanged.
                Assert.Equal(-80f, Mixer("musicVolume"));

                var resolutions = settings.GetComponentInChildren<SettingsResolutionScroller>();
                // The scroller holds one entry for each resolution the screen reports.
                Assert.Equal(Screen.resolutions.Length, resolutions.elementsHolder.childCount);
                Menu.Click("1280 x 720");
                Assert.Equal(1280, Screen.width);
                Assert.Equal(720, Screen.height);
                // the check box, never clicked, shows full screen, and the new resolution keeps it
                Assert.True(resolutions.fullScreenCheckbox.isOn);
                Assert.True(Screen.fullScreen);

                var quality = settings.GetComponentInChildren<SettingsQualityScroller>();
                Assert.Equal(QualitySettings.names.Length, quality.elementsHolder.childCount);
                var level = QualitySettings.GetQualityLevel();
                Menu.Click("Low");
                // Choosing a quality level asks first; answering No must leave the level
                // unchanged.
                Assert.True(quality.applyQualityDialog.gameObject.activeSelf);
                Menu.Click("No");
                Assert.False(quality.applyQualityDialog.gameObject.activeSelf);
                Assert.Equal(level, QualitySettings.GetQualityLevel());
                Menu.Click("Low");
                Menu.Click("Yes");
                Assert.Equal(1, QualitySettings.GetQualityLevel());
                // Accepting a new quality level also asks the engine to quit.
                Assert.True(Engine.QuitRequested);

                // Starting the menu again acts as a restart, and every value below must come back
                // from PlayerPrefs.
                Menu.Start();
                settings = OpenSettings();
                Assert.Equal(-30f, Mixer("sfxVolume"));
                Assert.Equal(-80f, Mixer("musicVolume"));
                Assert.Equal(-30f, settings.soundSlider.value);
                Assert.Equal(3f, settings.myAnimSlider.value);
                Assert.Equal(2f, settings.oppAnimSlider.value);
                Assert.True(settings.staticCamera.isOn);
                Assert.True(settings.dynamicStarfield.isOn);
                Assert.Equal(1280, Screen.width);
                Assert.Equal(1, QualitySettings.GetQualityLevel());
                // The entry for the current resolution and the one for the current quality level
                // are both shown in yellow.
                Assert.Equal(Color.yellow, Item(settings.GetComponentInChildren<SettingsResolutionScroller>(), "1280 x 720").color);
                Assert.Equal(Color.yellow, Item(settings.GetComponentInChildren<SettingsQualityScroller>(), "Low").color);

                Board.Start(() => AppUi.StartNewVsAi(HardAi, new SelectedExpansions()));
                var starfield = UnityEngine.Object.FindObjectOfType<RotateCamera>();
                // With the static camera set, the starfield's RotateCamera is turned off, while
                // the dynamic starfield object stays active.
                Assert.False(starfield.enabled);
                Assert.True(starfield.transform.Find("DynamicStarfield").gameObject.activeSelf);
                Assert.True(Board.Tick(() => Board.HumanToMove));
                // Once the human is to move, the time scale follows the 3 set as the player's own
                // animation speed.
                Assert.Equal(3f, Time.timeScale);
            } finally {
                PlayerPrefs.DeleteAll();
                Engine.Reset();
                // Starting a game against the AI leaves a save file, which is removed here along
                // with the prefs and the engine state.
                File.Delete(SaveGameManager.VsAi.Filename);
            }
        }

        [Fact]
        public void MusicPausedInThePrefsPlaysOnceUnpaused() {
            PlayerPrefs.DeleteAll();
            try {
                // The paused flag must be in PlayerPrefs before Menu.Start so the controller
                // starts up paused.
                PlayerPrefs.SetInt("sound.musicpaused", 1);
                Menu.Start();
                var music = MusicController.Instance;
                var track = new MusicInfo { id = "theme", clip = new AudioClip() };
                music.musicClips = new[] { track };
                music.UnPause();
                // Ticks up to 5 until the given track's clip is loaded into the source.
                Assert.True(Board.Tick(() => music.source.clip == track.clip, 5));
            } finally {
                PlayerPrefs.DeleteAll();
            }
        }

        [Fact]
        public void AControllerMovesBetweenTheSettingsButtonsAndPressesTheContactLink() {
            PlayerPrefs.DeleteAll();
            Menu.Start();
            OpenSettings();
            Func<string> selected = () => EventSystem.current.currentSelectedGameObject.name;
            // The settings screen opens with ContactUs selected. Down reaches Store, two more
            // presses reach Back, and two Ups from there return to ContactUs.
            Assert.Equal("ContactUs", selected());
            Menu.Press("Down");
            Assert.Equal("Store", selected());
            Menu.Press("Down");
            Menu.Press("Down");
            Assert.Equal("Back", selected());
            Menu.Press("Up");
            Menu.Press("Up");
            Assert.Equal("ContactUs", selected());

            // Submitting the link prints an OpenURL line to the console, which Output captures.
            Assert.Contains("OpenURL: http://game.example/contact-us/", Output(() => Menu.Press("UISubmit")));
            Menu.Press("Cancel");
            Assert.True(Menu.To("MainMenu"));
        }

        [Fact]
        public void TheDevConsoleShowsTheLogAndRunsCommandsAndCheatsAndIsNoPartOfARelease() {
            try {
                Debug.isDebugBuild = true;
                Menu.Start();
                var console = UnityEngine.Object.FindObjectOfType<Console>();
                // The back-quote key opens the console only in a debug build, and Engine.Step lets
                // it react.
                Host.Program.Deliver("key BackQuote");
                Engine.Step();
                Assert.True(console.canvasRoot.activeSelf);
                QualeniaLogger.Log("a line for the console");
                Assert.Contains("a line for the console", console.text.text);

                Host.Program.Deliver("type Input exp CosmicExpansion");
                // Return runs the typed command; exp marks the named package as purchased and
                // clears the input field.
                Host.Program.Deliver("key Return");
                Engine.Step();
                Assert.True(Registration.Instance.IsPurchase(PackageNames.CosmicExpansion));
                Assert.Equal("", console.input.text);

                Debug.isDebugBuild = false;
                Engine.LoadScene("MainMenu");
                // Once the flag is off, reloading the main menu must not create a console at all.
                Assert.Null(UnityEngine.Object.FindObjectOfType<Console>());
            } finally {
                Debug.isDebugBuild = false;
                // The debug flag and the purchase are shared state, so both are reset even when an
                // assert fails.
                Registration.Instance.SetPurchased(PackageNames.CosmicExpansion, false);
            }
        }
    }
}
