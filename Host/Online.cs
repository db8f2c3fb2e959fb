// What a menu scene holds for online play: the account screens, the lobby and its screens, the profile, the
// avatars and the leaderboard, the arena, and the notifications. Each screen is under the name the code
// pushes it by, with a NavManagerBridge beside it, each server call with its endpoint, and the buttons that
// call the screen's methods: uGUI buttons on the newer screens, IMGUI ones on the older.
using System;
using System.Linq;
using System.Reflection;
using qualenia.notifications;
using qualenia.uxml;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.MainMenu;

namespace Host {
    /// <summary>
    /// Builds each online screen's objects under the given parent and fills the fields its script
    /// reads. The child names given here are what the host's "click" and "type" commands match: by
    /// the end of an object's path, or by the text a button shows.
    /// </summary>
    public static class Online {
        /// <summary>
        /// The lobby's list has exactly this many rows, Row0 to Row4; its Next and Prev buttons
        /// page through anything beyond them.
        /// </summary>
        const int LobbyRows = 5;
        const int FriendRows = 5;
        const int LeaderboardRows = 10;
        /// <summary>
        /// Avatar buttons are named Avatar0 to Avatar7, and each passes its own index to
        /// ChooseAvatar.
        /// </summary>
        const int AvatarRows = 8;
        /// <summary>
        /// Page buttons are numbered from 1, so this count gives Page1 to Page10.
        /// </summary>
        const int AvatarPages = 10;

        /// <summary>
        /// AddAccount takes no settings, so its IMGUI screens get no server call from here. The
        /// notifications are not put under parent.
        /// </summary>
        public static void AddScreens(GameObject parent, WwwCallSettings settings) {
            AddAccount(parent);
            AddLobby(parent, settings);
            AddProfile(parent, settings);
            AddArena(parent, settings);
            AddNotifications(settings);
        }

        // An IMGUI button that pushes a screen, as LoadMenu's parameter.
        static GuiButton ToScreen(GameObject parent, string name, string text, string screen) {
            // The button's target is the object it sits on, so the LoadMenu message goes to that
            // screen's own script.
            var button = ImguiButton(parent, name, text, parent, "LoadMenu");
            // The screen's name travels as the message's parameter, so it must be the same name
            // its screen is built under below.
            button.targetParam = screen;
            return button;
        }

        /// <summary>
        /// Each part gets its own child. Two parts of one type under one parent therefore need
        /// distinct names, or a click or type by name reaches both.
        /// </summary>
        static T Part<T>(GameObject parent, string name) where T : Component {
            return Child(parent, name).AddComponent<T>();
        }

