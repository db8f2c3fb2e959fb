using System;
using System.Linq;
using StubServer;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests {
    // The program from its start with the game server running in the test's process, the setting pointing at it.
    public static class Online {
        public static MainMenuScreen Start(GameServer server) {
            Environment.SetEnvironmentVariable(Host.MainMenu.ServerSetting, server.BaseUrl);
            return Menu.Start();
        }

        // the next program starts without what this one kept in memory
        public static void End() {
            Engine.Reset();
            Environment.SetEnvironmentVariable(Host.MainMenu.ServerSetting, null);
            OnlineLoginScript.registerOnLogin = false;
        }

        // the screen shows and has started
        public static bool To(string name) {
            var shown = Menu.To(name);
            Engine.Step();
            return shown;
        }

        public static OnlineInfoManager Session {
            get { return OnlineInfoManager.Instance; }
        }

        // What the network screen ends with after a call of the screen's: null when it went on to another
        // screen, else the message it shows.
        public static string Call(string button) {
            return Call(() => Click(button));
        }

        public static string Call(System.Action call) {
            call();
            Assert.True(Menu.To("PerformNetworkScreen"));
            Assert.True(Board.Tick(() => {
                var network = Object.FindObjectOfType<PerformNetworkScript>();
                return network == null || network.cancelBtn.enabled;
            }, 20));
            // a screen it goes on to comes up within the fade
            Board.Tick(() => !Menu.Showing("PerformNetworkScreen"), 2);
            Board.Tick(() => Settled, 5);
            var shown = Object.FindObjectOfType<PerformNetworkScript>();
            return shown != null ? shown.textLabel.text : null;
        }

        static bool Settled {
            get {
                var nav = Object.FindObjectOfType<UiNavManager>();
                return nav != null && !nav.IsLocked();
            }
        }

        public static string Top {
            get {
                var screens = Object.FindObjectsOfType<UiScreen>();
                return screens.Length == 1 ? screens[0].name : string.Join(",", System.Array.ConvertAll(screens, s => s.name));
            }
        }

        // a click on the shown button of that name: an IMGUI one as the stand-in delivers it, else as the start does
        public static void Click(string name) {
            var imgui = Object.FindObjectsOfType<GuiButton>().FirstOrDefault(b => b.name == name);
            if (imgui != null) {
                Board.Click(imgui);
                Engine.Step();
            } else {
                Menu.Click(name);
            }
        }

        // what the player types into the shown IMGUI field of that name, as the start delivers it
        public static void Type(string name, string text) {
            Assert.Contains(Object.FindObjectsOfType<GuiElement>(), f => f.name == name);
            Host.Program.Deliver("type " + name + " " + text);
        }

        // a click on the shown IMGUI check box of that name, which it answers in the next frame
        public static void Check(string name) {
            Host.Program.Deliver("click " + name);
            Engine.Step();
        }

        // the login screen's answer to a name and password
        public static string LogIn(string name, string password) {
            Type("LoginField", name);
            Type("PasswordField", password);
            return Call("LoginButton");
        }

        // from the main menu's Online to the lobby
        public static void LogIn(string name) {
            Menu.Click("Online");
            Assert.True(To("OnlineLoginScreen"));
            Assert.Null(LogIn(name, "secret"));
            Menu.Click("Online");
            Assert.True(To("OnlineMainMenuUI"));
        }

        // the lobby with its list in
        public static OnlineMainScriptUI Lobby() {
            Assert.True(To("OnlineMainMenuUI"));
            var lobby = Menu.Screen<OnlineMainScriptUI>();
            Assert.True(Board.Tick(() => !lobby.waitLabel.enabled, 10));
            return lobby;
        }

        public static void Player(GameServer server, string name, string password = "secret", bool acceptedTerms = true) {
            var p = server.Store.Register(name, password, name + "@example.com", out var error);
            if (acceptedTerms) {
                server.Store.AcceptTerms(p);
            }
        }
    }
}
