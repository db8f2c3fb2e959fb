using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests {
    public class StoreTests {
        static WwwCallSettings Settings(StubServer.GameServer server) {
            var settings = ScriptableObject.CreateInstance<WwwCallSettings>();
            settings.ServerUrl = server.BaseUrl;
            return settings;
        }

        static bool OwnsAnything() {
            return Enum.GetValues(typeof(PackageNames)).Cast<PackageNames>().Any(p => p != PackageNames.None && Registration.Instance.IsPurchase(p));
        }

        [Fact]
        public void TheSteamPurchaseIsRefusedAndTheScreenComesBack() {
            using (var server = StubServer.GameServer.Start(0)) {
                Engine.Reset();
                Host.Program.Register();
                var events = new GameObject("EventSystem").AddComponent<EventSystem>();
                var go = new GameObject("SteamIapButton");
                var button = go.AddComponent<SteamIapButton>();
                button.callSettings = Settings(server);
                button.InitTxnUrl = server.BaseUrl + "/Steam/InitTxn";
                button.UiBlocker = new GameObject("UiBlocker");
                button.UiBlocker.SetActive(false);
                button.SteamMessage = new GameObject("SteamMessage").AddComponent<TextMeshProUGUI>();
                button.OkButton = new GameObject("OkButton").AddComponent<Button>();
                Engine.Step();

                button.StartPurchase();
                Assert.True(button.UiBlocker.activeSelf);
                Assert.False(events.enabled);
                Assert.False(button.OkButton.gameObject.activeSelf);
                Assert.True(Board.Tick(() => button.OkButton.gameObject.activeSelf, 20));

                Assert.Equal("400 Bad Request", button.SteamMessage.text);
                Assert.True(events.enabled);
                Assert.False(OwnsAnything());
            }
        }
    }
}