        // the account: log in, a new account after the licence, the terms, the password, codes and the device
        static void AddAccount(GameObject parent) {
            var create = MainMenu.Screen<CreateAccountScript>(parent, "CreateAccountScreen");
            var go = create.gameObject;
            // the licence comes first; the form shows when the player accepts it and goes on
            var eula = Part<EULAPopupGUIManager>(go, "EulaPopup");
            // The form is made hidden. The fields below go under it, not under the screen, so they
            // show only once the licence is accepted.
            eula.createAccoutForm = Child(go, "Form", false);
            create.NameField = Part<GuiTextField>(eula.createAccoutForm, "NameField");
            create.PasswordField = Part<GuiPasswordField>(eula.createAccoutForm, "PasswordField");
            create.EmailField = Part<GuiTextField>(eula.createAccoutForm, "EmailField");
            create.ConfirmEmailField = Part<GuiTextField>(eula.createAccoutForm, "ConfirmEmailField");
            // The button sits in the form, but its message goes to the screen object, where
            // CreateAccountScript runs PerformRegister.
            ImguiButton(eula.createAccoutForm, "CreateButton", "Create Account", go, "PerformRegister");
            // Back hangs off the screen rather than the form, so it can be used while the licence
            // is still up.
            ImguiButton(go, "Back", "Back", go, "GoBack");

            // This screen is built after the account screen because it takes that screen's licence
            // popup, made just above.
            var login = MainMenu.Screen<OnlineLoginScript>(parent, "OnlineLoginScreen");
            go = login.gameObject;
            // the licence its screen holds is the one before a new account
            login.eula = eula;
            login.LoginField = Part<GuiTextField>(go, "LoginField");
            login.PasswordField = Part<GuiPasswordField>(go, "PasswordField");
            ImguiButton(go, "LoginButton", "Login", go, "PerformLogin");
            // The script keeps this button and the one below so that it can change them later; the
            // other buttons here are not kept.
            login.passwordButton = ImguiButton(go, "ForgotPassword", "Forgot Password?", go, "ForgotPassword");
            // This pushes the register screen by name, not the create-account screen.
            login.getAcctBtn = ToScreen(go, "GetAccount", "Get An Account", "OnlineRegisterScreen");
            ImguiButton(go, "BuyButton", "Buy Now", go, "BuyNow");
            // These two names match the code and activation screens built below.
            ToScreen(go, "CodeButton", "I Have A Code", "OnlineCodeValidationScreen");
            ToScreen(go, "ActivateDevice", "Activate This Device", "OnlineActivationScreen");
            ImguiButton(go, "Back", "Back", go, "GoBack");

            // registering a purchase with a new account; its Back does nothing, Later leaves
            var register = MainMenu.Screen<OnlineRegisterScript>(parent, "OnlineRegisterScreen");
            go = register.gameObject;
            register.NameField = Part<GuiTextField>(go, "NameField");
            register.PasswordField = Part<GuiPasswordField>(go, "PasswordField");
            register.EmailField = Part<GuiTextField>(go, "EmailField");
            register.ConfirmEmailField = Part<GuiTextField>(go, "ConfirmEmailField");
            ImguiButton(go, "RegisterButton", "Register", go, "PerformRegister");
            // Sends Login to this screen's script, which is a different handler from the login
            // screen's PerformLogin.
            ImguiButton(go, "HaveAccountButton", "I Have An Account", go, "Login");
            ImguiButton(go, "LaterButton", "Later", go, "Later");

            var terms = MainMenu.Screen<TermsOfServiceScript>(parent, "TermsOfServiceScreen");
            go = terms.gameObject;
            terms.textScroller = Part<TextScroller>(go, "Text");
            // The toggle writes the named property on TermsOfServiceScript, so "AgreeCheckbox"
            // must be that property's exact name.
            CheckBox(go, "AgreeToggle", "I agree to the Terms of Service", terms, "AgreeCheckbox");
            CheckBox(go, "NewsToggle", "Send me news", terms, "NewsCheckbox");
            terms.submitBtn = ImguiButton(go, "SubmitButton", "Submit", go, "Submit");
            terms.browserBtn = ImguiButton(go, "BrowserButton", "Read In Browser", go, "Browser");
            ImguiButton(go, "Back", "Back", go, "GoBack");

            var change = MainMenu.Screen<OnlineChangePasswordScript>(parent, "OnlineChangePasswordScreen");
            go = change.gameObject;
            change.newPasswordField = Part<GuiPasswordField>(go, "NewPasswordField");
            change.confirmField = Part<GuiPasswordField>(go, "ConfirmField");
            ImguiButton(go, "ChangeButton", "Change Password", go, "DoChangePassword");
            ImguiButton(go, "Back", "Back", go, "GoBack");

            var code = MainMenu.Screen<OnlineCodeValidationScript>(parent, "OnlineCodeValidationScreen");
            go = code.gameObject;
            // Three four-character boxes, CodeField1 to CodeField3. The expansion screen below
            // uses the same names under its own object.
            code.CodeField1 = CodeField(go, 1);
            code.CodeField2 = CodeField(go, 2);
            code.CodeField3 = CodeField(go, 3);
            ImguiButton(go, "ValidateButton", "Validate", go, "PerformValidation");
            ImguiButton(go, "Back", "Back", go, "GoBack");

            var expansion = MainMenu.Screen<OnlineExpansionCodeScript>(parent, "OnlineExpansionCodeScreen");
            go = expansion.gameObject;
            expansion.header = Part<GuiLabel>(go, "Header");
            expansion.CodeField1 = CodeField(go, 1);
            expansion.CodeField2 = CodeField(go, 2);
            expansion.CodeField3 = CodeField(go, 3);
            // Its message has the same name as the code screen's, but it goes to
            // OnlineExpansionCodeScript on this object.
            expansion.RegisterBtn = ImguiButton(go, "RegisterButton", "Register", go, "PerformValidation");
            ImguiButton(go, "Back", "Back", go, "GoBack");

            var activation = MainMenu.Screen<OnlineActivationScript>(parent, "OnlineActivationScreen");
            go = activation.gameObject;
            // The activation screen has no fields, only its two buttons.
            ImguiButton(go, "ActivateButton", "Activate", go, "PerformDeviceActivation");
            ImguiButton(go, "Back", "Back", go, "GoBack");

            // Steam: its login shows how it goes; linking an account, or making one
            var steam = MainMenu.Screen<SteamLoginScript>(parent, "SteamLoginScreen");
            steam.statusText = Part<GuiLabel>(steam.gameObject, "Status");
            ImguiButton(steam.gameObject, "Back", "Back", steam.gameObject, "GoBack");
            // The link screen repeats the login screen's field names, under its own object.
            var link = MainMenu.Screen<SteamLinkScript>(parent, "SteamLinkScreen");
            go = link.gameObject;
            link.LoginField = Part<GuiTextField>(go, "LoginField");
            link.PasswordField = Part<GuiPasswordField>(go, "PasswordField");
            ImguiButton(go, "LinkButton", "Link Account", go, "PerformLogin");
            ImguiButton(go, "CreateAccount", "Create Account", go, "CreateAccount");
            ImguiButton(go, "ForgotPassword", "Forgot Password?", go, "ForgotPassword");
            ImguiButton(go, "Back", "Back", go, "GoBack");
        }

