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

        // as a Steam build's Online button sends the player
        static MainMenuScreen StartOnSteam(GameServer server) {
            SteamLoginScript.pushScreen = "OnlineMainMenuUI";
            SteamLoginScript.authenticateOnly = false;
            MainMenuScreen main = null;
            Assert.Null(Online.Call(() => (main = Online.Start(server)).LoadMenu("SteamLoginScreen")));
            return main;
        }

        // the licence before the account's form: the form shows once the player accepts it and goes on
        static void AcceptLicence() {
            var form = Menu.Screen<EULAPopupGUIManager>().createAccoutForm;
            Host.Program.Deliver("click Continue");
            Engine.Step();
            Assert.False(form.activeSelf);
            Host.Program.Deliver("click I accept the terms of the License Agreement");
            Engine.Step();
            Host.Program.Deliver("click Continue");
            Engine.Step();
            Assert.True(form.activeSelf);
        }

        static void Fill(string name, string password, string email) {
            Online.Type("NameField", name);
            Online.Type("PasswordField", password);
            Online.Type("EmailField", email);
            Online.Type("ConfirmEmailField", email);
        }

        [Fact]
        public void ANewPlayerCreatesAnAccountAcceptsTheTermsChangesThePasswordLogsOutAndBackIn() {
            using var server = GameServer.Start(0);
            Online.Player(server, "Bob");
            PlayerPrefs.DeleteAll();
            // Steam's user has no account: the link screen offers to make one
            StartOnSteam(server);
            Assert.True(Online.To("SteamLinkScreen"));
            Online.Click("CreateAccount");
            Assert.True(Online.To("CreateAccountScreen"));
            AcceptLicence();

            // a taken name is refused with the server's message
            Fill("Bob", "first", "alice@example.com");
            Assert.Equal("The name Bob is taken.", Online.Call("CreateButton"));
            Online.Click("Cancel");
            Assert.True(Online.To("CreateAccountScreen"));
            Assert.False(Online.Session.IsLoggedIn);
            AcceptLicence();
            Fill("Alice", "first", "alice@example.com");
            Assert.Null(Online.Call("CreateButton"));

            // the lobby sends a new account to the terms first
            Assert.True(Online.To("TermsOfServiceScreen"));
            Assert.False(Menu.Screen<TermsOfServiceScript>().submitBtn.enabled);
            Online.Check("AgreeToggle");
            Assert.Null(Online.Call("SubmitButton"));
            Assert.True(Online.To("OnlineMainMenuUI"));
            Assert.True(Online.Session.IsLoggedIn);
            Assert.Equal("Alice", Online.Session.PlayerName);
            Assert.True(server.Store.FindPlayer("Alice").AcceptedTerms);

            Online.Lobby();
            Online.Click("ChangePassword");
            Assert.True(Online.To("OnlineChangePasswordScreen"));
            Online.Type("NewPasswordField", "second");
            Online.Type("ConfirmField", "second");
            Assert.Equal("Password Changed.", Online.Call("ChangeButton"));
            Online.Click("Cancel");
            Assert.True(Online.To("OnlineChangePasswordScreen"));
            Online.Click("Back");

            // the profile's logout ends the session and goes back to the main menu, under the lobby since the login
            Online.Lobby();
            Online.Click("Profile");
            Assert.True(Online.To("UserProfileScreenUI"));
            Online.Click("Logout");
            Assert.True(Menu.To("MainMenu"));
            Assert.False(Online.Session.IsLoggedIn);

            // from the main menu's Online: the old password is refused, the new one lets the player in
            Menu.Click("Online");
            Assert.True(Online.To("OnlineLoginScreen"));
            Assert.Equal("Login information was not accepted...", Online.LogIn("Alice", "first"));
            Assert.False(Online.Session.IsLoggedIn);
            Online.Click("Cancel");
            Assert.True(Online.To("OnlineLoginScreen"));
            Assert.Null(Online.LogIn("Alice", "second"));
            Assert.True(Online.Session.IsLoggedIn);
        }

        static void Code(string text) {
            for (var i = 0; i < 3; i++) {
                Online.Type("CodeField" + (i + 1), text.Substring(i * 4, 4));
            }
        }

        [Fact]
        public void PurchasesAreRefusedAndActivationFindsNothing() {
            using var server = GameServer.Start(0);
            Online.Player(server, "Bob");
            PlayerPrefs.DeleteAll();
            Online.Start(server);
            Menu.Click("Online");
            Assert.True(Online.To("OnlineLoginScreen"));

            // the purchases made on another device: none
            Online.Click("ActivateDevice");
            Assert.True(Online.To("OnlineActivationScreen"));
            Assert.Equal("No purchases found", Online.Call("ActivateButton"));
            Online.Click("Cancel");
            Assert.True(Online.To("OnlineActivationScreen"));
            Online.Click("Back");

            // a code for the game, checked before an account is made with it
            Assert.True(Online.To("OnlineLoginScreen"));
            Online.Click("CodeButton");
            Assert.True(Online.To("OnlineCodeValidationScreen"));
            Code("AAAABBBBCCCC");
            Assert.Equal("The code is not valid.", Online.Call("ValidateButton"));
            Online.Click("Cancel");
            Assert.True(Online.To("OnlineCodeValidationScreen"));
            Online.Click("Back");

            // a new account with the purchase; with an account the player logs in and leaves it for later
            Assert.True(Online.To("OnlineLoginScreen"));
            Online.Click("GetAccount");
            Assert.True(Online.To("OnlineRegisterScreen"));
            Fill("Carol", "pw", string.Empty);
            Assert.Equal("The purchase was not accepted.", Online.Call("RegisterButton"));
            Assert.Null(server.Store.FindPlayer("Carol"));
            Online.Click("Cancel");
            Assert.True(Online.To("OnlineRegisterScreen"));
            Online.Click("HaveAccountButton");
            Assert.True(Online.To("OnlineLoginScreen"));
            Assert.Null(Online.LogIn("Bob", "secret"));
            Assert.True(Online.To("OnlineRegisterScreen"));
            Assert.True(Online.Session.IsLoggedIn);
            Online.Click("LaterButton");
            Online.Click("Ok");
            Assert.True(Menu.To("MainMenu"));

            // an expansion bought elsewhere is registered by its code, from its buy screen
            Registration.Instance.SetPurchased(PackageNames.MainPackage, true);
            Menu.Click("Store");
            Assert.True(Online.To("StoreScreenUI"));
            Menu.Click("CrisisEvents");
            Assert.True(Online.To("BuyExpansionScreenUI"));
            Menu.Click("RestoreButton");
            Assert.True(Online.To("OnlineExpansionCodeScreen"));
            Code("AAAABBBBCCCC");
            Assert.Equal("The purchase was not accepted.", Online.Call("RegisterButton"));
            Assert.False(Registration.Instance.IsPurchase(PackageNames.CrisisEvents));
        }

        [Fact]
        public void ASteamPlayerLinksAnAccountAndIsThenLoggedInBySteam() {
            using var server = GameServer.Start(0);
            Online.Player(server, "Dave", "pw");
            PlayerPrefs.DeleteAll();

            // Steam's user has no account linked: the player links his
            StartOnSteam(server);
            Assert.True(Online.To("SteamLinkScreen"));
            Online.Type("LoginField", "Dave");
            Online.Type("PasswordField", "pw");
            Assert.Null(Online.Call("LinkButton"));
            Assert.True(Online.To("OnlineMainMenuUI"));
            Assert.Equal(Steamworks.SteamUser.GetSteamID().ToString(), server.Store.FindPlayer("Dave").SteamId);

            // from then on Steam logs the player in, the server taking his session ticket as his
            StartOnSteam(server);
            Assert.True(Online.To("OnlineMainMenuUI"));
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
            Online.Start(server);
            Online.LogIn("Alice");

            // the lobby and the profile show the level and the stars of one win
            var lobby = Online.Lobby();
            Assert.Equal("Level 1  1/5 WINS - 0 STARS", lobby.profileStats.text);
            Online.Click("Profile");
            Assert.True(Online.To("UserProfileScreenUI"));
            var profile = Menu.Screen<UserProfileScreenUI>();
            Assert.True(Board.Tick(() => profile.detailLabel.text.StartsWith("LEVEL 1    1 / 5 WINS\n\n1 Total Wins\n1 Total Games"), 10));
            Online.Click("Back");

            // the avatars of a new account are open; the one chosen is selected in the next list
            Online.Lobby();
            Online.Click("Avatars");
            Assert.True(Online.To("SelectAvatarScreenUI"));
            var avatars = Menu.Screen<SelectAvatarScreenUI>();
            Assert.True(Board.Tick(() => avatars.loadingLabel.text == string.Empty, 10));
            Assert.Equal(new[] { "Scout", "Viper" }, avatars.userAvatars.Where(a => !a.isLocked).Select(a => a.name));
            Assert.Null(Online.Call("Avatar1"));
            Assert.True(Online.To("SelectAvatarScreenUI"));
            avatars = Menu.Screen<SelectAvatarScreenUI>();
            Assert.True(Board.Tick(() => avatars.loadingLabel.text == string.Empty, 10));
            Assert.Equal("Viper", avatars.userAvatars.Single(a => a.isSelected).name);
            Assert.Equal("Viper", server.Store.FindPlayer("Alice").Avatar);
            Online.Click("Back");

            // the leaderboard ranks the winner first, and its toggles switch boards
            Online.Lobby();
            Online.Click("Leaderboard");
            Assert.True(Online.To("LeaderboardScreenUxml"));
            var leaderboard = Menu.Screen<LeaderboardScreen>();
            Assert.True(Board.Tick(() => leaderboard.youLabel.enabled, 10));
            Assert.Equal("<color=#87e3fc>Alice</color>", leaderboard.rows[0].userName.text);
            Assert.Equal("2.", leaderboard.rows[1].rank.text);
            Assert.Equal("Bob", leaderboard.rows[1].userName.text);
            Assert.StartsWith("Alice <color=grey>Weekly Level:", leaderboard.youLabel.text);
            Online.Click("monthlyToggle");
            Assert.True(Board.Tick(() => leaderboard.youLabel.enabled && leaderboard.youLabel.text.Contains("Monthly Level:"), 10));
            Assert.Equal(new[] { false, true, false }, leaderboard.toggles.Select(t => t.Toggled));
        }

        [Fact]
        public void TheAvatarsAreListedAndChosenWhenTheServerNamesOneTheGameDoesNotKnow() {
            using var server = GameServer.Start(0);
            Online.Player(server, "Alice");
            // the account holds, and has selected, an avatar newer than the game's list
            var alice = server.Store.FindPlayer("Alice");
            alice.Avatars.Add("Star Cruiser");
            alice.Avatar = "Star Cruiser";
            PlayerPrefs.DeleteAll();
            Online.Start(server);
            Online.LogIn("Alice");

            Online.Lobby();
            Online.Click("Avatars");
            Assert.True(Online.To("SelectAvatarScreenUI"));
            var avatars = Menu.Screen<SelectAvatarScreenUI>();
            Assert.True(Board.Tick(() => avatars.loadingLabel.text == string.Empty, 10));
            Assert.Equal(new[] { "Scout", "Viper" }, avatars.userAvatars.Where(a => !a.isLocked).Select(a => a.name));
            Assert.Null(Online.Call("Avatar1"));
            Assert.Equal("Viper", alice.Avatar);
        }

        [Fact]
        public void TheChapterListSavesTheCampaignsProgressWithTheAccount() {
            using var server = GameServer.Start(0);
            Online.Player(server, "Alice");
            PlayerPrefs.DeleteAll();
            Online.Start(server);
            // a mission won, of a chapter no other test opens
            DataManager.Instance.SetData("levelcomplete.levels/chaptertwo/mission1", 1);
            Menu.Click("Online");
            Assert.True(Online.To("OnlineLoginScreen"));
            Assert.Null(Online.LogIn("Alice", "secret"));

            // Save pushes the progress merged with the account's; the button is Sync from then on
            Menu.Click("Campaign");
            Assert.True(Online.To("SelectCampaignChapterMenuUI"));
            Assert.Null(Online.Call("Save"));
            Assert.Contains("chaptertwo/mission1", server.Store.SyncData(server.Store.FindPlayer("Alice")));
            Assert.True(Online.To("SelectCampaignChapterMenuUI"));
            Assert.Equal("Sync", Menu.Screen<SelectChapterScreenUI>().syncButtonLabel.text);
        }
    }
}
