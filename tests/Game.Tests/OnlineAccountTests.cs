using System.Collections;
using System.Linq;
using System.Net;
using StubServer;
using UnityEngine;
using Xunit;

namespace Game.Tests {
    public class OnlineAccountTests : System.IDisposable {
        // the next test starts from a program without this one's session and sockets
        public void Dispose() {
            Online.End();
        }

        [Fact]
        public void ANewPlayerCreatesAnAccountAcceptsTheTermsChangesThePasswordLogsOutAndBackIn() {
            using var server = GameServer.Start(0);
            Online.Player(server, "Bob");
            PlayerPrefs.DeleteAll();
            var main = Online.Start(server);
            main.StartOnline();
            Assert.True(Online.To("OnlineLoginScreen"));
            Menu.Screen<OnlineLoginScript>().LoadMenu("CreateAccountScreen");
            Assert.True(Online.To("CreateAccountScreen"));
            var create = Menu.Screen<CreateAccountScript>();
            create.PasswordField.text = "first";
            create.EmailField.text = create.ConfirmEmailField.text = "alice@example.com";

            // a taken name is refused with the server's message
            create.NameField.text = "Bob";
            Assert.Equal("The name Bob is taken.", Online.Call(create.PerformRegister));
            Menu.Screen<PerformNetworkScript>().GoBack();
            Assert.True(Online.To("CreateAccountScreen"));
            Assert.False(Online.Session.IsLoggedIn);
            create = Menu.Screen<CreateAccountScript>();
            create.NameField.text = "Alice";
            create.PasswordField.text = "first";
            create.EmailField.text = create.ConfirmEmailField.text = "alice@example.com";
            Assert.Null(Online.Call(create.PerformRegister));

            // the lobby sends a new account to the terms first
            Assert.True(Online.To("TermsOfServiceScreen"));
            var terms = Menu.Screen<TermsOfServiceScript>();
            terms.AgreeCheckbox = true;
            Assert.Null(Online.Call(terms.Submit));
            Assert.True(Online.To("OnlineMainMenuUI"));
            Assert.True(Online.Session.IsLoggedIn);
            Assert.Equal("Alice", Online.Session.PlayerName);
            Assert.True(server.Store.FindPlayer("Alice").AcceptedTerms);

            var lobby = Menu.Screen<OnlineMainScriptUI>();
            lobby.ChangePassword();
            Assert.True(Online.To("OnlineChangePasswordScreen"));
            var change = Menu.Screen<OnlineChangePasswordScript>();
            change.newPasswordField.text = change.confirmField.text = "second";
            Assert.Equal("Password Changed.", Online.Call(change.DoChangePassword));
            Menu.Screen<PerformNetworkScript>().GoBack();
            Assert.True(Online.To("OnlineChangePasswordScreen"));
            Menu.Screen<OnlineChangePasswordScript>().GoBack();
            Assert.True(Online.To("OnlineMainMenuUI"));

            // the profile's logout ends the session and leaves the lobby
            Menu.Screen<OnlineMainScriptUI>().LoadMenu("UserProfileScreenUxml");
            Assert.True(Online.To("UserProfileScreenUxml"));
            Menu.Screen<ProfileScreenClickHandler>().HandleClicks("profile:logout");
            Assert.True(Online.To("OnlineLoginScreen"));
            Assert.False(Online.Session.IsLoggedIn);

            // the old password is refused, the new one lets the player in
            Assert.Equal("Login information was not accepted...", Online.Call(() => Menu.Screen<OnlineLoginScript>().Login("Alice", "first")));
            Assert.False(Online.Session.IsLoggedIn);
            Menu.Screen<PerformNetworkScript>().GoBack();
            Assert.True(Online.To("OnlineLoginScreen"));
            Assert.Null(Online.Call(() => Menu.Screen<OnlineLoginScript>().Login("Alice", "second")));
            Assert.True(Online.Session.IsLoggedIn);
        }