        /// <summary>
        /// For example, i = 2 gives a child named CodeField2 with controlName code2. The host's
        /// "type CodeField2 ..." sets the text of every component it finds with that name, so it
        /// fills both screens' boxes if both are found.
        /// </summary>
        static GuiTextField CodeField(GameObject parent, int i) {
            var field = Part<GuiTextField>(parent, "CodeField" + i);
            field.controlName = "code" + i;
            field.MaxLength = 4;
            return field;
        }

        // an IMGUI check box that sets the script's property
        static void CheckBox(GameObject parent, string name, string text, MonoBehaviour target, string property) {
            // The toggle holds the script and the property name, not a delegate.
            var toggle = Part<GuiToggle>(parent, name);
            toggle.text = text;
            toggle.target = target;
            toggle.targetProp = property;
        }

        // a highlight that flashes on the button when the screen asks for it
        static FlashingUIElementScript Flash(Button button) {
            // The highlight draws on a new Image component on the button's own object. That image
            // is the flash's target, not the button's graphic.
            var flash = button.gameObject.AddComponent<FlashingUIElementScript>();
            flash.target = button.gameObject.AddComponent<Image>();
            // Disabled so that nothing flashes until the lobby turns it on.
            flash.enabled = false;
            return flash;
        }

        // the lobby: a row for each game, queue and challenge; the popups wait hidden. The new game, the
        // challenge and its friends, the answer to a challenge.
        static void AddLobby(GameObject parent, WwwCallSettings settings) {
            var lobby = MainMenu.Screen<OnlineMainScriptUI>(parent, "OnlineMainMenuUI");
            var go = lobby.gameObject;
            // One call object serves both fields, so listing games and listing activity both go to
            // /lobby/listactivity.
            lobby.listActivityCall = Call(go, "/lobby/listactivity", settings);
            lobby.listGamesCall = lobby.listActivityCall;
            // The arena's wait screen gets its own call to the same endpoint; each screen's calls
            // live on its own object.
            lobby.gameMovesCall = Call(go, "/game/moves", settings);
            lobby.cancelChallengeCall = Call(go, "/challenge/cancel", settings);
            lobby.leaveQueueCall = Call(go, "/queue/leave", settings);
            lobby.addFriendCall = Call(go, "/friends/add", settings);
            // The field named for raids holds the Leagues button's highlight.
            lobby.flashNewGameBtn = Flash(Button(go, "StartGame", lobby.StartGame));
            lobby.flashRaidBtn = Flash(Button(go, "Leagues", lobby.Open_Leagues));
            // a challenge, like a new game, comes back to the lobby when it is made
            Button(go, "Challenge", () => lobby.LoadMenu("OnlineStartChallengeScreenUI"));
            Button(go, "Leaderboard", lobby.Open_Leaderboard);
            Button(go, "ChangePassword", lobby.ChangePassword);
            Button(go, "Profile", () => lobby.LoadMenu("UserProfileScreenUI"));
            // The RawImage the lobby keeps is on the Avatars button's own object. The lambda
            // pushes the avatar screen by the name it is built under in AddProfile.
            lobby.avatarImage = Button(go, "Avatars", () => lobby.LoadMenu("SelectAvatarScreenUI")).gameObject.AddComponent<RawImage>();
            Button(go, "Refresh", lobby.RefreshList);
            // These two are kept as objects, not buttons.
            lobby.nextBtn = Button(go, "Next", lobby.ScrollNext).gameObject;
            lobby.prevBtn = Button(go, "Prev", lobby.ScrollPrev).gameObject;
            Button(go, "Back", lobby.GoBack);
            // The themes asset is made here, not loaded: one theme for each LobbyButtonMode value,
            // labelled with the value's name.
            var themes = ScriptableObject.CreateInstance<LobbyButtonSettings>();
            // The hideAuthority test compares enum values by number. It covers every mode up to
            // ChallengeInactive and from PleaseWaitMatching on, so a mode declared between those
            // two shows its authority.
            themes.themes = Enum.GetValues(typeof(LobbyButtonMode)).Cast<LobbyButtonMode>().Select(m => new LobbyButtonThemeUI { mode = m, labelText = m.ToString(),
                // a challenge and a wait for a match have no authority to show
                hideAuthority = m <= LobbyButtonMode.ChallengeInactive || m >= LobbyButtonMode.PleaseWaitMatching }).ToArray();
            // Rows Row0 to Row4 share the one themes asset and each points back to the lobby.
            lobby.rows = Enumerable.Range(0, LobbyRows).Select(i => {
                var row = Part<LobbyButtonUI>(go, "Row" + i);
                row.screen = lobby;
                row.settingsPrefab = themes;
                // the row's parts are in its buttonUI, hidden when the row holds no game; the labels on the frame
                row.buttonUI = Child(row.gameObject, "ButtonUI");
                row.bkgImage = Part<Image>(row.buttonUI, "Background");
                row.realtimeIndicator = Child(row.buttonUI, "Realtime");
                row.asyncIndicator = Child(row.buttonUI, "Async");
                // OnClick is the row's own handler; the lobby is reached through row.screen.
                row.frame = Button(row.buttonUI, "Frame", row.OnClick);
                // Setting image makes this new Image the button's target graphic, so its colour
                // changes with the button's state.
                row.frame.image = row.frame.gameObject.AddComponent<Image>();
                var frame = row.frame.gameObject;
                // The badges and labels are children of the frame, which is under buttonUI, so
                // they hide with the row's buttonUI.
                row.leftBadge = Part<Image>(frame, "LeftBadge");
                row.rightBadge = Part<Image>(frame, "RightBadge");
                row.topLabel = Part<TextMeshProUGUI>(frame, "TopLabel");
                row.middleLabel = Part<TextMeshProUGUI>(frame, "MiddleLabel");
                row.bottomLabel = Part<TextMeshProUGUI>(frame, "BottomLabel");
                row.leftBadgeLabel = Part<TextMeshProUGUI>(frame, "LeftBadgeLabel");
                row.rightBadgeLabel = Part<TextMeshProUGUI>(frame, "RightBadgeLabel");
                return row;
            }).ToArray();

            // The popup is made hidden, and the lobby keeps it and its label. Every button on it
            // calls the lobby.
            var ended = lobby.PromptEndedGameMsgBox = Child(go, "PromptEndedGame", false);
            lobby.PromptEndedGameLabel = Part<TextMeshProUGUI>(ended, "Label");
            Button(ended, "Replay", lobby.EndedGame_Replay);
            Button(ended, "ReplayAll", lobby.EndedGame_ReplayAll);
            Button(ended, "Rechallenge", lobby.EndedGame_Rechallenge);
            Button(ended, "AddFriend", lobby.AddFriend);
            Button(ended, "Close", lobby.EndedGame_Close);
            // the cancel popup's button is given its call when the popup shows
            var cancel = lobby.CancelPopupMsgBox = Child(go, "CancelPopup", false);
            lobby.CancelPopupLabel = Part<TextMeshProUGUI>(cancel, "Label");
            // The button is made with Part, not Button, so no listener is added here.
            lobby.CancelButton = Part<Button>(cancel, "CancelButton");
            // The label is a child of the button, so the host can click the button by whatever
            // text the lobby writes into it.
            lobby.CancelButtonLabel = Part<TextMeshProUGUI>(lobby.CancelButton.gameObject, "Text");
            Button(cancel, "Close", lobby.CancelPopupClose);
            // These start hidden as well; the error box has its own text and close button.
            lobby.scenarioLoadingMessage = Child(go, "ScenarioLoading", false);
            lobby.scenarioLoadErrorBox = Child(go, "ScenarioLoadError", false);
            lobby.scenarioLoadErrorText = Part<TextMeshProUGUI>(lobby.scenarioLoadErrorBox, "Text");
            Button(lobby.scenarioLoadErrorBox, "Close", lobby.CloseScenarioLoadErrorBox);

            // a new game: long or realtime turns, a quick match or one of the expansions chosen
            var newGame = MainMenu.Screen<OnlineStartGameMenuScriptUI>(parent, "OnlineStartGameMenuUI");
            go = newGame.gameObject;
            // Joining a queue is this screen's only server call.
            newGame.joinQueueCall = Call(go, "/queue/join", settings);
            // Each screen passes its own prefix: this one, the challenge screen's, and an empty
            // one for the accept screen.
            newGame.expansions = Expansions(go, SelectedExpansionsScriptUI.prefPrefixOnline);
            // Long turns pass 0 and realtime 1. Each button carries its own image and label for
            // the screen to set.
            var async = Button(go, "Async", () => newGame.ToggleTimePerTurn(0));
            newGame.asyncPic = async.gameObject.AddComponent<Image>();
            newGame.asyncLabel = Part<TextMeshProUGUI>(async.gameObject, "Text");
            var realtime = Button(go, "Realtime", () => newGame.ToggleTimePerTurn(1));
            newGame.realtimePic = realtime.gameObject.AddComponent<Image>();
            newGame.realtimeLabel = Part<TextMeshProUGUI>(realtime.gameObject, "Text");
            Button(go, "QuickMatch", newGame.StartQuick);
            // StartGame is given false here.
            Button(go, "StartGame", () => newGame.StartGame(false));
            Button(go, "Back", newGame.GoBack);
            // Both info dialogs start hidden. Each has a DontShowAgain toggle; Ok starts the match
            // and Cancel hides the dialog.
            newGame.quickMatchInfoDialog = Child(go, "QuickMatchInfo", false);
            newGame.quickMatchInfoToggle = Part<Toggle>(newGame.quickMatchInfoDialog, "DontShowAgain");
            Button(newGame.quickMatchInfoDialog, "Ok", newGame.StartQuickMatchFromDialog);
            Button(newGame.quickMatchInfoDialog, "Cancel", newGame.HideQuickMatchDialog);
            newGame.realtimeMatchInfoDialog = Child(go, "RealtimeMatchInfo", false);
            newGame.realtimeMatchInfoToggle = Part<Toggle>(newGame.realtimeMatchInfoDialog, "DontShowAgain");
            Button(newGame.realtimeMatchInfoDialog, "Ok", newGame.StartRealtimeMatchFromDialog);
            Button(newGame.realtimeMatchInfoDialog, "Cancel", newGame.HideRealtimeMatchDialog);

            var challenge = MainMenu.Screen<OnlineStartChallengeScreenUI>(parent, "OnlineStartChallengeScreenUI");
            go = challenge.gameObject;
            // The challenge screen makes its own friend calls, separate from the lobby's
            // /friends/add.
            challenge.startChallengeCall = Call(go, "/challenge/start", settings);
            challenge.friendsListCall = Call(go, "/friends/list", settings);
            challenge.addFriendCall = Call(go, "/friends/add", settings);
            challenge.removeFriendCall = Call(go, "/friends/remove", settings);
            challenge.selexp = Expansions(go, SelectedExpansionsScriptUI.prefPrefixChallenge);
            challenge.playerField = Part<InputField>(go, "PlayerField");
            // false is a challenge with long turns, true a realtime one.
            Button(go, "StartChallenge", () => challenge.StartChallenge(false));
            Button(go, "StartRealtimeChallenge", () => challenge.StartChallenge(true));
            challenge.addFriendBtn = Button(go, "AddFriend", challenge.AddFriendClick);
            challenge.addFriendError = Part<TextMeshProUGUI>(go, "AddFriendError");
            Button(go, "Friends", challenge.ShowFriendsList);
            Button(go, "Back", challenge.GoBack);
            challenge.addFriendPopup = Popup(go, "AddFriendPopup");
            challenge.removeFriendPopup = Popup(go, "RemoveFriendPopup");
            // The list starts hidden. Its Retrieving message and scroll buttons are its children,
            // so they hide with it.
            var friends = challenge.friendsListPopup = Child(go, "FriendsList", false);
            challenge.retrievingMessage = Child(friends, "Retrieving");
            challenge.scrollUpBtn = Button(friends, "Up", challenge.ScrollUp);
            challenge.scrollDownBtn = Button(friends, "Down", challenge.ScrollDown);
            Button(friends, "Close", challenge.HideFriendsList);
            // Friend0 to Friend4 are kept in a List, not an array like the lobby's rows.
            challenge.friendsListUIItems = Enumerable.Range(0, FriendRows).Select(i => {
                var row = Part<FriendsListItemUI>(friends, "Friend" + i);
                row.onlineStartChallengeScreenUI = challenge;
                // The challenge button is kept as its object; the delete button is kept as an
                // Image added to its object.
                row.challengeBtn = Button(row.gameObject, "Challenge", row.StartChallenge).gameObject;
                row.deleteBtn = Button(row.gameObject, "Delete", row.RemoveFriendClick).gameObject.AddComponent<Image>();
                return row;
            }).ToList();

            var accept = MainMenu.Screen<OnlineAcceptChallengeScreenUI>(parent, "OnlineAcceptChallengeScreenUI");
            go = accept.gameObject;
            accept.acceptCall = Call(go, "/challenge/accept", settings);
            accept.rejectCall = Call(go, "/challenge/reject", settings);
            // An empty prefix together with displayOnly: the accepting player only sees the
            // challenger's expansions.
            accept.expansions = Expansions(go, string.Empty);
            accept.expansions.displayOnly = true;
            Button(go, "Accept", accept.AcceptChallenge);
            Button(go, "Reject", accept.RejectChallenge);
            Button(go, "Back", accept.GoBack);
        }

