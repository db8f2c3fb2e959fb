using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests {
    public class SettingsTests {
        // a menu scene holding what the settings add to it, in a release or a dev build
        static void StartMenu(bool dev) {
            Engine.Reset();
            Debug.isDebugBuild = dev;
            Engine.RegisterScene("Menu", () => {
                var root = new GameObject("Menu");
                root.AddComponent<UiNavManager>();
                Host.Settings.AddScreens(root);
            });
            Engine.LoadScene("Menu");
            Engine.Step();
        }

        static void PressKey(KeyCode key) {
            Input.Press(key);
            Engine.Step();
            Input.Release(key);
        }

        [Fact]
        public void TheDevConsoleShowsTheLogAndDispatchesCommandsAndStaysClosedInRelease() {
            try {
                StartMenu(true);
                var console = Object.FindObjectOfType<Console>();
                PressKey(KeyCode.BackQuote);
                Assert.True(console.canvasRoot.activeSelf);
                Debug.Log("a line for the console");
                Assert.Contains("a line for the console", console.text.text);

                console.ConsoleInput("QUIT now");
                Assert.True(Engine.QuitRequested);
                Assert.False(console.canvasRoot.activeSelf);

                Debug.isDebugBuild = false;
                Engine.LoadScene("Menu");
                Engine.Step();
                PressKey(KeyCode.BackQuote);
                Assert.Null(Object.FindObjectOfType<Console>());
            } finally {
                Debug.isDebugBuild = false;
            }
        }
    }
}
