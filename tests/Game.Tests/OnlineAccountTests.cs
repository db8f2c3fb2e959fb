using System.Collections;
using StubServer;
using UnityEngine;
using Xunit;

namespace Game.Tests {
    public class OnlineAccountTests {
        [Fact]
        public void ANewPlayerCreatesAnAccountAcceptsTheTermsChangesThePasswordLogsOutAndBackIn() {
            using var server = GameServer.Start(0);
            PlayerPrefs.DeleteAll();
            var main = Online.Start(server);
            main.StartOnline();
            Assert.True(Online.To("OnlineLoginScreen"));
            Menu.Screen<OnlineLoginScript>().LoadMenu("CreateAccountScreen");
            Assert.True(Online.To("CreateAccountScreen"));
            var create = Menu.Screen<CreateAccountScript>();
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
    }
}
