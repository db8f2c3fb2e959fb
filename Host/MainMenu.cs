// The first scene and the "MainMenu" scene: the session and the server's address, the nav manager,
// sound and music, and each screen under the name the code pushes it by, with a NavManagerBridge beside it.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using com.belvaro;
using TMPro;

namespace Host {
    /// <summary>
    /// Registers builders that assemble the start scene, the main-menu scene and a few prefabs
    /// entirely in code, composing GameObjects and wiring Unity events through small helpers. Every
    /// screen is created under one "Screens" root, starts inactive and carries a NavManagerBridge,
    /// and only the main menu is switched on while the scene is built. Every network call takes its
    /// settings from Session, which fills the persistent session's settings on first use, so all
    /// calls built afterwards share that one settings object. Controller navigation is set up per
    /// screen or dialog by Column, and Dialog raises a dialog's handler priority above the screen
    /// beneath it.
    /// </summary>
    public static class MainMenu {
        // the game server's address: one setting
        public const string ServerSetting = "GAME_SERVER_URL";

        public static void Register() {
            Engine.RegisterScene("Start", BuildStart);
            Engine.RegisterScene("MainMenu", Build);
            // The message box's OK button targets the box itself with the message "Close", so a
            // click closes the box that owns it.
            Engine.RegisterPrefab("prefabs/MsgBox", () => {
                var box = new GameObject("MsgBox");
                var script = box.AddComponent<MsgBoxScript>();
                script.label = Child(box, "Label").AddComponent<GuiLabel>();
                ImguiButton(box, "Ok", "OK", box, "Close");
                return box;
            });
            Engine.RegisterPrefab("prefabs/LegacyGuiDisableButon", () => new GameObject("LegacyGuiDisableButon"));
            // what sends the traces of failed calls to the server
            Engine.RegisterPrefab("WwwJsonSaverPrefab", () => {
                var saver = new GameObject("WwwJsonSaver").AddComponent<WwwJsonSaver>();
                // Each endpoint gets its own child object named after the endpoint path, and both
                // calls share the session's settings.
                saver.wwwEventSaveCall = Call(saver.gameObject, "/telemetry/event", Session().settings);
                saver.wwwTraceSaveCall = Call(saver.gameObject, "/telemetry/trace", Session().settings);
                return saver.gameObject;
            });
        }

        public static WwwCallSettings ServerSettings() {
            var settings = ScriptableObject.CreateInstance<WwwStarRealmsSettings>();
            // An unset or empty variable falls back to a fixed local address, so the value is
            // never null or empty.
            var url = Environment.GetEnvironmentVariable(ServerSetting);
            settings.ServerUrl = string.IsNullOrEmpty(url) ? "http://localhost:8080" : url;
            return settings;
        }

        // the session, kept across scenes, with the server's address
        public static OnlineInfoManager Session() {
            var session = OnlineInfoManager.Instance;
            // Settings are created only while still null: the first call fixes them, and later
            // calls return the same object even if the environment variable has changed since.
            if (session.settings == null) {
                session.settings = ServerSettings();
            }
            return session;
        }

        static void BuildStart() {
            // StartLevel must match the name the main menu is registered under in Register.
            // Session is called here so the server settings exist before any scene needs them.
            new GameObject("StartGame").AddComponent<StartGameScript>().StartLevel = "MainMenu";
            Session();
        }

        public static WwwCall Call(GameObject parent, string endpoint, WwwCallSettings settings) {
            // The endpoint string doubles as the child object's name and as the call's endpoint.
            var call = Child(parent, endpoint).AddComponent<WwwCall>();
            call.settings = settings;
            call.endpoint = endpoint;
            return call;
        }

        // a screen, hidden until pushed
        public static T Screen<T>(GameObject parent, string name) where T : Component {
            // The object is inactive when the components are added, so Unity defers their Awake
            // until the screen is first activated.
            var go = Child(parent, name, false);
            var screen = go.AddComponent<T>();
            go.AddComponent<NavManagerBridge>();
            return screen;
        }

        public static GameObject Child(GameObject parent, string name, bool active = true) {
            var go = new GameObject(name);
            // Passing false keeps the child's local position, rotation and scale instead of
            // preserving its world placement.
            go.transform.SetParent(parent.transform, false);
            go.SetActive(active);
            return go;
        }

