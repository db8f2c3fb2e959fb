/*
 * Drives the game client through online play against a stub server that each test starts for
 * itself, with scripted clicks and frame steps. Each test registers its players, clears
 * PlayerPrefs, starts the client and logs Alice in. It then steps frames with Board.Tick until a
 * condition holds or the tick budget runs out. Opponent objects act as the other devices. They log
 * in, queue, challenge, poll and send moves over the server's HTTP calls, so every move Alice's
 * board sees has crossed the server. xUnit builds a new instance for each test and calls Dispose
 * after it, so Online.End runs between tests whether a test passed or failed.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using StubServer;
using UnityEngine;
using Xunit;

namespace Game.Tests {
    public class OnlinePlayTests : System.IDisposable {
        // the next test starts from a program without this one's session and sockets
        public void Dispose() {
            Online.End();
        }

        /// <summary>
        /// Builds the form for /queue/join: match data with no expansions and a quickmatch type,
        /// plus the timing the caller gives; the tests here pass "async".
        /// </summary>
        static Dictionary<string, string> Queue(string timing) {
            return new Dictionary<string, string> { { "mmdata", "{\"expansions\":[],\"matchtype\":\"quickmatch\"}" }, { "timing", timing } };
        }

        [Fact]
        public void TwoPlayersArePairedAndPlayAGameToItsEndWithTheMovesCrossingBetweenThem() {
            // Each test has its own server, disposed by the using declaration when the method
            // returns, so no stored games or players leak between tests.
            using var server = GameServer.Start(0);
            Online.Player(server, "Alice");
            Online.Player(server, "Bob");
            // Clears what the client keeps in PlayerPrefs, so nothing an earlier test stored
            // changes this test's login or menus.
            PlayerPrefs.DeleteAll();
            Online.Start(server);
            Online.LogIn("Alice");

            // Alice joins the queue for a long game and waits
            Online.Lobby();
            Online.Click("StartGame");
            Assert.True(Online.To("OnlineStartGameMenuUI"));
            Assert.Null(Online.Call("StartGame"));
            Assert.True(Online.To("OnlineMainMenuUI"));
            // Alice is still unpaired, so the lobby's first row is her queued match, waiting.
            Assert.Equal(LobbyButtonMode.PleaseWaitMatching, Online.Lobby().rows[0].mode);

            // Bob joins from his device: they are paired, and Alice hears of it in the menu
            var bob = new Opponent(server.BaseUrl, "Bob", "secret");
            // Alice is already in the queue, so Bob's join pairs them at once and the reply
            // carries the new game's id.
            var gameId = (int)bob.Json("/queue/join", Queue("async"))["gameid"];
            Assert.True(gameId > 0);
            Assert.True(Board.Tick(() => Object.FindObjectsOfType<GuiAnimatedText>().Any(t => t.Text.Contains("Game found against Bob")), 10));
            // Join downloads the game, deals it again from its seed, names and expansions, and
            // applies the moves stored so far, so Bob's copy matches the board's.
            bob.Join(gameId);

            // The lobby is fetched before Refresh so the predicate below watches this instance's
            // rows as they are reloaded.
            var lobby = Online.Lobby();
            Online.Click("Refresh");
            // Alice queued first, so she moves first and her row turns to YourTurn.
            Assert.True(Board.Tick(() => lobby.rows[0].mode == LobbyButtonMode.YourTurn, 10));
            Menu.Click("vs Bob");
            Assert.True(Board.Tick(() => AppUi.Instance != null && AppUi.Instance.game != null, 20));
            Assert.Equal("Alice", Board.Ui.LocalPlayer.name);

            // a shorter game: both copies start low
            Board.Settle();
            // Both copies must get the same starting authority. The two copies replay the same
            // moves, and changing only one would make them drift apart and fail the check at the
            // end.
            Board.Arrange(g => g.players.ToList().ForEach(p => g.SetAuthority(p, 15)));
            bob.Game.players.ToList().ForEach(p => bob.Game.SetAuthority(p, 15));

            // the moves cross until one of them wins; on Bob's turn the board takes no input
            var waited = false;
            var nextSync = 0f;
            Assert.True(Board.Tick(() => {
                // The loop ends only when both copies have ended. When Alice makes the winning
                // move, Bob's copy learns of it only through a later Sync.
                if (Board.Ui.game.IsEnded && bob.Game.IsEnded) {
                    return true;
                }
                if (Board.HumanToMove) {
                    Board.HumanMove();
                } else if (!Board.Ui.IsAnimating && !bob.Game.IsEnded) {
                    // Bob looks for Alice's moves twice a second, as a device would, not every frame
                    if (!bob.MyTurn && Time.time >= nextSync) {
                        // Sync polls from LastMove + 1 and applies only the newer moves in move
                        // order, then keeps the new row version for Bob's next send.
                        bob.Sync();
                        nextSync = Time.time + 0.5f;
                    }
                    if (bob.MyTurn) {
                        waited |= Object.FindObjectOfType<NetworkWaitInputMode>() != null;
                        // Play sends the AI's move, or an end of turn when the AI has none. MyTurn
                        // is read again every frame, so Bob makes one move per frame until the
                        // turn passes back.
                        bob.Play();
                    }
                }
                return false;
            }, 300));
            Assert.True(waited);
            var game = server.Store.Game(gameId);
            Assert.True(game.IsEnded);
            // The player whose authority stays above zero is the winner. If the server stores
            // WinnerIdx 1, that survivor must be Alice, who queued first; otherwise it must be
            // Bob.
            Assert.Equal(game.WinnerIdx == 1 ? "Alice" : "Bob", Board.Ui.game.players.First(p => p.authority > 0).name);
            // Equal authorities for each player on both copies show that every move crossed in
            // both directions.
            Assert.Equal(Board.Ui.game.players.Select(p => p.authority), bob.Game.players.Select(p => p.authority));
        }

        /// <summary>
        /// First throws when no row has that label, which fails the test at this point instead of
        /// at a later click.
        /// </summary>
        static LobbyButtonUI Row(string label) {
            return Online.Lobby().rows.First(r => r.middleLabel.text == label);
        }

        // a click on the lobby's row with that label, as the start delivers it, once the list is in
        static void ClickRow(string label) {
            // Looking the row up first fails fast if the lobby's list has not loaded the row yet.
            Row(label);
            Menu.Click(label);
        }

        static void ToChallenge() {
            Online.Lobby();
            Online.Click("Challenge");
            Assert.True(Online.To("OnlineStartChallengeScreenUI"));
        }

        // the lobby's row of the game against that player opens the game on the board, its websocket connected
        static AppUi Open(string opponent) {
            ClickRow("vs " + opponent);
            // Waits for the board to hold the game against that opponent and to finish its opening
            // animation, so later presses reach a board that takes input.
            Assert.True(Board.Tick(() => AppUi.Instance != null && AppUi.Instance.game != null && Board.Ui.RemotePlayer.name == opponent && !Board.Ui.IsAnimating, 30));
            // Moves are only exchanged once the game socket's receiver reports Ready, so the test
            // waits for that before returning.
            Assert.True(Board.Tick(() => ((SrReceiver)NetworkBattleBoard.Instance.networkManager.receiver).Status == com.belvaro.rtnetwork.NetworkStatus.Ready, 10));
            // Returns that AppUi instance, so a caller can tell a reloaded board by comparing it
            // with AppUi.Instance.
            return Board.Ui;
        }

        /// <summary>
        /// Form for /challenge/start. Its match data has no expansions and, unlike Queue, no match
        /// type.
        /// </summary>
        static Dictionary<string, string> Challenge(string opponent) {
            return new Dictionary<string, string> { { "opponent", opponent }, { "mmdata", "{\"expansions\":[]}" } };
        }

        [Fact]
        public void AChallengeIsStartedAndCancelledOneRejectedAndOneAccepted() {
            using var server = GameServer.Start(0);
            Online.Player(server, "Alice");
            Online.Player(server, "Bob");
            Online.Player(server, "Carol");
            var bob = new Opponent(server.BaseUrl, "Bob", "secret");
            var carol = new Opponent(server.BaseUrl, "Carol", "secret");
            PlayerPrefs.DeleteAll();
            Online.Start(server);
            Online.LogIn("Alice");

            // Alice challenges Bob, then cancels it from the lobby; Bob sees it cancelled
            ToChallenge();
            Menu.Screen<OnlineStartChallengeScreenUI>().playerField.text = "Bob";
            Assert.Null(Online.Call("StartChallenge"));
            // The challenge Alice just sent shows as an inactive row, with its badge label turned
            // off.
            Assert.Equal(LobbyButtonMode.ChallengeInactive, Row("To Bob").mode);
            Assert.False(Row("To Bob").leftBadgeLabel.enabled);
            ClickRow("To Bob");
            Assert.Null(Online.Call("CancelButton"));
            // Bob has no other challenge, so index 0 is Alice's, and the server now lists it as
            // cancelled.
            Assert.Equal("cancelled", (string)bob.Json("/lobby/listactivity")["challenges"][0]["status"]);

            // Carol's challenge is rejected, Bob's accepted: the game shows, the challenger to move
            carol.Json("/challenge/start", Challenge("Alice"));
            bob.Json("/challenge/start", Challenge("Alice"));
            Online.Lobby();
            // The two challenges came in from other devices, so the lobby must reload before their
            // rows exist.
            Online.Click("Refresh");
            ClickRow("From Carol");
            Assert.True(Online.To("OnlineAcceptChallengeScreenUI"));
            Assert.Equal("Carol", Menu.Screen<OnlineAcceptChallengeScreenUI>().challengerLabel.text);
            Assert.Null(Online.Call("Reject"));
            Assert.Equal("rejected", (string)carol.Json("/lobby/listactivity")["challenges"][0]["status"]);
            ClickRow("From Bob");
            Assert.True(Online.To("OnlineAcceptChallengeScreenUI"));
            Assert.Null(Online.Call("Accept"));
            // Accepting turns the row into a game against Bob, on his turn, because the challenger
            // moves first.
            Assert.Equal(LobbyButtonMode.TheirTurn, Row("vs Bob").mode);
            Assert.Equal(1, Online.Lobby().rows.Count(r => r.buttonUI.activeSelf));
        }

        [Fact]
        public void AChallengeIsToldInTheLobbyByAToastThatShowsItsTimeAndGoes() {
            using var server = GameServer.Start(0);
            Online.Player(server, "Alice");
            Online.Player(server, "Bob");
            PlayerPrefs.DeleteAll();
            Online.Start(server);
            Online.LogIn("Alice");
            Online.Lobby();
            // ExceptionsIn collects what the block throws. Drawing the toast must throw nothing.
            Assert.Empty(Board.ExceptionsIn(() => {
                new Opponent(server.BaseUrl, "Bob", "secret").Json("/challenge/start", Challenge("Alice"));
                GuiAnimatedText toast = null;
                // The predicate stores the toast it finds, so the later checks follow that same
                // object.
                Assert.True(Board.Tick(() => (toast = Object.FindObjectsOfType<GuiAnimatedText>().FirstOrDefault(t => t.Text == "Bob has challenged you!")) != null, 10));
                // its first frame draws it in its first phase's colour
                Engine.Step();
                Assert.Equal(Color.white, GUI.color);
                // Unity's overloaded == reports a destroyed object as null, so this waits until
                // the toast has removed itself.
                Assert.True(Board.Tick(() => toast == null, 10));
            }));
        }

        [Fact]
        public void AFriendIsAddedListedAndRemovedOnTheChallengeScreen() {
            using var server = GameServer.Start(0);
            Online.Player(server, "Alice");
            Online.Player(server, "Bob");
            PlayerPrefs.DeleteAll();
            Online.Start(server);
            Online.LogIn("Alice");
            ToChallenge();
            var screen = Menu.Screen<OnlineStartChallengeScreenUI>();
            var row = screen.friendsListUIItems[0];
            // A hidden challenge button on the first friends row means the list has loaded and is
            // empty.
            Assert.True(Board.Tick(() => !row.challengeBtn.activeSelf, 10));

            screen.playerField.text = "Bob";
            Online.Click("AddFriend");
            Assert.Equal("Add Bob to your favorites?", screen.addFriendPopup.descriptionLabel.text);
            Online.Click("Yes");
            Assert.True(Board.Tick(() => row.playerName.text == "Bob" && row.challengeBtn.activeSelf, 10));
            Assert.Equal("Player added to favorites!", screen.addFriendError.text);
            // Once Bob is a favorite, the Add button stays disabled for the name still in the
            // field.
            Assert.False(screen.addFriendBtn.interactable);

            Online.Click("Friends");
            Online.Click("Delete");
            Online.Click("Yes");
            Assert.True(Board.Tick(() => !row.challengeBtn.activeSelf, 10));
            // The removal is checked on the server's stored player, not only on the screen.
            Assert.Empty(server.Store.FindPlayer("Alice").Friends);
        }

        [Fact]
        public void AMoveMadeStaleOnAnotherDeviceIsRefusedAndTheBoardReloadsTheGame() {
            using var server = GameServer.Start(0);
            Online.Player(server, "Alice");
            Online.Player(server, "Bob");
            // A second login as Alice stands for her other device, holding its own row version.
            var other = new Opponent(server.BaseUrl, "Alice", "secret");
            // Alice's other device queues first, so Alice moves first and either of her devices
            // may play.
            var gameId = Opponent.Pair(other, new Opponent(server.BaseUrl, "Bob", "secret"));
            PlayerPrefs.DeleteAll();
            Online.Start(server);
            Online.LogIn("Alice");
            var board = Open("Bob");

            // Alice plays on her other device; the board's move, made before it heard, is out of sync
            other.Join(gameId);
            // The other device's move is stored first, as move 1, and moves the server's row
            // version on.
            Assert.Equal(HttpStatusCode.OK, other.Play());
            // The board sends its move without having heard of move 1, so the server is expected
            // to refuse it.
            Board.HumanMove();
            // Reloading gives a new AppUi, so the test waits for an instance other than board,
            // with Alice to move again.
            Assert.True(Board.Tick(() => AppUi.Instance != null && AppUi.Instance != board && AppUi.Instance.game != null && Board.HumanToMove, 30));
            // Only the other device's move is stored; the refused one added nothing.
            Assert.Equal(1, server.Store.Game(gameId).LastMoveOrder);
            // After the reload, the board's Alice has played exactly what the other device played,
            // in the same order.
            Assert.Equal(other.Me.Played.Select(c => c.def.name), Board.Ui.LocalPlayer.Played.Select(c => c.def.name));
        }

        [Fact]
        public void TheInGameMenuShowsTheOpponentAndTheOpponentsConcessionEndsTheGameOnTheBoardAndInTheLobby() {
            using var server = GameServer.Start(0);
            Online.Player(server, "Alice");
            Online.Player(server, "Bob");
            var bob = new Opponent(server.BaseUrl, "Bob", "secret");
            bob.Join(Opponent.Pair(new Opponent(server.BaseUrl, "Alice", "secret"), bob));
            PlayerPrefs.DeleteAll();
            Online.Start(server);
            Online.LogIn("Alice");
            Open("Bob");
            Board.Press("MenuButton");
            var menu = GameMenuUI.Find();
            // The in-game menu fills the opponent's line after a lookup, so the test waits for the
            // text.
            Assert.True(Board.Tick(() => menu.OnlineLabel.text == "Bob, level 1: 0 wins, 0 losses", 10));
            Board.Press("GameMenu/Menu/Close");

            // Concede sends a game-complete message naming the other player as the winner. For
            // example, if Bob's PlayerId is 1, the message is GameCompleteP1Wins.
            Assert.Equal(HttpStatusCode.OK, bob.Concede());
            Assert.True(Board.Tick(() => Board.Ui.game.IsEnded, 20));
            Assert.Equal("Alice", Board.Ui.game.Winner.name);

            // the ended game, opened again from the lobby, ends the same
            Menu.Click("Leave");
            Assert.True(Menu.To("MainMenu"));
            Menu.Click("Online");
            // Back in the lobby, the ended game's row reads YouWon for Alice.
            Assert.Equal(LobbyButtonMode.YouWon, Row("vs Bob").mode);
            ClickRow("vs Bob");
            // Replay opens the ended game again, and it must load as ended, with the same winner.
            Online.Click("Replay");
            Assert.True(Board.Tick(() => AppUi.Instance != null && AppUi.Instance.game != null && Board.Ui.game.IsEnded, 30));
            Assert.Equal("Alice", Board.Ui.game.Winner.name);
        }

        [Fact]
        public void AnOnlineGameResumesFromTheLobbyAfterARestart() {
            using var server = GameServer.Start(0);
            Online.Player(server, "Alice");
            Online.Player(server, "Bob");
            var gameId = Opponent.Pair(new Opponent(server.BaseUrl, "Alice", "secret"), new Opponent(server.BaseUrl, "Bob", "secret"));
            PlayerPrefs.DeleteAll();
            Online.Start(server);
            Online.LogIn("Alice");
            Open("Bob");
            Board.HumanMove();
            // IsAllSent makes sure the move reached the server before the client restarts. Without
            // it, the restart could drop the move.
            Assert.True(Board.Tick(() => NetworkBattleBoard.Instance.networkManager.IsAllSent && Board.HumanToMove, 20));
            var cards = Cards(Board.Ui.LocalPlayer);

            // Starting again without Online.End restarts the client in place while the server
            // keeps the game.
            Online.Start(server);
            Online.LogIn("Alice");
            Open("Bob");
            // The resumed board shows the same hand and played cards, and the server still holds
            // one move.
            Assert.Equal(cards, Cards(Board.Ui.LocalPlayer));
            Assert.Equal(1, server.Store.Game(gameId).LastMoveOrder);
        }

        [Fact]
        public void ALongGameIsLeftForTheMainMenuAtOnce() {
            using var server = GameServer.Start(0);
            Online.Player(server, "Alice");
            Online.Player(server, "Bob");
            var bob = new Opponent(server.BaseUrl, "Bob", "secret");
            bob.Join(Opponent.Pair(new Opponent(server.BaseUrl, "Alice", "secret"), bob));
            PlayerPrefs.DeleteAll();
            Online.Start(server);
            Online.LogIn("Alice");
            var board = Open("Bob");

            // 94 turns of a game that goes on: each plays and buys, and ends the turn instead of attacking
            var nextSync = 0f;
            Assert.True(Board.Tick(() => {
                // At turn 94 the loop stops, but only once the board is not animating, so Leave is
                // timed from a still board.
                if (board.game.Tracker.Turn >= 94) {
                    return !board.IsAnimating;
                }
                if (Board.HumanToMove) {
                    var move = Opponent.Peaceful(board.game);
                    if (move is EndTurnMove) {
                        // An end of turn goes through the board's own EndTurn. Other moves go
                        // straight to the game controller.
                        board.EndTurn();
                    } else {
                        board.gameController.ExecuteMove(move);
                    }
                } else if (!board.IsAnimating) {
                    if (!bob.MyTurn && Time.time >= nextSync) {
                        bob.Sync();
                        nextSync = Time.time + 0.5f;
                    }
                    if (bob.MyTurn) {
                        // Send uses Bob's own row version, which his Sync and earlier sends keep
                        // current.
                        bob.Send(Opponent.Peaceful(bob.Game));
                    }
                }
                return false;
            }, 300));

            var clock = Stopwatch.StartNew();
            Menu.Click("Leave");
            Assert.True(Menu.To("MainMenu"));
            // Leaving a game this long must reach the main menu within two seconds.
            Assert.InRange(clock.Elapsed.TotalSeconds, 0, 2);
        }

        /// <summary>
        /// Hand names come first, then played names, so a card that moved from hand to play changes
        /// the string.
        /// </summary>
        static string Cards(GamePlayer p) {
            return string.Join(",", p.Hand.Concat(p.Played).Select(c => c.def.name));
        }

        [Fact]
        public void NextGameLeavesAGameOnTheOpponentsTurnForOneOnThePlayers() {
            using var server = GameServer.Start(0);
            Online.Player(server, "Alice");
            Online.Player(server, "Bob");
            Online.Player(server, "Carol");
            var alice = new Opponent(server.BaseUrl, "Alice", "secret");
            Opponent.Pair(alice, new Opponent(server.BaseUrl, "Bob", "secret"));
            // Alice queues first in both pairings, so she moves first against Bob and against
            // Carol.
            Opponent.Pair(alice, new Opponent(server.BaseUrl, "Carol", "secret"));
            PlayerPrefs.DeleteAll();
            Online.Start(server);
            Online.LogIn("Alice");
            Open("Bob");

            Board.Press("PlayAll");
            // After Alice plays all and ends her turn, the Bob game is on his turn, which makes
            // the Next Game button worth offering.
            Board.Press("EndTurn");
            var next = Object.FindObjectOfType<NextGameButtonScript>();
            Assert.True(Board.Tick(() => next.actualButton.activeInHierarchy, 10));
            Menu.Click("NextGame/Next");
            // Next Game must open the game against Carol, where Alice is to move.
            Assert.True(Board.Tick(() => AppUi.Instance != null && AppUi.Instance.game != null && Board.Ui.RemotePlayer.name == "Carol", 30));
        }

        [Fact]
        public void AGameWaitingToStartIsSubtitledByItsTurnAndARejectedChallengeAsRejected() {
            // Sets the name the subtitles compare against. No server is needed for this test.
            OnlineInfoManager.Instance.PlayerName = "Alice";
            // a game Bob is to start
            var waiting = new GameItem { Status = "waitstart", p1 = "Alice", p2 = "Bob", CurrentPlayer = 2 };
            // CurrentPlayer 2 means p2, so the subtitle names Bob's turn.
            Assert.Equal("Bob's Turn", waiting.Subtitle);
            // as the lobby's list gives a challenge that the opponent rejected
            var rejected = new MenuGameItem(new Newtonsoft.Json.Linq.JObject {
                ["challengeid"] = 1, ["challengername"] = "Alice", ["opponentname"] = "Bob",
                ["status"] = "rejected", ["statusdescription"] = "rejected", ["mmdata"] = "{\"expansions\":[]}" });
            // A rejected challenge read from the lobby's JSON gets its own subtitle.
            Assert.Equal("Challenge Rejected", rejected.Subtitle);
        }

        [Fact]
        public void TheArenaWaitIsLeftForTheLobbyAndStartsTheLeagueGameThatPairsThePlayer() {
            using var server = GameServer.Start(0);
            Online.Player(server, "Alice");
            Online.Player(server, "Bob");
            PlayerPrefs.DeleteAll();
            Online.Start(server);
            Online.LogIn("Alice");

            // the arena's page enters its queue and sends the player to wait
            Online.Lobby();
            Online.Click("Leagues");
            Assert.True(Online.To("RaidWaitScreenUI"));
            // the wait took the page's place: leaving the queue goes back to the lobby
            Online.Click("Back");
            // Yes confirms leaving the queue. Back then lands on the lobby, not on the arena's
            // page.
            Online.Click("Yes");
            Assert.True(Online.To("OnlineMainMenuUI"));
            Online.Click("Leagues");
            Assert.True(Online.To("RaidWaitScreenUI"));
            // Call with no form sends a GET, so Bob joins the arena with no body and is paired
            // with the waiting Alice.
            new Opponent(server.BaseUrl, "Bob", "secret").Call("/arena/join");
            Assert.True(Board.Tick(() => AppUi.Instance != null && AppUi.Instance.game != null, 30));
            // The game the pairing starts must be a raid game, against Bob.
            Assert.True(Board.Ui.game.IsRaidGame);
            Assert.Equal("Bob", Board.Ui.RemotePlayer.name);
        }

        // the notification socket of a player the server knows
        static string SocketUrl(GameServer server, string name) {
            // Builds the socket address from the HTTP base by switching the scheme to ws and
            // appending the token from a fresh login, which the Opponent constructor performs.
            return server.BaseUrl.Replace("http://", "ws://") + "/notifications?token=" + new Opponent(server.BaseUrl, name, "secret").Token;
        }

        // a socket connected again while open, as to switch servers: the old socket's close leaves the new one open
        static void AssertConnectedAgainStaysOpen(System.Action<string> connect, System.Func<int> opened, System.Func<int> closed) {
            // The helper starts its own server, so each socket class gets a fresh one.
            using var server = GameServer.Start(0);
            Online.Player(server, "Alice");
            var url = SocketUrl(server, "Alice");
            connect(url);
            Assert.True(Board.Tick(() => opened() == 1, 10));
            connect(url);
            // The second connect must raise a second open event for the new socket.
            Assert.True(Board.Tick(() => opened() == 2, 10));
            // The result is ignored on purpose. This only gives a close event up to that many
            // ticks to arrive, and the next line requires that none did.
            Board.Tick(() => closed() > 0, 3);
            Assert.Equal(0, closed());
        }

        [Fact]
        public void TheGameWebsocketConnectedAgainKeepsItsNewSocketOpen() {
            // The game's socket class is checked here; the counters are captured by the event
            // handlers below.
            var ws = new GameObject("Receiver").AddComponent<com.belvaro.rtnetwork.WebSocketUnity>();
            int opened = 0, closed = 0;
            ws.onOpenEvent += (sender, e) => opened++;
            ws.onCloseEvent += (sender, e) => closed++;
            AssertConnectedAgainStaysOpen(url => ws.Connect(url), () => opened, () => closed);
        }

        [Fact]
        public void TheNotificationsWebsocketConnectedAgainKeepsItsNewSocketOpen() {
            // The same check for the notifications' socket class, which lives in another
            // namespace.
            var ws = new GameObject("Notifications").AddComponent<qualenia.websockets.WebSocketUnity>();
            int opened = 0, closed = 0;
            ws.onOpenEvent += (sender, e) => opened++;
            ws.onCloseEvent += (sender, e) => closed++;
            AssertConnectedAgainStaysOpen(url => ws.Connect(url), () => opened, () => closed);
        }

        // the arena's socket: an observer that takes only the first message leaves that message to the others
        [Fact]
        public void AnArenaSocketObserverThatStopsAtItsFirstMessageLeavesItToTheOthers() {
            using var server = GameServer.Start(0);
            Online.Player(server, "Alice");
            Online.Player(server, "Bob");
            var ws = new GameObject("RaidRadar").AddComponent<RtWebsocket2>();
            ws.url = SocketUrl(server, "Alice");
            System.IDisposable first = null;
            // first is declared before the lambda, so the handler can dispose its own subscription
            // while handling the first message.
            first = ws.Subscribe(System.Reactive.Observer.Create<string>(m => first.Dispose()));
            var received = new List<string>();
            ws.Subscribe(System.Reactive.Observer.Create<string>(received.Add));
            ws.Connect();
            // Waiting for the connection before queueing makes sure the pairing message is not
            // sent before the socket can receive it.
            Assert.True(Board.Tick(() => ws.IsConnected, 10));

            new Opponent(server.BaseUrl, "Alice", "secret").Json("/queue/join", Queue("async"));
            // Bob's join pairs him with the waiting Alice, so Alice's socket gets the match
            // notice.
            new Opponent(server.BaseUrl, "Bob", "secret").Json("/queue/join", Queue("async"));
            // The remaining observer must get the message even though the first one unsubscribed
            // while handling it.
            Assert.True(Board.Tick(() => received.Count == 1, 10));
            Assert.Contains("Game found against Bob", received[0]);
        }
    }
}