        // the profile, the avatars, the leaderboard
        static void AddProfile(GameObject parent, WwwCallSettings settings) {
            var profile = MainMenu.Screen<UserProfileScreenUI>(parent, "UserProfileScreenUI");
            var go = profile.gameObject;
            profile.getPurchasesCall = Call(go, "/account/purchases", settings);
            profile.getProfileCall = Call(go, "/account/profile", settings);
            // This one IMGUI button on a uGUI screen sends SyncPurchases to the screen object.
            profile.restorePurchasesBtn = ImguiButton(go, "RestorePurchases", "Restore Purchases", go, "SyncPurchases");
            Button(go, "ManageAccount", profile.ManageAccount);
            Button(go, "Logout", profile.Logout);
            Button(go, "Back", profile.GoBack);

            var avatars = MainMenu.Screen<SelectAvatarScreenUI>(parent, "SelectAvatarScreenUI");
            go = avatars.gameObject;
            avatars.listAvatarsCall = Call(go, "/account/avatars", settings);
            avatars.setAvatarCall = Call(go, "/account/setavatar", settings);
            // Each lambda captures its own i, so Avatar3 calls ChooseAvatar(3). Each row's
            // AvatarManager and frame image sit on its button's object.
            avatars.rows = Enumerable.Range(0, AvatarRows).Select(i => {
                var row = Button(go, "Avatar" + i, () => avatars.ChooseAvatar(i)).gameObject.AddComponent<AvatarManager>();
                row.avatarFrame = row.gameObject.AddComponent<Image>();
                return row;
            }).ToArray();
            // Index 0 holds Page1, which calls SetPage(1); Page10 calls SetPage(10).
            avatars.pageButtons = Enumerable.Range(1, AvatarPages).Select(page => Button(go, "Page" + page, () => avatars.SetPage(page)).gameObject.AddComponent<Image>()).ToArray();
            Button(go, "Back", avatars.GoBack);

            // the screen the code pushes as "LeaderboardScreenUxml" is the leaderboard
            var leaderboard = MainMenu.Screen<LeaderboardScreen>(parent, "LeaderboardScreenUxml");
            go = leaderboard.gameObject;
            leaderboard.getLeaderBoardCall = Call(go, "/leaderboard", settings);
            leaderboard.loadingLabel = Part<GuiLabel>(go, "Loading");
            leaderboard.headerLabel = Part<GuiLabel>(go, "Header");
            leaderboard.time = Part<GuiLabel>(go, "Time");
            leaderboard.youLabel = Part<GuiLabel>(go, "You");
            leaderboard.rowsRoot = Child(go, "Rows");
            // Row0 to Row9 sit under Rows, not directly under the screen.
            leaderboard.rows = Enumerable.Range(0, LeaderboardRows).Select(i => Part<LeaderboardRowScript>(leaderboard.rowsRoot, "Row" + i)).ToArray();
            // each board's toggle asks the screen for its board
            leaderboard.toggles = new[] { "weekly", "monthly", "lifetime" }.Select(b => {
                var toggle = Part<GuiToggleButton>(go, b + "Toggle");
                // The board name is both the text shown and the parameter. For example, the weekly
                // toggle shows "weekly" and sends SetMode with "weekly".
                toggle.text = toggle.targetParam = b;
                toggle.target = go;
                toggle.targetMessage = "SetMode";
                return toggle;
            }).ToArray();
            // Prev and Next are kept so that the screen can reach them; First, Last and Back are
            // not.
            leaderboard.prevBtn = ImguiButton(go, "Prev", "Prev", go, "ScrollPrev");
            leaderboard.nextBtn = ImguiButton(go, "Next", "Next", go, "ScrollNext");
            ImguiButton(go, "First", "First", go, "ScrollToFirst");
            ImguiButton(go, "Last", "Last", go, "ScrollToLast");
            ImguiButton(go, "Back", "Back", go, "GoBack");
        }