        public static Button Button(GameObject parent, string name, UnityAction onClick, bool active = true) {
            var button = Child(parent, name, active).AddComponent<Button>();
            button.onClick.AddListener(onClick);
            return button;
        }

        // an IMGUI button: a click sends the message to the target
        public static GuiButton ImguiButton(GameObject parent, string name, string text, GameObject target, string message) {
            var button = Child(parent, name).AddComponent<GuiButton>();
            button.text = text;
            button.target = target;
            button.targetMessage = message;
            return button;
        }

        public static TextMeshProUGUI Label(GameObject parent, string name, string text) {
            var label = Child(parent, name).AddComponent<TextMeshProUGUI>();
            label.text = text;
            return label;
        }

        // a question, hidden until asked, with its Yes and No buttons; the controller selects Yes when it shows, and its Cancel is No
        public static MessageBoxInputPopup Popup(GameObject parent, string name, string title = "", string description = "") {
            // The popup object is inactive, so it stays hidden until shown, and its Yes and No
            // buttons are wired before Dialog moves them into a column.
            var popup = Child(parent, name, false).AddComponent<MessageBoxInputPopup>();
            popup.titleText = Label(popup.gameObject, "Title", title);
            popup.descriptionLabel = Label(popup.gameObject, "Description", description);
            var yes = Button(popup.gameObject, "Yes", popup.YesClick);
            popup.buttonYesText = Label(yes.gameObject, "Text", "yes");
            var no = Button(popup.gameObject, "No", popup.NoClick);
            popup.noButton = no.gameObject;
            popup.buttonNoText = Label(popup.noButton, "Text", "no");
            // Controller Cancel is mapped to NoClick, the same handler as the No button.
            Dialog(popup.gameObject, popup.NoClick, yes, no);
            return popup;
        }

        // A dialog's buttons in a column: while it shows, the game controller moves along them in place of the
        // screen under it, and its Cancel calls cancel before the screen's.
        static void Dialog(GameObject dialog, UnityAction cancel, params Button[] buttons) {
            Column(dialog.transform, dialog, cancel, buttons);
            // GetComponent finds the handler only because Column has just added it to the same
            // object; with the two steps swapped the lookup would return null.
            dialog.GetComponent<ControllerInputHandler>().priority = 1;
        }

        // A screen's buttons in a column that the game controller moves along; its Cancel calls cancel.
        public static QualeniaBaseScroller Column(Component screen, GameObject parent, UnityAction cancel, params Button[] buttons) {
            // Buttons are moved under a "Buttons" child and added to the scroller in argument
            // order, so controller navigation runs top to bottom in the order they were passed.
            // The nav info, behaviour and input handler go on the screen's object, not on the
            // column.
            var column = Child(parent, "Buttons").AddComponent<QualeniaBaseScroller>();
            foreach (var button in buttons) {
                button.transform.SetParent(column.transform, false);
                column.elements.Add(button.gameObject);
            }
            var navInfo = screen.gameObject.AddComponent<ControllerNavInfo>();
            navInfo.navInfo = new[] { new ScrollerNavigationItem { scroller = column, orientation = ScrollerOrientation.Vertical } };
            screen.gameObject.AddComponent<ControllerStandardBehavior>().navInfo = navInfo;
            var handler = screen.gameObject.AddComponent<ControllerInputHandler>();
            // With a null cancel, as the main menu passes, the Cancel event has no listener added.
            if (cancel != null) {
                handler.OnCancel.AddListener(cancel);
            }
            return column;
        }

