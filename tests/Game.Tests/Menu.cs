using System.Linq;
using UnityEngine;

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

        // waits for the screen, and for its first frame
        public static bool To(string name) {
            var shown = Board.Tick(() => Showing(name), 10);
            Engine.Step();
            return shown;
        }
    }
}
