// The start: Unity's part and no more. It registers what the scenes and prefabs that the code loads
// by name hold, loads the first scene and runs the frame loop until Application.Quit. The player's
// input comes on standard input, a command a line; its end closes the game.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace Host {
    public static class Program {
        // What each scene and prefab holds. The tests call this too, so they run the game as it is joined.
        public static void Register() {
            MainMenu.Register();
            Gameboard.Register();
        }

        public static int Main(string[] args) {
            Register();
            if (Engine.SceneNames.Count > 0) {
                Engine.LoadScene(Engine.SceneNames[0]);
            }
            var commands = new BlockingCollection<string>();
            var reader = new Thread(() => {
                string line;
                while ((line = System.Console.In.ReadLine()) != null) {
                    commands.Add(line);
                }
                commands.CompleteAdding();
            }) { IsBackground = true };
            reader.Start();
            var clock = Stopwatch.StartNew();
            Engine.Run(() => {
                string command;
                while (commands.TryTake(out command)) {
                    Deliver(command);
                }
                if (commands.IsCompleted) {
                    Application.Quit();
                }
                var wait = (int)(Time.frameCount * Engine.FrameStep * 1000 - clock.ElapsedMilliseconds);
                if (wait > 0) {
                    Thread.Sleep(wait);
                }
                return false;
            });
            return 0;
        }

        // "key <KeyCode>" presses a key for a frame, "button <action>" a game controller's button, "click <name>" the
        // shown button of that name (or the IMGUI button with that text), "type <name> <text>" types the text into
        // the shown field of that name; "quit" closes the game.
        public static void Deliver(string command) {
            var words = command.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) {
                return;
            }
            KeyCode key;
            if (words[0] == "key" && words.Length == 2 && Enum.TryParse(words[1], true, out key)) {
                Input.Press(key);
                Input.Release(key);
            } else if (words[0] == "button" && words.Length == 2) {
                var player = Rewired.ReInput.players.GetPlayer(0);
                player.Press(words[1]);
                player.Release(words[1]);
            } else if (words[0] == "click" && words.Length > 1) {
                Click(command.Trim().Substring("click".Length).Trim());
            } else if (words[0] == "type" && words.Length > 1) {
                var rest = command.Trim().Substring("type".Length).Trim();
                Type(words[1], rest.Substring(words[1].Length).Trim());
            } else if (words[0] == "quit") {
                Application.Quit();
            } else {
                System.Console.Error.WriteLine("Unknown input: " + command);
            }
        }

        // the shown button of that name, or with that label
        public static UnityEngine.UI.Button FindButton(string name) {
            return UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Button>()
                .FirstOrDefault(b => b.name == name || b.GetComponentsInChildren<TMPro.TMP_Text>().Any(t => t.text == name));
        }

        static void Type(string name, string text) {
            foreach (var field in UnityEngine.Object.FindObjectsOfType<Component>().Where(c => c.name == name)) {
                if (field is UnityEngine.UI.InputField) {
                    ((UnityEngine.UI.InputField)field).text = text;
                } else if (field is TMPro.TMP_InputField) {
                    ((TMPro.TMP_InputField)field).text = text;
                } else if (field is GuiTextField) {
                    ((GuiTextField)field).text = text;
                } else if (field is GuiPasswordField) {
                    ((GuiPasswordField)field).text = text;
                }
            }
        }

        static void Click(string name) {
            var button = FindButton(name);
            if (button == null) {
                var imgui = UnityEngine.Object.FindObjectsOfType<GuiButton>().FirstOrDefault(b => b.name == name);
                GUI.QueueClick(imgui != null ? imgui.text : name);
            } else if (button.interactable) {
                button.onClick.Invoke();
            }
        }
    }
}
