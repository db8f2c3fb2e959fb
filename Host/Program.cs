// The start: Unity's part and no more. It registers what the scenes and prefabs that the code loads
// by name hold, loads the first scene and runs the frame loop until Application.Quit. The player's
// input comes on standard input, a command a line; its end closes the game.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using qualenia.cardsystem;
using UnityEngine;
using UnityEngine.EventSystems;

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

        // "key <KeyCode>" presses a key for a frame ("key <KeyCode> down" holds it, "key <KeyCode> up" lets it go),
        // "button <action>" a game controller's button, "click <name>" the shown control of that name (see Click),
        // "type <name> <text>" types the text into the shown field of that name or sets the slider to it; "quit"
        // closes the game. What the line calls may throw: the exception is logged and the game goes on, as in Unity.
        public static void Deliver(string command) {
            var words = command.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) {
                return;
            }
            KeyCode key;
            try {
                if (words[0] == "key" && (words.Length == 2 || words.Length == 3 && (words[2] == "down" || words[2] == "up"))
                    && Enum.TryParse(words[1], true, out key)) {
                    if (words.Length == 2 || words[2] == "down") {
                        Input.Press(key);
                    }
                    if (words.Length == 2 || words[2] == "up") {
                        Input.Release(key);
                    }
                } else if (words[0] == "button" && words.Length == 2) {
                    var player = Rewired.ReInput.players.GetPlayer(0);
                    player.Press(words[1]);
                    player.Release(words[1]);
                } else if (words[0] == "click" && words.Length > 1) {
                    Click(words.Skip(1).ToList());
                } else if (words[0] == "type" && words.Length > 1) {
                    var rest = command.Trim().Substring("type".Length).Trim();
                    Type(words[1], rest.Substring(words[1].Length).Trim());
                } else if (words[0] == "quit") {
                    Application.Quit();
                } else {
                    System.Console.Error.WriteLine("Unknown input: " + command);
                }
            } catch (Exception e) {
                UnityEngine.Debug.LogException(e);
            }
        }

        // the shown button of that name, or with that label
        public static UnityEngine.UI.Button FindButton(string name) {
            return Controls(name).Select(go => go.GetComponent<UnityEngine.UI.Button>()).FirstOrDefault(b => b != null);
        }

        // The shown objects, in the order the scene holds them.
        static IEnumerable<GameObject> Shown(Transform t) {
            if (!t.gameObject.activeSelf) {
                yield break;
            }
            yield return t.gameObject;
            for (var i = 0; i < t.childCount; i++) {
                foreach (var go in Shown(t.GetChild(i))) {
                    yield return go;
                }
            }
        }

        // The shown controls of that name (or path's end, "Row1/ButtonUI/Frame"), or whose label or IMGUI text it is.
        public static IEnumerable<GameObject> Controls(string name) {
            return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).SelectMany(Shown).Where(go => {
                var button = go.GetComponent<UnityEngine.UI.Button>();
                var imgui = Drawn<GuiButton>(go);
                var toggle = Drawn<GuiToggle>(go);
                return (button != null || imgui != null || toggle != null || go.GetComponent<UnityEngine.UI.Toggle>() != null || go.GetComponent<FlexEventTrigger>() != null)
                    && (("/" + Path(go.transform)).EndsWith("/" + name)
                        || button != null && (go.GetComponentsInChildren<TMPro.TMP_Text>().Any(t => Shows(t.text, name)) || go.GetComponentsInChildren<UnityEngine.UI.Text>().Any(t => Shows(t.text, name)))
                        || imgui != null && Shows(imgui.text, name) || toggle != null && Shows(toggle.text, name));
            });
        }

        // an IMGUI control is drawn, and so clicked, only while it is enabled
        static T Drawn<T>(GameObject go) where T : Behaviour {
            var control = go.GetComponent<T>();
            return control != null && control.enabled ? control : null;
        }

        // a line's words are joined by one space
        static bool Shows(string text, string name) {
            return text != null && string.Join(" ", text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)) == name;
        }

        static string Path(Transform t) {
            return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
        }

        static void Type(string name, string text) {
            var typed = false;
            foreach (var field in UnityEngine.Object.FindObjectsOfType<Component>().Where(c => c.name == name)) {
                if (field is UnityEngine.UI.InputField) {
                    ((UnityEngine.UI.InputField)field).text = text;
                } else if (field is TMPro.TMP_InputField) {
                    ((TMPro.TMP_InputField)field).text = text;
                } else if (field is GuiTextField) {
                    ((GuiTextField)field).text = text;
                } else if (field is GuiPasswordField) {
                    ((GuiPasswordField)field).text = text;
                } else if (field is UnityEngine.UI.Slider) {
                    ((UnityEngine.UI.Slider)field).value = float.Parse(text, CultureInfo.InvariantCulture);
                } else {
                    continue;
                }
                typed = true;
            }
            if (!typed) {
                System.Console.Error.WriteLine("No field shown to type into: " + name);
            }
        }

        // "click [right] <name> [n]": the n-th (or first) shown control of that name, in the order the scene holds them:
        // a button, a check box (it flips), a card (its pointer, the right button for "right"), an IMGUI button or check
        // box; else the IMGUI button drawn with that text.
        static void Click(List<string> words) {
            var right = words.Count > 1 && words[0] == "right";
            if (right) {
                words.RemoveAt(0);
            }
            var name = string.Join(" ", words);
            var controls = Controls(name).ToList();
            int n;
            if (controls.Count == 0 && words.Count > 1 && int.TryParse(words.Last(), out n) && n > 0) {
                controls = Controls(string.Join(" ", words.Take(words.Count - 1))).Skip(n - 1).ToList();
            }
            var control = controls.FirstOrDefault();
            if (control == null) {
                var text = GUI.Shown.FirstOrDefault(t => Shows(t, name));
                if (text == null) {
                    System.Console.Error.WriteLine("Nothing shown to click: " + name);
                } else {
                    GUI.QueueClick(text);
                }
                return;
            }
            var button = control.GetComponent<UnityEngine.UI.Button>();
            var toggle = control.GetComponent<UnityEngine.UI.Toggle>();
            var trigger = control.GetComponent<FlexEventTrigger>();
            var imgui = Drawn<GuiButton>(control);
            if (button != null) {
                if (button.interactable) {
                    button.onClick.Invoke();
                }
            } else if (toggle != null) {
                if (toggle.interactable) {
                    toggle.isOn = !toggle.isOn;
                }
            } else if (trigger != null) {
                var e = new PointerEventData { pointerPress = control, button = right ? PointerEventData.InputButton.Right : PointerEventData.InputButton.Left };
                trigger.OnPointerDown(e);
                trigger.OnPointerUp(e);
            } else if (imgui != null) {
                GUI.QueueClick(imgui.text);
                imgui.CheckClick();
            } else {
                GUI.QueueClick(control.GetComponent<GuiToggle>().text);
            }
        }
    }
}
