// The first scene and the "MainMenu" scene: the session and the server's address, the nav manager,
// sound and music, and each screen under the name the code pushes it by, with a NavManagerBridge beside it.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using com.belvaro;

namespace Host {
    public static class MainMenu {
        // the game server's address: one setting
        public const string ServerSetting = "GAME_SERVER_URL";

        public static void Register() {
            Engine.RegisterScene("Start", BuildStart);
            Engine.RegisterScene("MainMenu", Build);
            Engine.RegisterPrefab("prefabs/MsgBox", () => {
                var box = new GameObject("MsgBox");
                var label = new GameObject("Label");
                label.transform.SetParent(box.transform, false);
                box.AddComponent<MsgBoxScript>().label = label.AddComponent<GuiLabel>();
                return box;
            });
            Engine.RegisterPrefab("prefabs/LegacyGuiDisableButon", () => new GameObject("LegacyGuiDisableButon"));
            // what sends the traces of failed calls to the server
            Engine.RegisterPrefab("WwwJsonSaverPrefab", () => {
                var saver = new GameObject("WwwJsonSaver").AddComponent<WwwJsonSaver>();
                saver.wwwEventSaveCall = Call(saver.gameObject, "/telemetry/event", Session().settings);
                saver.wwwTraceSaveCall = Call(saver.gameObject, "/telemetry/trace", Session().settings);
                return saver.gameObject;
            });
        }

        public static WwwCallSettings ServerSettings() {
            var settings = ScriptableObject.CreateInstance<WwwStarRealmsSettings>();
            settings.ServerUrl = Environment.GetEnvironmentVariable(ServerSetting) ?? "http://localhost:8080";
            return settings;
        }

        // the session, kept across scenes, with the server's address
        public static OnlineInfoManager Session() {
            var session = OnlineInfoManager.Instance;
            if (session.settings == null) {
                session.settings = ServerSettings();
            }
            return session;
        }

        static void BuildStart() {
            new GameObject("StartGame").AddComponent<StartGameScript>().StartLevel = "MainMenu";
            Session();
        }

        public static WwwCall Call(GameObject parent, string endpoint, WwwCallSettings settings) {
            var call = Child(parent, endpoint).AddComponent<WwwCall>();
            call.settings = settings;
            call.endpoint = endpoint;
            return call;
        }

        // a screen, hidden until pushed
        public static T Screen<T>(GameObject parent, string name) where T : Component {
            var go = Child(parent, name, false);
            var screen = go.AddComponent<T>();
            go.AddComponent<NavManagerBridge>();
            return screen;
        }

        public static GameObject Child(GameObject parent, string name, bool active = true) {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.SetActive(active);
            return go;
        }

        public static Button Button(GameObject parent, string name, UnityAction onClick, bool active = true) {
            var button = Child(parent, name, active).AddComponent<Button>();
            button.onClick.AddListener(onClick);
            return button;
        }

        static MessageBoxInputPopup Popup(GameObject parent) {
            return Child(parent, "Popup", false).AddComponent<MessageBoxInputPopup>();
        }

        static void Build() {
            new GameObject("NavManager").AddComponent<UiNavManager>();
            new GameObject("SoundEffects").AddComponent<SoundEffectsController>();
            new GameObject("Music").AddComponent<MusicController>().mixer = new UnityEngine.Audio.AudioMixer();
            var screens = new GameObject("Screens");
            Settings.AddScreens(screens);
            Campaign.AddScreens(screens);

            var main = Screen<MainMenuScreen>(screens, "MainMenu");
            main.gameObject.SetActive(true);
            main.getPurchasesCall = Call(main.gameObject, "/account/purchases", Session().settings);
            main.getProfileCall = Call(main.gameObject, "/account/profile", Session().settings);
            main.firstTimeFlash = Flash(main.gameObject);
            main.newPackageFlash = Flash(main.gameObject);
            main.exitConfirmationDialog = Popup(main.gameObject);
            main.resumeGameDialog = Popup(main.gameObject);

            var vsAi = Screen<SelectAiDifficultyScreenUI>(screens, "SelectAIDifficultyUI");
            vsAi.expansions = Expansions(vsAi.gameObject, SelectedExpansionsScriptUI.prefPrefixVsAi);
            var passPlay = Screen<PassAndPlayScreenUI>(screens, "PassAndPlayScreenUI");
            passPlay.expansions = Expansions(passPlay.gameObject, SelectedExpansionsScriptUI.prefPrefixPassPlay);
            passPlay.warningBox = Popup(passPlay.gameObject);
            Screen<PerformNetworkScript>(screens, "PerformNetworkScreen");
            Store.AddScreens(screens, Session().settings);
            Screen<SelectAiDifficultyScreen>(screens, "SelectAiDifficultyScreen");
            Screen<PassAndPlayScreen>(screens, "PassAndPlayScreen");
            // the screens the code pushes whose class is nowhere: blank, left with Back
            foreach (var name in new[] { "VaultRewardScreen" }) {
                Screen<ScreenHelper>(screens, name);
            }
            Online.AddScreens(screens, Session().settings);
        }

        // the package that unlocks an expansion, as the expansion buttons hold it
        static PackageNames LockOf(StarRealmsExpansion e) {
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
            picker.screenHelper = screen.GetComponent<ScreenHelper>();
            picker.buttonInfo = StarRealmsExpansionAvailability.IsAvailable.Where(kv => kv.Value).Select(kv => kv.Key)
                .Select(e => new ExpansionButtonInfo { expansion = e, text = e.ToString(), lockType = LockOf(e) }).ToArray();
            picker.buttonPrefab = Engine.Prefab(() => {
                var button = new GameObject("ExpansionButton");
                button.AddComponent<ExpansionToggleButtonUI>().button = button.AddComponent<UnityEngine.UI.Button>();
                return button;
            });
            return picker;
        }

        static FlashingUIElementScript Flash(GameObject parent) {
            var go = new GameObject("Flash");
            go.transform.SetParent(parent.transform, false);
            var flash = go.AddComponent<FlashingUIElementScript>();
            flash.enabled = false;
            return flash;
        }
    }
}