        // the arena: its page enters the arena's queue and sends the player to the wait
        static void AddArena(GameObject parent, WwwCallSettings settings) {
            var leagues = MainMenu.Screen<UxmlBrowser>(parent, "LeaguesScreen");
            // Joining the arena is this page's call.
            leagues.pageCall = Call(leagues.gameObject, "/arena/join", settings);
            var arena = leagues.gameObject.AddComponent<ArenaHeaderHandler>();
            arena.browser = leagues;
            // This is the bridge the screen already has on its object.
            arena.screen = leagues.GetComponent<NavManagerBridge>();
            // The lambda reads arena.screen when clicked, not when built, and pops the navigation
            // stack itself instead of calling a GoBack.
            Button(leagues.gameObject, "Back", () => arena.screen.navManager.PopScreen());

            var raid = MainMenu.Screen<RaidWaitScreenUI>(parent, "RaidWaitScreenUI");
            var go = raid.gameObject;
            raid.gameMovesCall = Call(go, "/game/moves", settings);
            raid.listActivityCall = Call(go, "/lobby/listactivity", settings);
            raid.leaveQueueCall = Call(go, "/queue/leave", settings);
            raid.backButton = Button(go, "Back", raid.BackButtonPressed);
            // the screen's one button: leave the queue, or OK after an error, as the screen sets it
            raid.button = Part<Button>(go, "Button");
            raid.buttonLabel = Part<TextMeshProUGUI>(raid.button.gameObject, "Text");
            // The box starts hidden. Yes closes it first and then leaves the queue.
            raid.messageBoxLeaveQueue = Child(go, "LeaveQueueBox", false);
            Button(raid.messageBoxLeaveQueue, "Yes", () => {
                raid.CloseMessageBox();
                raid.LeaveQueue();
            });
            Button(raid.messageBoxLeaveQueue, "No", raid.CloseMessageBox);
            // Its Ok only closes the box.
            raid.messageBoxError = Child(go, "ErrorBox", false);
            raid.messageBoxErrorMessage = Part<TextMeshProUGUI>(raid.messageBoxError, "Text");
            Button(raid.messageBoxError, "Ok", raid.CloseMessageBox);
            // Adds one tip to the screen's list.
            raid.tips.Add("Arena games are played against players of your level.");
        }