        [Fact]
        public void PurchasesAreRefusedAndActivationFindsNothing() {
            using var server = GameServer.Start(0);
            Online.Player(server, "Bob");
            PlayerPrefs.DeleteAll();
            var main = Online.Start(server);

            // registering a purchase with a new account
            main.LoadMenu("OnlineRegisterScreen");
            Assert.True(Online.To("OnlineRegisterScreen"));
            Assert.Equal("The purchase was not accepted.", Online.Call(() => Menu.Screen<OnlineRegisterScript>().Register("Carol", "pw", null, RegisterMethod.regcode, "ABCDEF")));
            Assert.Null(server.Store.FindPlayer("Carol"));
            Menu.Screen<PerformNetworkScript>().GoBack();

            Assert.True(Online.To("OnlineRegisterScreen"));
            Menu.Screen<OnlineRegisterScript>().LoadMenu("OnlineLoginScreen");
            Assert.True(Online.To("OnlineLoginScreen"));
            Assert.Null(Online.Call(() => Menu.Screen<OnlineLoginScript>().Login("Bob", "secret")));
            Assert.True(Online.Session.IsLoggedIn);

            Menu.Screen<UiScreen>().navManager.PushScreen("OnlineCodeValidationScreen");
            Assert.True(Online.To("OnlineCodeValidationScreen"));
            Assert.Equal("The code is not valid.", Online.Call(() => Menu.Screen<OnlineCodeValidationScript>().ValidateCode("AAAABBBBCCCC")));
            Menu.Screen<PerformNetworkScript>().GoBack();

            InitArgs.Set(typeof(OnlineExpansionCodeScript), new Hashtable { { "header", "Gambits" }, { "railsPurchase", "gambits" }, { "package", PackageNames.GambitsExpansion } });
            Assert.True(Online.To("OnlineCodeValidationScreen"));
            Menu.Screen<OnlineCodeValidationScript>().LoadMenu("OnlineExpansionCodeScreen");
            Assert.True(Online.To("OnlineExpansionCodeScreen"));
            Assert.Equal("The purchase was not accepted.", Online.Call(() => Menu.Screen<OnlineExpansionCodeScript>().ValidateCode("AAAABBBBCCCC")));
            Menu.Screen<PerformNetworkScript>().GoBack();

            Assert.True(Online.To("OnlineExpansionCodeScreen"));
            Menu.Screen<OnlineExpansionCodeScript>().LoadMenu("OnlineActivationScreen");
            Assert.True(Online.To("OnlineActivationScreen"));
            Assert.Equal("No purchases found", Online.Call(Menu.Screen<OnlineActivationScript>().ActivateDevice));

            Assert.False(Registration.Instance.IsPurchase(PackageNames.MainPackage));
            Assert.False(Registration.Instance.IsPurchase(PackageNames.GambitsExpansion));
        }

        [Fact]
        public void ASteamPlayerCreatesAnAccountLinksItAndIsThenLoggedInBySteam() {
            using var server = GameServer.Start(0);
            PlayerPrefs.DeleteAll();
            // as a Steam build's Online button sends the player
            SteamLoginScript.pushScreen = "OnlineMainMenuUI";
            SteamLoginScript.authenticateOnly = false;

            // Steam's user has no account: the link screen offers to make one, the lobby sends it to the terms
            Assert.Null(Online.Call(() => Online.Start(server).LoadMenu("SteamLoginScreen")));
            Assert.True(Online.To("SteamLinkScreen"));
            Menu.Screen<SteamLinkScript>().CreateAccount();
            Assert.True(Online.To("CreateAccountScreen"));
            var create = Menu.Screen<CreateAccountScript>();
            create.NameField.text = "Dave";
            create.PasswordField.text = "pw";
            create.EmailField.text = create.ConfirmEmailField.text = "dave@example.com";
            Assert.Null(Online.Call(create.PerformRegister));
            Assert.True(Online.To("TermsOfServiceScreen"));
            Assert.Equal("Dave", Online.Session.PlayerName);

            // after a restart Steam still knows no account: the player links the new one
            Assert.Null(Online.Call(() => Online.Start(server).LoadMenu("SteamLoginScreen")));
            Assert.True(Online.To("SteamLinkScreen"));
            var link = Menu.Screen<SteamLinkScript>();
            link.LoginField.text = "Dave";
            link.PasswordField.text = "pw";
            Assert.Null(Online.Call(link.PerformLogin));
            Assert.True(Online.To("TermsOfServiceScreen"));
            Assert.Equal(Steamworks.SteamUser.GetSteamID().ToString(), server.Store.FindPlayer("Dave").SteamId);

            // from then on Steam alone logs the player in
            var main = Online.Start(server);
            Assert.False(Online.Session.IsLoggedIn);
            Assert.Null(Online.Call(() => main.LoadMenu("SteamLoginScreen")));
            Assert.True(Online.To("TermsOfServiceScreen"));
            Assert.Equal("Dave", Online.Session.PlayerName);
        }

