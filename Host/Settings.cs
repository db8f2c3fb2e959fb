// What a menu scene holds for the settings, the game controller and the diagnostics: the event system,
// the controller's input manager and button map, the starfield, the settings screen, and in a dev build
// the console with its commands and the FPS counter. The menu scene calls AddScreens.
using com.belvaro;
using qualenia.diag;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Host.MainMenu;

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
            AddStarfield(parent);
            var settings = AddSettingsScreen(parent);
            // the console and the frame counter are parts of a dev build only
            if (PlatformSpecificObject.IsConsoleEnabled) {
                AddConsole(parent, settings);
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

        // The settings screen: the volumes, the faster animations, the starfield, the resolutions and quality
        // levels, the contact, store and back buttons, the version; inside the safe area. A game controller
        // moves between its buttons.
        static SettingsScreen AddSettingsScreen(GameObject parent) {
            var screen = MainMenu.Screen<SettingsScreen>(parent, "SettingsScreen");
            var go = screen.gameObject;
            go.AddComponent<Canvas>();
            var area = Child(go, "SafeArea");
            area.AddComponent<SafeAreaHelper>();

            screen.soundSlider = AddSlider(area, "SoundVolume", -80f, 0f, screen.OnSoundSliderUpdate);
            screen.musicSlider = AddSlider(area, "MusicVolume", -80f, 0f, screen.OnMusicSliderUpdate);
            screen.myAnimSlider = AddSlider(area, "MyAnimationSpeed", 1f, 4f, screen.OnMyAnimSliderUpdate);
            screen.oppAnimSlider = AddSlider(area, "OppAnimationSpeed", 1f, 4f, screen.OnOppAnimSliderUpdate);
            screen.staticCamera = AddToggle(area, "StaticCamera", false, screen.OnStaticCameraClick);
            screen.dynamicStarfield = AddToggle(area, "DynamicStarfield", false, screen.OnDynamicStarfieldClick);

            var resolutions = Child(area, "Resolutions").AddComponent<SettingsResolutionScroller>();
            resolutions.baseColor = Color.white;
            resolutions.selectedColor = Color.yellow;
            resolutions.scrollerElement = ListItem(resolutions.gameObject);
            resolutions.elementsHolder = Child(resolutions.gameObject, "List").transform;
            resolutions.fullScreenCheckbox = AddToggle(resolutions.gameObject, "FullScreen", true, resolutions.OnFullScreenCheckboxClick);

            var quality = Child(area, "Quality").AddComponent<SettingsQualityScroller>();
            quality.baseColor = Color.white;
            quality.selectedColor = Color.yellow;
            quality.scrollerElement = ListItem(quality.gameObject);
            quality.elementsHolder = Child(quality.gameObject, "List").transform;
            quality.applyQualityDialog = Popup(area, "ApplyQualityDialog", "Graphics Quality", "The app will now quit to apply the changes.");

            Column(screen, area, screen.GoBack, Button(area, "ContactUs", screen.ContactUs), Button(area, "Store", screen.GoStore), Button(area, "Back", screen.GoBack));

            var version = Child(area, "Version").AddComponent<QualeniaVersionNumberDisplay>();
            version.text = version.gameObject.AddComponent<Text>();
            return screen;
        }

        static Slider AddSlider(GameObject parent, string name, float min, float max, UnityAction<float> onChange) {
            var slider = Child(parent, name).AddComponent<Slider>();
            slider.minValue = min;
            slider.maxValue = max;
            slider.onValueChanged.AddListener(onChange);
            return slider;
        }

        static Toggle AddToggle(GameObject parent, string name, bool isOn, UnityAction<bool> onChange) {
            var toggle = Child(parent, name).AddComponent<Toggle>();
            toggle.isOn = isOn;
            toggle.onValueChanged.AddListener(onChange);
            return toggle;
        }

        // an entry of a list that a scroller fills: a label to tap
        static GameObject ListItem(GameObject parent) {
            var item = Child(parent, "Item");
            item.AddComponent<TextMeshProUGUI>();
            item.AddComponent<Button>();
            return item;
        }

        // the console; what is typed goes to the commands and to the cheats of a screen
        static void AddConsole(GameObject parent, ScreenHelper screen) {
            var go = Child(parent, "Console");
            var console = go.AddComponent<Console>();
            console.inputKey = KeyCode.BackQuote;
            console.canvasRoot = Child(go, "ConsoleCanvas", false);
            console.text = Child(console.canvasRoot, "Log").AddComponent<Text>();
            console.input = Child(console.canvasRoot, "Input").AddComponent<InputField>();
            console.scrollRect = Child(console.canvasRoot, "Scroll").AddComponent<ScrollRect>();
            console.bugReporterPrefab = Engine.Prefab(() => new GameObject("BugReporter", typeof(BugReporter)));
            Child(console.canvasRoot, "BugReportButton").AddComponent<Button>().onClick.AddListener(console.ShowBugReporter);

            console.input.onEndEdit.AddListener(console.ConsoleInput);
            go.AddComponent<ConsoleInput>().onInput.AddListener(screen.ConsoleInput);
        }
    }
}
