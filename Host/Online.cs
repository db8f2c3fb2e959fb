// What a menu scene holds for online play: the account screens, the lobby and its screens, the profile, the
// avatars and the leaderboard, the arena, and the notifications. Each screen is under the name the code
// pushes it by, with a NavManagerBridge beside it and each server call with its endpoint.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using qualenia.notifications;
using qualenia.uxml;
using UnityEngine;
using static Host.MainMenu;

namespace Host {
    public static class Online {
        const int LobbyRows = 5;
        const int FriendRows = 5;
        const int LeaderboardRows = 10;
        const int AvatarRows = 8;
        const int AvatarPages = 10;

        public static void AddScreens(GameObject parent, WwwCallSettings settings) {
            var skin = new GUISkin();
            sScreens.Clear();
            // the account
            Screen<OnlineLoginScript>(parent, "OnlineLoginScreen");
            Screen<OnlineRegisterScript>(parent, "OnlineRegisterScreen");
            Screen<OnlineChangePasswordScript>(parent, "OnlineChangePasswordScreen");
            Screen<OnlineCodeValidationScript>(parent, "OnlineCodeValidationScreen");
            Screen<OnlineExpansionCodeScript>(parent, "OnlineExpansionCodeScreen");
            Screen<OnlineActivationScript>(parent, "OnlineActivationScreen");
            Screen<TermsOfServiceScript>(parent, "TermsOfServiceScreen");
            Screen<SteamLoginScript>(parent, "SteamLoginScreen");
            Screen<SteamLinkScript>(parent, "SteamLinkScreen");
            Screen<CreateAccountScript>(parent, "CreateAccountScreen");

            // the profile, the avatars, the leaderboard
            var profile = Screen<UserProfileScreenUI>(parent, "UserProfileScreenUI");
            profile.getPurchasesCall = Call(profile.gameObject, "/account/purchases", settings);
            profile.getProfileCall = Call(profile.gameObject, "/account/profile", settings);
            var profileUxml = Screen<UserProfileScreenUxml>(parent, "UserProfileScreenUxml");
            profileUxml.getPurchasesCall = Call(profileUxml.gameObject, "/account/purchases", settings);
            Set(profileUxml.gameObject.AddComponent<ProfileScreenClickHandler>(), "profileScreen", profileUxml);

            var avatars = Screen<SelectAvatarScreenUI>(parent, "SelectAvatarScreenUI");
            avatars.listAvatarsCall = Call(avatars.gameObject, "/account/avatars", settings);
            avatars.setAvatarCall = Call(avatars.gameObject, "/account/setavatar", settings);
            avatars.rows = Enumerable.Range(0, AvatarRows).Select(i => Child(avatars.gameObject, "Avatar" + i).AddComponent<AvatarManager>()).ToArray();
            avatars.pageButtons = Enumerable.Range(0, AvatarPages).Select(i => Child(avatars.gameObject, "Page" + (i + 1)).AddComponent<UnityEngine.UI.Image>()).ToArray();

            // the screen the code pushes as "LeaderboardScreenUxml" is the leaderboard
            var leaderboard = Screen<LeaderboardScreen>(parent, "LeaderboardScreenUxml");
            leaderboard.getLeaderBoardCall = Call(leaderboard.gameObject, "/leaderboard", settings);
            leaderboard.rowsRoot = Child(leaderboard.gameObject, "Rows");
            leaderboard.rows = Enumerable.Range(0, LeaderboardRows).Select(i => Child(leaderboard.rowsRoot, "Row" + i).AddComponent<LeaderboardRowScript>()).ToArray();
            // each board's toggle asks the screen for its board
            leaderboard.toggles = new[] { "weekly", "monthly", "lifetime" }.Select(b => {
                var toggle = Child(leaderboard.gameObject, b + "Toggle").AddComponent<GuiToggleButton>();
                toggle.text = toggle.targetParam = b;
                toggle.target = leaderboard.gameObject;
                toggle.targetMessage = "SetMode";
                return toggle;
            }).ToArray();

            // the lobby: a row for each game, queue and challenge; the popups wait hidden
            var lobby = Screen<OnlineMainScriptUI>(parent, "OnlineMainMenuUI");
            lobby.listActivityCall = Call(lobby.gameObject, "/lobby/listactivity", settings);
            lobby.listGamesCall = lobby.listActivityCall;
            lobby.gameMovesCall = Call(lobby.gameObject, "/game/moves", settings);
            lobby.cancelChallengeCall = Call(lobby.gameObject, "/challenge/cancel", settings);
            lobby.leaveQueueCall = Call(lobby.gameObject, "/queue/leave", settings);
            lobby.addFriendCall = Call(lobby.gameObject, "/friends/add", settings);
            var themes = ScriptableObject.CreateInstance<LobbyButtonSettings>();
            themes.themes = Enum.GetValues(typeof(LobbyButtonMode)).Cast<LobbyButtonMode>().Select(m => new LobbyButtonThemeUI { mode = m, labelText = m.ToString() }).ToArray();
            lobby.rows = Enumerable.Range(0, LobbyRows).Select(i => {
                var row = Child(lobby.gameObject, "Row" + i).AddComponent<LobbyButtonUI>();
                row.screen = lobby;
                row.settingsPrefab = themes;
                row.frame = Child(row.gameObject, "Frame").AddComponent<UnityEngine.UI.Button>();
                row.frame.image = row.frame.gameObject.AddComponent<UnityEngine.UI.Image>();
                return row;
            }).ToArray();
            lobby.PromptEndedGameMsgBox = Child(lobby.gameObject, "PromptEndedGame", false);
            lobby.CancelPopupMsgBox = Child(lobby.gameObject, "CancelPopup", false);
            lobby.scenarioLoadingMessage = Child(lobby.gameObject, "ScenarioLoading", false);
            lobby.scenarioLoadErrorBox = Child(lobby.gameObject, "ScenarioLoadError", false);

            var newGame = Screen<OnlineStartGameMenuScriptUI>(parent, "OnlineStartGameMenuUI");
            newGame.joinQueueCall = Call(newGame.gameObject, "/queue/join", settings);
            newGame.expansions = MainMenu.Expansions(newGame.gameObject, SelectedExpansionsScriptUI.prefPrefixOnline);
            newGame.quickMatchInfoDialog = Child(newGame.gameObject, "QuickMatchInfo", false);
            newGame.realtimeMatchInfoDialog = Child(newGame.gameObject, "RealtimeMatchInfo", false);

            var challenge = Screen<OnlineStartChallengeScreenUI>(parent, "OnlineStartChallengeScreenUI");
            challenge.startChallengeCall = Call(challenge.gameObject, "/challenge/start", settings);
            challenge.friendsListCall = Call(challenge.gameObject, "/friends/list", settings);
            challenge.addFriendCall = Call(challenge.gameObject, "/friends/add", settings);
            challenge.removeFriendCall = Call(challenge.gameObject, "/friends/remove", settings);
            challenge.selexp = MainMenu.Expansions(challenge.gameObject, SelectedExpansionsScriptUI.prefPrefixChallenge);
            challenge.friendsListPopup = Child(challenge.gameObject, "FriendsList", false);
            challenge.addFriendPopup = Child(challenge.gameObject, "AddFriendPopup", false).AddComponent<MessageBoxInputPopup>();
            challenge.removeFriendPopup = Child(challenge.gameObject, "RemoveFriendPopup", false).AddComponent<MessageBoxInputPopup>();
            challenge.friendsListUIItems = Enumerable.Range(0, FriendRows).Select(i => {
                var row = Child(challenge.friendsListPopup, "Friend" + i).AddComponent<FriendsListItemUI>();
                row.onlineStartChallengeScreenUI = challenge;
                return row;
            }).ToList();

            var accept = Screen<OnlineAcceptChallengeScreenUI>(parent, "OnlineAcceptChallengeScreenUI");
            accept.acceptCall = Call(accept.gameObject, "/challenge/accept", settings);
            accept.rejectCall = Call(accept.gameObject, "/challenge/reject", settings);
            accept.expansions = MainMenu.Expansions(accept.gameObject, string.Empty);
            accept.expansions.displayOnly = true;

            // the arena: its page enters the arena's queue and sends the player to the wait
            var leagues = Screen<UxmlBrowser>(parent, "LeaguesScreen");
            leagues.pageCall = Call(leagues.gameObject, "/arena/join", settings);
            var arena = leagues.gameObject.AddComponent<ArenaHeaderHandler>();
            arena.browser = leagues;
            arena.screen = leagues.GetComponent<NavManagerBridge>();

            var raid = Screen<RaidWaitScreenUI>(parent, "RaidWaitScreenUI");
            raid.gameMovesCall = Call(raid.gameObject, "/game/moves", settings);
            raid.listActivityCall = Call(raid.gameObject, "/lobby/listactivity", settings);
            raid.leaveQueueCall = Call(raid.gameObject, "/queue/leave", settings);
            raid.messageBoxLeaveQueue = Child(raid.gameObject, "LeaveQueueBox", false);
            raid.messageBoxError = Child(raid.gameObject, "ErrorBox", false);
            raid.tips.Add("Arena games are played against players of your level.");

            foreach (var screen in sScreens) {
                foreach (var script in screen.GetComponents<MonoBehaviour>()) {
                    Parts(script, skin);
                }
            }
            AddNotifications(settings);
        }

