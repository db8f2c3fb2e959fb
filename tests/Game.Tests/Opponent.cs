using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using qualenia;
using starrealms.ai;
using UnityEngine;

namespace Game.Tests {
    // The other player of an online game, as a second device plays it through the server's calls: it keeps its
    // own copy of the game, reads the moves the server stores and sends its own, chosen by the hard AI.
    public class Opponent {
        static readonly HttpClient Http = new HttpClient();

        readonly string mUrl;
        public readonly string Name;
        public readonly string Token;
        public int GameId;
        public GameState Game;
        public string RowVersion;
        public int LastMove;

        public Opponent(string url, string name, string password) {
            mUrl = url;
            Name = name;
            var login = JObject.Parse(Call("/account/login", new Dictionary<string, string> { { "name", name }, { "password", password } }).Content.ReadAsStringAsync().Result);
            Token = (string)login["token2"];
        }

        public HttpResponseMessage Call(string path, Dictionary<string, string> form = null) {
            var request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, mUrl + path);
            if (form != null) {
                request.Content = new FormUrlEncodedContent(form);
            }
            if (Token != null) {
                request.Headers.Add("Auth", Token);
            }
            return Http.Send(request);
        }

        public JObject Json(string path, Dictionary<string, string> form = null) {
            return JObject.Parse(Call(path, form).Content.ReadAsStringAsync().Result);
        }

        string Decrypt(HttpResponseMessage reply) {
            var data = (string)JObject.Parse(reply.Content.ReadAsStringAsync().Result)["data"];
            return AesUtils.DecodeAes128String(data, SrConfig.networkKey.Salt(GameId)).Value;
        }

        // the game as the board deals it (BattleboardOnlineHandler), and the moves made so far
        public void Join(int gameId) {
            GameId = gameId;
            var full = JsonConvert.DeserializeObject<SrNetworkListMovesFullReturn>(Decrypt(Call("/game/moves?GameId=" + gameId)));
            var g = full.game;
            Game = new GameState();
            Game.StartGame(GameMode.MultiHost, new[] {
                new InitGamePlayerInfo(g.player1name, g.player1avatar, g.player1cosmetics),
                new InitGamePlayerInfo(g.player2name, g.player2avatar, g.player2cosmetics),
            }, new SelectedExpansions(g.mmdata.expansions), g.gameseed);
            Game.StartGameEvents();
            Game.RetrieveViewActions();
            RowVersion = full.rowversion;
            LastMove = 0;
            Apply(full.moves);
        }

        void Apply(IEnumerable<SrNetworkMoveInfo> moves) {
            foreach (var m in moves.Where(m => m.moveorder > LastMove).OrderBy(m => m.moveorder)) {
                m.movedata.Execute(Game);
                Game.RetrieveViewActions();
                LastMove = m.moveorder;
            }
        }

        // the moves the other player made since the last look
        public void Sync() {
            var poll = JsonConvert.DeserializeObject<SrNetworkListMovesReturn>(Decrypt(Call("/game/poll?GameId=" + GameId + "&MoveOrder=" + (LastMove + 1))));
            Apply(poll.moves);
            RowVersion = poll.rowversion;
        }

        public GamePlayer Me {
            get { return Game.players.First(p => p.name == Name); }
        }

        public bool MyTurn {
            get { return !Game.IsEnded && Game.CurrentPlayer == Me; }
        }

        // one move of the AI's, or the end of the turn
        public HttpStatusCode Play() {
            return Send(Move(Game) ?? new EndTurnMove());
        }

        static ScriptedAi2 sAi;

        // the hard AI's move for the one to move, or null
        static GameMove Move(GameState game) {
            if (sAi == null) {
                sAi = new ScriptedAi2();
                sAi.LoadFromXml(Resources.Load<TextAsset>("ai/hard_ai").text);
            }
            return sAi.RunOnce(new AiRunContext(sAi, game.CurrentPlayer, game));
        }

        // as the AI plays, but the turn ends where it would attack the other player: a game that goes on
        public static GameMove Peaceful(GameState game) {
            var move = Move(game);
            var attack = move as AttackCardMove;
            return move == null || attack != null && attack.GameCardId == -1 ? new EndTurnMove() : move;
        }

        // the two are paired from the queue into a new long game: the first, who waited, moves first
        public static int Pair(Opponent first, Opponent second) {
            var queue = new Dictionary<string, string> { { "mmdata", "{\"expansions\":[]}" }, { "timing", "async" } };
            first.Call("/queue/join", queue);
            return (int)second.Json("/queue/join", queue)["gameid"];
        }

        public HttpStatusCode Concede() {
            return Send(new ConcedeMove(Me.PlayerId));
        }

        // makes a move on this copy and sends it as the board does (NetworkBattleBoard.SendMove, SrSender);
        // a refused move leaves this copy behind the server's: Join again
        public HttpStatusCode Send(GameMove move, string rowVersion = null) {
            move.Execute(Game);
            Game.RetrieveViewActions();
            var message = new SrSendNetworkMessage {
                GameId = GameId,
                MoveData = move,
                MoveType = move is ConcedeMove ? (Me.PlayerId == 0 ? SrNetworkMessageMoveType.GameCompleteP2Wins : SrNetworkMessageMoveType.GameCompleteP1Wins)
                    : Game.IsEnded
                    ? (Game.CurrentPlayer.PlayerId == 0 ? SrNetworkMessageMoveType.GameCompleteP1Wins : SrNetworkMessageMoveType.GameCompleteP2Wins)
                    : (Game.CurrentPlayer.PlayerId == 0 ? SrNetworkMessageMoveType.Player1 : SrNetworkMessageMoveType.Player2),
                RowVersion = rowVersion ?? RowVersion,
                MessageSequenceNum = LastMove + 1,
                ClientData = new SrSendClientData { p1auth = Game.players[0].authority, p1name = Game.players[0].name, p2auth = Game.players[1].authority, p2name = Game.players[1].name },
            };
            var data = AesUtils.EncodeAesString(SrConfig.networkKey.Salt(GameId), JsonConvert.SerializeObject(message)).ToString();
            var reply = Call("/game/send", new Dictionary<string, string> { { "Data", data }, { "GameId", GameId.ToString() } });
            if (reply.StatusCode == HttpStatusCode.OK) {
                var sent = JsonConvert.DeserializeObject<SrNetworkSingleMoveReturn>(Decrypt(reply));
                RowVersion = sent.rowversion;
                LastMove = sent.moveorder;
            }
            return reply.StatusCode;
        }
    }
}