        static void Build() {
            new GameObject("NavManager").AddComponent<UiNavManager>();
            new GameObject("SoundEffects").AddComponent<SoundEffectsController>();
            new GameObject("Music").AddComponent<MusicController>().mixer = new UnityEngine.Audio.AudioMixer();
            var screens = new GameObject("Screens");
            // These screens are added under the same root before the main menu is built; the
            // screens added here stay inactive.
            Settings.AddScreens(screens);
            Campaign.AddScreens(screens);

            var main = Screen<MainMenuScreen>(screens, "MainMenu");
            // Only the main menu is activated here.
            main.gameObject.SetActive(true);
            main.getPurchasesCall = Call(main.gameObject, "/account/purchases", Session().settings);
            main.getProfileCall = Call(main.gameObject, "/account/profile", Session().settings);
            main.firstTimeFlash = Flash(main.gameObject);
            main.newPackageFlash = Flash(main.gameObject);
            // Exit is built before the column so quitButton can reference it, then passed last so
            // it sits at the bottom.
            var exit = Button(main.gameObject, "Exit", main.ExitClick);
            main.quitButton = exit.gameObject;
            Column(main, main.gameObject, null,
                Button(main.gameObject, "VsAi", main.StartVsAi),
                Button(main.gameObject, "PassAndPlay", main.StartPassPlay),
                Button(main.gameObject, "Campaign", main.StartCampaign),
                Button(main.gameObject, "Tutorial", () => main.LoadTutorial("1")),
                Button(main.gameObject, "Online", main.StartOnline),
                Button(main.gameObject, "Store", main.OpenStorePage),
                Button(main.gameObject, "Settings", () => main.LoadMenu("SettingsScreen")),
                Button(main.gameObject, "RestorePurchases", main.RestorePurchases),
                exit);
            main.exitConfirmationDialog = Popup(main.gameObject, "ExitConfirmation", "Exit", "Do you want to leave the game?");
            main.resumeGameDialog = Popup(main.gameObject, "ResumeGame", "Saved game", "You have a game in progress. Do you want to resume it?");
            main.msgBoxUi = Child(main.gameObject, "MsgBox", false).AddComponent<MsgBoxScriptUI>();
            main.msgBoxUi.label = Label(main.msgBoxUi.gameObject, "Text", "");
            Button(main.msgBoxUi.gameObject, "Ok", main.msgBoxUi.Close);

            // the prompt to rate the game, when it has been started on enough days
            var rateIt = Child(screens, "RateIt").AddComponent<RateItPopupController>();
            rateIt.popup = Child(rateIt.gameObject, "Popup", false);
            Dialog(rateIt.popup, rateIt.NoThanksClick, Button(rateIt.popup, "RateItNow", rateIt.RateItNowClick),
                Button(rateIt.popup, "MaybeLater", rateIt.MaybeLaterClick), Button(rateIt.popup, "NoThanks", rateIt.NoThanksClick));

            // against the computer: the difficulties, the expansions, start
            var vsAi = Screen<SelectAiDifficultyScreenUI>(screens, "SelectAIDifficultyUI");
            vsAi.easyBtn = Difficulty(vsAi.gameObject, "Easy", vsAi.EasyClick);
            vsAi.medBtn = Difficulty(vsAi.gameObject, "Medium", vsAi.MedClick);
            vsAi.hardBtn = Difficulty(vsAi.gameObject, "Hard", vsAi.HardClick);
            // The lock image is a child of the Hard button only.
            vsAi.lockImage = Child(vsAi.hardBtn.gameObject, "Lock").AddComponent<Image>();
            vsAi.expansions = Expansions(vsAi.gameObject, SelectedExpansionsScriptUI.prefPrefixVsAi);
            // Controller Cancel and the Back button both call GoBack. The three difficulty buttons
            // come first in the column, followed by Start and Back.
            Column(vsAi, vsAi.gameObject, vsAi.GoBack, vsAi.easyBtn.button, vsAi.medBtn.button, vsAi.hardBtn.button,
                Button(vsAi.gameObject, "Start", vsAi.StartGame), Button(vsAi.gameObject, "Back", vsAi.GoBack));

            var passPlay = Screen<PassAndPlayScreenUI>(screens, "PassAndPlayScreenUI");
            passPlay.p1 = Child(passPlay.gameObject, "Player1").AddComponent<TMP_InputField>();
            passPlay.p2 = Child(passPlay.gameObject, "Player2").AddComponent<TMP_InputField>();
            passPlay.expansions = Expansions(passPlay.gameObject, SelectedExpansionsScriptUI.prefPrefixPassPlay);
            // The warning popup is given no title or description, so both labels start empty.
            passPlay.warningBox = Popup(passPlay.gameObject, "Warning");
            Column(passPlay, passPlay.gameObject, passPlay.GoBack,
                Button(passPlay.gameObject, "Start", passPlay.StartGame), Button(passPlay.gameObject, "Back", passPlay.GoBack));
            var network = Screen<PerformNetworkScript>(screens, "PerformNetworkScreen");
            // The IMGUI Cancel button sends "GoBack" to the network screen's own object.
            network.cancelBtn = ImguiButton(network.gameObject, "Cancel", "Cancel", network.gameObject, "GoBack");
            Store.AddScreens(screens, Session().settings);
            // the screens the code pushes whose class is nowhere: blank, left with Back
            foreach (var name in new[] { "VaultRewardScreen" }) {
                // Each name gets a bare ScreenHelper, a NavManagerBridge and no content or
                // buttons.
                Screen<ScreenHelper>(screens, name);
            }
            Online.AddScreens(screens, Session().settings);
        }