        static readonly List<GameObject> sScreens = new List<GameObject>();

        static T Screen<T>(GameObject parent, string name) where T : Component {
            var screen = MainMenu.Screen<T>(parent, name);
            sScreens.Add(screen.gameObject);
            return screen;
        }

        // The parts a screen's fields name that its builder left: each its own part (an IMGUI one drawn with
        // the menus' skin), as the screen's scene holds them; a flashing highlight waits off.
        static void Parts(MonoBehaviour script, GUISkin skin) {
            var element = script as GuiElement;
            if (element != null && element.skin == null) {
                element.skin = skin;
            }
            foreach (var f in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) {
                var t = f.FieldType;
                if (!typeof(MonoBehaviour).IsAssignableFrom(t) || t.IsAbstract || t.Assembly != typeof(GuiElement).Assembly || typeof(UiNavManager).IsAssignableFrom(t)
                    || f.GetValue(script) as UnityEngine.Object != null) {
                    continue;
                }
                var part = (MonoBehaviour)Child(script.gameObject, f.Name).AddComponent(t);
                f.SetValue(script, part);
                var flash = part as FlashingUIElementScript;
                if (flash != null) {
                    flash.target = part.gameObject.AddComponent<UnityEngine.UI.Image>();
                    flash.enabled = false;
                }
                Parts(part, skin);
            }
        }

