using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests {
    // Runs the program from its first scene, as the start registers it, to the main menu.
    public static class Menu {
        // a player with nothing kept: no prefs, no saved game
        public static MainMenuScreen StartFresh() {
            PlayerPrefs.DeleteAll();
            foreach (var save in new[] { SaveGameManager.VsAi, SaveGameManager.PassPlay, SaveGameManager.Campaign }) {
                System.IO.File.Delete(save.Filename);
            }
            return Start();
        }

        public static MainMenuScreen Start() {
            Engine.Reset();
            Rewired.ReInput.Reset();
            Host.Program.Register();
            Engine.LoadScene(Engine.SceneNames[0]);
            Board.Tick(() => Showing("MainMenu"));
            Engine.Step();
            return Screen<MainMenuScreen>();
        }

        // the screen on top: the one object of the nav's screens that shows
        public static bool Showing(string name) {
            return Object.FindObjectsOfType<UiScreen>().Any(s => s.name == name) && Settled;
        }

        static bool Settled {
            get {
                var nav = Object.FindObjectOfType<UiNavManager>();
                return nav != null && !nav.IsLocked();
            }
        }

        public static T Screen<T>() where T : Component {
            return Object.FindObjectOfType<T>();
        }

        // a click on the shown button of that name, as the start delivers it
        public static void Click(string name) {
            var button = Host.Program.FindButton(name);
            Assert.True(button != null && button.interactable, name + " is no button to click");
            Host.Program.Deliver("click " + name);
            Engine.Step();
        }

        // a game controller's button, down for a frame
        public static void Press(string button) {
            Host.Program.Deliver("button " + button);
            Engine.Step();
        }

        // waits for the screen, and for its first frame
        public static bool To(string name) {
            var shown = Board.Tick(() => Showing(name), 10);
            Engine.Step();
            return shown;
        }
    }
}