        // a difficulty's button, showing whether it is the one chosen
        static AiDifficultyButtonManager Difficulty(GameObject parent, string name, UnityAction onClick) {
            // Button, image, manager and label all share one object, with the label as a child
            // showing the difficulty's name.
            var button = Button(parent, name, onClick);
            var difficulty = button.gameObject.AddComponent<AiDifficultyButtonManager>();
            difficulty.button = button;
            difficulty.image = button.gameObject.AddComponent<Image>();
            difficulty.label = Label(button.gameObject, "Text", name);
            return difficulty;
        }

        // the package that unlocks an expansion, as the expansion buttons hold it
        static PackageNames LockOf(StarRealmsExpansion e) {
            // For example, CoreSet maps to None and GambitShipsOnly to GambitsExpansion. Any other
            // expansion must have a PackageNames member with exactly the same name, or Enum.Parse
            // throws ArgumentException.
            switch (e) {
                case StarRealmsExpansion.CoreSet: return PackageNames.None;
                case StarRealmsExpansion.Gambits:
                case StarRealmsExpansion.GambitCardsOnly:
                case StarRealmsExpansion.GambitShipsOnly: return PackageNames.GambitsExpansion;
                case StarRealmsExpansion.CosmicGambitsOnly:
                case StarRealmsExpansion.CosmicShipsOnly: return PackageNames.CosmicExpansion;
                default: return (PackageNames)Enum.Parse(typeof(PackageNames), e.ToString());
            }
        }

        // the expansion picker: a toggle button for each expansion
        public static SelectedExpansionsScriptUI Expansions(GameObject screen, string prefPrefix) {
            var go = new GameObject("Expansions");
            go.transform.SetParent(screen.transform, false);
            var picker = go.AddComponent<SelectedExpansionsScriptUI>();
            picker.prefPrefix = prefPrefix;
            // GetComponent matches by type, so a screen class derived from ScreenHelper is also
            // found; if there is none the field is null.
            picker.screenHelper = screen.GetComponent<ScreenHelper>();
            // Only expansions whose availability value is true get a button, in the dictionary's
            // enumeration order, each labelled with its enum name.
            picker.buttonInfo = StarRealmsExpansionAvailability.IsAvailable.Where(kv => kv.Value).Select(kv => kv.Key)
                .Select(e => new ExpansionButtonInfo { expansion = e, text = e.ToString(), lockType = LockOf(e) }).ToArray();
            // Each expansion button is an object carrying the toggle component and a Button whose
            // click calls Toggle.
            picker.buttonPrefab = Engine.Prefab(() => {
                var button = new GameObject("ExpansionButton");
                var toggle = button.AddComponent<ExpansionToggleButtonUI>();
                toggle.button = button.AddComponent<UnityEngine.UI.Button>();
                toggle.button.onClick.AddListener(toggle.Toggle);
                return button;
            });
            return picker;
        }

        static FlashingUIElementScript Flash(GameObject parent) {
            var go = new GameObject("Flash");
            go.transform.SetParent(parent.transform, false);
            var flash = go.AddComponent<FlashingUIElementScript>();
            // The component starts disabled, so it runs no Update until something enables it.
            flash.enabled = false;
            return flash;
        }
    }
}