        // The notifications live as long as the session: they show in the menus, and the board takes those
        // of its own game. A toast slides in at the top, stays a while and slides out; a click on it is handled.
        static void AddNotifications(WwwCallSettings settings) {
            // If a manager already exists from an earlier menu scene, nothing is built, so there
            // is only ever one set.
            if (UnityEngine.Object.FindObjectOfType<QualeniaNotificationManager>() != null) {
                return;
            }
            var go = new GameObject("Notifications");
            // Kept across scene loads, so the check above finds it the next time.
            UnityEngine.Object.DontDestroyOnLoad(go);
            var display = go.AddComponent<SrNotificationDisplay>();
            // The manager on this object is what the check above looks for.
            display.notificationManager = go.AddComponent<QualeniaNotificationManager>();
            display.textPusher = Part<GuiAnimatedTextPusher>(go, "Messages");
            display.textPusher.AnimatedTextPrefab = Engine.Prefab(() => {
                var toast = new GameObject("AnimatedText").AddComponent<GuiAnimatedText>();
                // The phases last 0, 0.5, 3 and 0.5 seconds, 4 in all. The second value of the
                // location goes from -0.1 to 0.05, stays there, and returns to -0.1.
                toast.Phases = new[] {
                    Phase(new Rect(0.3f, -0.1f, 0.4f, 0.08f), 0f), Phase(new Rect(0f, 0.15f, 0f, 0f), 0.5f), Phase(new Rect(), 3f), Phase(new Rect(0f, -0.15f, 0f, 0f), 0.5f)
                };
                return toast.gameObject;
            });
            // Starts hidden; its Close button calls ClosePopup.
            display.popup = Child(go, "Popup", false);
            display.popupContents = Part<TextMeshProUGUI>(display.popup, "Contents");
            Button(display.popup, "Close", display.ClosePopup);
            // These fields are set by name, so each string must be the display's field name
            // exactly.
            Set(display, "wwwCallSettings", settings);
            Set(display, "endpointMobile", "/notifications/register");
            // the notifications' socket: the same server by its websocket scheme
            var socket = ScriptableObject.CreateInstance<WwwCallSettings>();
            socket.ServerUrl = "ws" + settings.ServerUrl.Substring("http".Length);
            Set(display, "websocketSettings", socket);
            Set(display, "endpointStandalone", "/notifications");
            // The standalone socket uses the "game" channel, and "game-dev" is the name given for
            // the dev channel.
            Set(display, "channelStandalone", "game");
            Set(display, "channelStandaloneDev", "game-dev");
        }

        // a step of the toast's move: the first where it starts, each other what it adds over its time
        static AnimateTextPhase Phase(Rect location, float time) {
            // Every phase is white, size 20, with a linear curve from 0 to 1; only the place and
            // the time differ.
            return new AnimateTextPhase {
                Location = location,
                FontColor = Color.white,
                GuiColor = Color.white,
                AnimTime = time,
                FontSize = 20f,
                Curve = AnimationCurve.Linear(0f, 0f, 1f, 1f),
            };
        }

        // a serialized field the script keeps private, as the scene sets it
        static void Set(object target, string field, object value) {
            // GetField searches the object's runtime type. A private field declared only in a base
            // class is not found, GetField returns null, and SetValue then throws
            // NullReferenceException.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }
    }
}
