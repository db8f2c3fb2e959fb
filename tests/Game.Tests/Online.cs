using System;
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

        public static void End() {
            Engine.Reset();
            Environment.SetEnvironmentVariable(Host.MainMenu.ServerSetting, null);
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

        // from the main menu's Online to the lobby
        public static void LogIn(MainMenuScreen main, string name) {
            main.StartOnline();
            Assert.True(To("OnlineLoginScreen"));
            Assert.Null(Call(() => Menu.Screen<OnlineLoginScript>().Login(name, "secret")));
            Menu.Screen<MainMenuScreen>().StartOnline();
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
