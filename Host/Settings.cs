// What a menu scene holds for the settings, the game controller and the diagnostics: the event system,
// the controller's input manager and button map, and in a dev build the console with its commands and the
// FPS counter. The menu scene calls AddScreens.
using com.belvaro;
using qualenia.diag;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host {
    public static class Settings {
        // the controller's buttons, by the names of the Rewired player's actions
        static readonly (string button, ControllerMapEventType eventType)[] ControllerButtons = {
            ("Up", ControllerMapEventType.Up),
            ("Down", ControllerMapEventType.Down),
            ("Left", ControllerMapEventType.Left),
            ("Right", ControllerMapEventType.Right),
            ("Cancel", ControllerMapEventType.Button2),
            ("Button3", ControllerMapEventType.Button3),
            ("Button4", ControllerMapEventType.Button4),
            ("RightTrigger", ControllerMapEventType.RightTrigger),
        };

        public static void AddScreens(GameObject parent) {
            var events = Child(parent, "EventSystem");
            events.AddComponent<EventSystem>();
            events.AddComponent<PlatformAdjustScript>();
            events.AddComponent<Rewired.Integration.UnityUI.RewiredStandaloneInputModule>();
            AddController(parent);
            // the console and the frame counter are parts of a dev build only
            if (PlatformSpecificObject.IsConsoleEnabled) {
                AddConsole(parent);
                Child(parent, "FpsCounter").AddComponent<FpsCounter>().text = Child(parent, "FpsText").AddComponent<Text>();
            }
        }

        // The backdrop's starfield: its camera turns unless the settings keep it still, and the dynamic
        // starfield shows when the settings ask for it.
        public static void AddStarfield(GameObject parent) {
            var starfield = Child(parent, "Starfield");
            var rotate = starfield.AddComponent<RotateCamera>();
            rotate.speed = 0.1f;
            var still = starfield.AddComponent<PrefEnabler>();
            still.pref = "starfield.norotate";
            still.enableIfPrefSet = false;
            still.targetBehavior = rotate;
            var dynamic = starfield.AddComponent<PrefEnabler>();
            dynamic.pref = "starfield.dynamic";
            dynamic.target = Child(starfield, "DynamicStarfield");
        }

        static GameObject Child(GameObject parent, string name, bool active = true) {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.SetActive(active);
            return go;
        }

        static void AddController(GameObject parent) {
            var go = Child(parent, "ControllerInput");
            var manager = go.AddComponent<ControllerInputManager>();
            var map = go.AddComponent<ControllerMapScript>();
            map.buttonMappings = new ControllerButtonMap[ControllerButtons.Length];
            for (var i = 0; i < ControllerButtons.Length; i++) {
                map.buttonMappings[i] = new ControllerButtonMap { button = ControllerButtons[i].button, eventType = ControllerButtons[i].eventType };
            }
            map.onEvent.AddListener(manager.HandleInputEvent);

            var display = Child(parent, "ControllerCursor").AddComponent<ControllerInputDisplay>();
            display.image = display.gameObject.AddComponent<Image>();
            display.imageTransform = (RectTransform)display.transform;
        }

        static void AddConsole(GameObject parent) {
            var go = Child(parent, "Console");
            var console = go.AddComponent<Console>();
            console.inputKey = KeyCode.BackQuote;
            console.canvasRoot = Child(go, "ConsoleCanvas", false);
            console.text = Child(console.canvasRoot, "Log").AddComponent<Text>();
            console.input = Child(console.canvasRoot, "Input").AddComponent<InputField>();
            console.scrollRect = Child(console.canvasRoot, "Scroll").AddComponent<ScrollRect>();
            console.bugReporterPrefab = Engine.Prefab(() => new GameObject("BugReporter", typeof(BugReporter)));
            Child(console.canvasRoot, "BugReportButton").AddComponent<Button>().onClick.AddListener(console.ShowBugReporter);

            var input = go.AddComponent<ConsoleInput>();
            var quit = new ConsoleCommand { Command = "quit", OnCommand = new ConsoleCommand.ConsoleInputEvent() };
            quit.OnCommand.AddListener(arg => Application.Quit());
            input.commands = new[] { quit };
        }
    }
}
