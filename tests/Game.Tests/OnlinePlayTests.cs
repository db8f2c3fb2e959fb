using System.Collections.Generic;
using System.Linq;
using StubServer;
using UnityEngine;
using Xunit;

namespace Game.Tests {
    public class OnlinePlayTests : System.IDisposable {
        // the next test starts from a program without this one's session and sockets
        public void Dispose() {
            Online.End();
        }

        static Dictionary<string, string> Queue(string timing) {
            return new Dictionary<string, string> { { "mmdata", "{\"expansions\":[],\"matchtype\":\"quickmatch\"}" }, { "timing", timing } };
        }

        [Fact]
        public void TwoPlayersArePairedAndPlayAGameToItsEndWithTheMovesCrossingBetweenThem() {
            using var server = GameServer.Start(0);
            Online.Player(server, "Alice");
            Online.Player(server, "Bob");
            PlayerPrefs.DeleteAll();
            Online.LogIn(Online.Start(server), "Alice");

            // Alice joins the queue for a long game and waits
            Online.Lobby().StartGame();
            Assert.True(Online.To("OnlineStartGameMenuUI"));
            Assert.Null(Online.Call(() => Menu.Screen<OnlineStartGameMenuScriptUI>().StartGame(false)));
            Assert.True(Online.To("OnlineMainMenuUI"));
            Assert.Equal(LobbyButtonMode.PleaseWaitMatching, Online.Lobby().rows[0].mode);

            // Bob joins from his device: they are paired, and Alice hears of it in the menu
            var bob = new Opponent(server.BaseUrl, "Bob", "secret");
            var gameId = (int)bob.Json("/queue/join", Queue("async"))["gameid"];
            Assert.True(gameId > 0);
            Assert.True(Board.Tick(() => Object.FindObjectsOfType<GuiAnimatedText>().Any(t => t.Text.Contains("Game found against Bob")), 10));
            bob.Join(gameId);

            var lobby = Online.Lobby();
            lobby.RefreshList();
            Assert.True(Board.Tick(() => lobby.rows[0].mode == LobbyButtonMode.YourTurn, 10));
            lobby.rows[0].OnClick();
            Assert.True(Board.Tick(() => AppUi.Instance != null && AppUi.Instance.game != null, 20));
            Assert.Equal("Alice", Board.Ui.LocalPlayer.name);

            // the moves cross until one of them wins; on Bob's turn the board takes no input
            var waited = false;
            Assert.True(Board.Tick(() => {
                if (Board.Ui.game.IsEnded && bob.Game.IsEnded) {
                    return true;
                }
                if (Board.HumanToMove) {
                    Board.HumanMove();
                } else if (!Board.Ui.IsAnimating && !bob.Game.IsEnded) {
                    bob.Sync();
                    if (bob.MyTurn) {
                        waited |= Object.FindObjectOfType<NetworkWaitInputMode>() != null;
                        bob.Play();
                    }
                }
                return false;
            }, 300));
            Assert.True(waited);
            var game = server.Store.Game(gameId);
            Assert.True(game.IsEnded);
            Assert.Equal(game.WinnerIdx == 1 ? "Alice" : "Bob", Board.Ui.game.players.First(p => p.authority > 0).name);
            Assert.Equal(Board.Ui.game.players.Select(p => p.authority), bob.Game.players.Select(p => p.authority));
        }
    }
}