        // The notifications live as long as the session: they show in the menus, and the board takes those
        // of its own game.
        static void AddNotifications(WwwCallSettings settings) {
            if (UnityEngine.Object.FindObjectOfType<QualeniaNotificationManager>() != null) {
                return;
            }
            var go = new GameObject("Notifications");
            UnityEngine.Object.DontDestroyOnLoad(go);
            var display = go.AddComponent<SrNotificationDisplay>();
            display.notificationManager = go.AddComponent<QualeniaNotificationManager>();
            display.textPusher = Child(go, "Messages").AddComponent<GuiAnimatedTextPusher>();
            display.textPusher.AnimatedTextPrefab = Engine.Prefab(() => new GameObject("AnimatedText").AddComponent<GuiAnimatedText>().gameObject);
            display.popup = Child(go, "Popup", false);
            display.popupContents = Child(display.popup, "Contents").AddComponent<TMPro.TextMeshProUGUI>();
            Set(display, "wwwCallSettings", settings);
            Set(display, "endpointMobile", "/notifications/register");
            // the notifications' socket: the same server by its websocket scheme
            var socket = ScriptableObject.CreateInstance<WwwCallSettings>();
            socket.ServerUrl = "ws" + settings.ServerUrl.Substring("http".Length);
            Set(display, "websocketSettings", socket);
            Set(display, "endpointStandalone", "/notifications");
            Set(display, "channelStandalone", "game");
            Set(display, "channelStandaloneDev", "game-dev");
        }

        // a serialized field the script keeps private, as the scene sets it
        static void Set(object target, string field, object value) {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }
    }
}