        [Fact]
        public void TheProfileAvatarsAndLeaderboardShowThePlayersRecord() {
            using var server = GameServer.Start(0);
            Online.Player(server, "Alice");
            Online.Player(server, "Bob");
            // Bob concedes a game to Alice from their devices
            var bob = new Opponent(server.BaseUrl, "Bob", "secret");
            bob.Join(Opponent.Pair(new Opponent(server.BaseUrl, "Alice", "secret"), bob));
            Assert.Equal(HttpStatusCode.OK, bob.Concede());
            PlayerPrefs.DeleteAll();
            Online.LogIn(Online.Start(server), "Alice");

            // the lobby and the profile show the level and the stars of one win
            var lobby = Online.Lobby();
            Assert.Equal("Level 1  1/5 WINS - 0 STARS", lobby.profileStats.text);
            lobby.LoadMenu("UserProfileScreenUI");
            Assert.True(Online.To("UserProfileScreenUI"));
            var profile = Menu.Screen<UserProfileScreenUI>();
            Assert.True(Board.Tick(() => profile.detailLabel.text.StartsWith("LEVEL 1    1 / 5 WINS\n\n1 Total Wins\n1 Total Games"), 10));
            profile.GoBack();

            // the avatars of a new account are open; the one chosen is selected in the next list
            Online.Lobby().LoadMenu("SelectAvatarScreenUI");
            Assert.True(Online.To("SelectAvatarScreenUI"));
            var avatars = Menu.Screen<SelectAvatarScreenUI>();
            Assert.True(Board.Tick(() => avatars.loadingLabel.text == string.Empty, 10));
            Assert.Equal(new[] { "Scout", "Viper" }, avatars.userAvatars.Where(a => !a.isLocked).Select(a => a.name));
            Assert.Null(Online.Call(() => avatars.ChooseAvatar(1)));
            Assert.True(Online.To("SelectAvatarScreenUI"));
            avatars = Menu.Screen<SelectAvatarScreenUI>();
            Assert.True(Board.Tick(() => avatars.loadingLabel.text == string.Empty, 10));
            Assert.Equal("Viper", avatars.userAvatars.Single(a => a.isSelected).name);
            Assert.Equal("Viper", server.Store.FindPlayer("Alice").Avatar);
            avatars.GoBack();

            // the leaderboard ranks the winner first, and its toggles switch boards
            Online.Lobby().Open_Leaderboard();
            Assert.True(Online.To("LeaderboardScreenUxml"));
            var leaderboard = Menu.Screen<LeaderboardScreen>();
            Assert.True(Board.Tick(() => leaderboard.youLabel.enabled, 10));
            Assert.Equal("<color=#87e3fc>Alice</color>", leaderboard.rows[0].userName.text);
            Assert.Equal("2.", leaderboard.rows[1].rank.text);
            Assert.Equal("Bob", leaderboard.rows[1].userName.text);
            Assert.StartsWith("Alice <color=grey>Weekly Level:", leaderboard.youLabel.text);
            GUI.QueueClick("monthly");
            Assert.True(Board.Tick(() => leaderboard.youLabel.enabled && leaderboard.youLabel.text.Contains("Monthly Level:"), 10));
            Assert.Equal(new[] { false, true, false }, leaderboard.toggles.Select(t => t.Toggled));
        }
    }
}
