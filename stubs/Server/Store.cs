// The stand-in game server's memory: accounts, lobby, matchmaking, games and their moves.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace StubServer {
    // Everything the server knows, in memory. Every public method takes the one lock.
    public class Store {
        public const int RealtimeBankSeconds = 300;
        public const int BaseActionTime = 3;
        public const int WinsPerLevel = 5;
        static readonly TimeSpan ClosedChallengeShown = TimeSpan.FromDays(1);
        const int FinishedGamesShown = 20;

        static readonly (string name, int level)[] LevelAvatars = {
            ("Explorer", 2), ("Imperial Fighter", 4), ("Battle Pod", 6), ("Missile Bot", 8), ("Corvette", 10),
            ("Ram", 12), ("Battle Station", 14), ("Trading Post", 16), ("Imperial Frigate", 18), ("Blob Wheel", 20),
            ("Embassy Yacht", 22), ("Survey Ship", 24), ("Blob Destroyer", 26), ("Recycling Station", 28),
            ("Space Station", 30), ("Stealth Needle", 32), ("Patrol Mech", 34), ("Barter World", 36), ("Freighter", 38),
            ("Imperial Trader", 40), ("Battlecruiser", 50), ("Construction Hauler", 60), ("Peacekeeper", 75), ("Leviathan", 99),
        };
        static readonly (string name, int games)[] GamesAvatars = {
            ("Federation Shuttle", 50), ("Trade Bot", 100), ("Trade Pod", 200), ("Trade Escort", 500),
            ("Battle Mech", 1000), ("War World", 2500), ("Defense Center", 5000), ("Stealth Tower", 10000),
        };
        static readonly (string name, int stars)[] TrophyAvatars = {
            ("Star Barge", 3), ("Convoy Bot", 10), ("Bioformer", 20), ("Central Station", 35), ("Mech Cruiser", 60), ("Imperial Palace", 100),
        };

        readonly object mLock = new object();
        readonly SocketHub mHub;
        readonly List<Player> mPlayers = new List<Player>();
        readonly Dictionary<string, Session> mSessions = new Dictionary<string, Session>();
        readonly List<QueueEntry> mQueue = new List<QueueEntry>();
        readonly Dictionary<int, int> mMatchedQueues = new Dictionary<int, int>();
        readonly List<Challenge> mChallenges = new List<Challenge>();
        readonly List<Game> mGames = new List<Game>();
        int mNextQueueId = 1;
        int mNextChallengeId = 1;

        public Store(SocketHub hub) {
            mHub = hub;
        }

        public static string NewToken() {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
        }

        static string NewRowVersion() {
            return Convert.ToBase64String(RandomNumberGenerator.GetBytes(8));
        }

        static byte[] Hash(string password, byte[] salt) {
            return Rfc2898DeriveBytes.Pbkdf2(password ?? string.Empty, salt, 10000, HashAlgorithmName.SHA256, 32);
        }

        // ---------------------------------------------------------------- accounts

        Player ByName(string name) {
            return mPlayers.FirstOrDefault(p => string.Equals(p.Name, name?.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        Player ById(int id) {
            return id >= 1 && id <= mPlayers.Count ? mPlayers[id - 1] : null;
        }

        public Player FindPlayer(string name) {
            lock (mLock) {
                return ByName(name);
            }
        }

        public Player Register(string name, string password, string email, out string error) {
            name = name?.Trim() ?? string.Empty;
            error = null;
            if (name.Length < 3 || name.Length > 12) {
                error = "The name must have 3 to 12 characters.";
                return null;
            }
            if (string.IsNullOrEmpty(password)) {
                error = "A password is required.";
                return null;
            }
            lock (mLock) {
                if (ByName(name) != null) {
                    error = "The name " + name + " is taken.";
                    return null;
                }
                var salt = RandomNumberGenerator.GetBytes(16);
                var p = new Player {
                    Id = mPlayers.Count + 1,
                    Name = name,
                    Email = string.IsNullOrWhiteSpace(email) ? null : email.Trim(),
                    PasswordSalt = salt,
                    PasswordHash = Hash(password, salt),
                };
                mPlayers.Add(p);
                return p;
            }
        }

        public Player CheckPassword(string name, string password) {
            Player p;
            lock (mLock) {
                p = ByName(name);
            }
            if (p == null || password == null) {
                return null;
            }
            return CryptographicOperations.FixedTimeEquals(Hash(password, p.PasswordSalt), p.PasswordHash) ? p : null;
        }

        public void SetPassword(Player p, string password) {
            var salt = RandomNumberGenerator.GetBytes(16);
            var hash = Hash(password, salt);
            lock (mLock) {
                p.PasswordSalt = salt;
                p.PasswordHash = hash;
            }
        }

        public Session NewSession(Player p) {
            lock (mLock) {
                var s = new Session { PlayerId = p.Id, Token1 = NewToken(), Token2 = NewToken() };
                mSessions[s.Token1] = s;
                mSessions[s.Token2] = s;
                return s;
            }
        }

        public Player PlayerByToken(string token) {
            if (string.IsNullOrEmpty(token)) {
                return null;
            }
            lock (mLock) {
                return mSessions.TryGetValue(token, out var s) ? ById(s.PlayerId) : null;
            }
        }

        public void Logout(string token) {
            lock (mLock) {
                if (token != null && mSessions.TryGetValue(token, out var s)) {
                    mSessions.Remove(s.Token1);
                    mSessions.Remove(s.Token2);
                }
            }
        }

        public Player BySteamId(string steamId) {
            if (string.IsNullOrEmpty(steamId)) {
                return null;
            }
            lock (mLock) {
                return mPlayers.FirstOrDefault(p => p.SteamId == steamId);
            }
        }

        public void LinkSteam(Player p, string steamId) {
            if (string.IsNullOrEmpty(steamId)) {
                return;
            }
            lock (mLock) {
                foreach (var other in mPlayers.Where(o => o.SteamId == steamId)) {
                    other.SteamId = null;
                }
                p.SteamId = steamId;
            }
        }

        public string SyncData(Player p) {
            lock (mLock) {
                return p.SyncData ?? "{}";
            }
        }

        public void SetSyncData(Player p, string data) {
            lock (mLock) {
                p.SyncData = data;
            }
        }

        public void AcceptTerms(Player p) {
            lock (mLock) {
                p.AcceptedTerms = true;
            }
        }

        // ---------------------------------------------------------------- stats, profile, avatars

        (int wins, int losses) Stats(int playerId, DateTime since) {
            int wins = 0, losses = 0;
            foreach (var g in mGames.Where(g => g.IsEnded && g.Has(playerId) && g.Ended >= since)) {
                if (g.WinnerIdx == g.IndexOf(playerId)) {
                    wins++;
                } else {
                    losses++;
                }
            }
            return (wins, losses);
        }

        static int Level(int wins) => 1 + wins / WinsPerLevel;
        static int Stars(int wins) => wins % WinsPerLevel;

        // the avatars the player's record earns: levels, games played, trophy stars (the avatar screen's texts)
        IEnumerable<string> EarnedAvatars(Player p) {
            var (wins, losses) = Stats(p.Id, DateTime.MinValue);
            var level = Level(wins);
            var games = wins + losses;
            return LevelAvatars.Where(a => level >= a.level).Select(a => a.name)
                .Concat(GamesAvatars.Where(a => games >= a.games).Select(a => a.name))
                .Concat(TrophyAvatars.Where(a => p.TrophyStars >= a.stars).Select(a => a.name));
        }

        void Award(Player p) {
            p.Avatars.UnionWith(EarnedAvatars(p));
        }

        public void AwardAvatars(Player p) {
            lock (mLock) {
                Award(p);
            }
        }

        public void UnacquireAvatar(Player p, string avatar) {
            lock (mLock) {
                p.Avatars.Remove(avatar?.Trim() ?? string.Empty);
                if (!p.Avatars.Contains(p.Avatar)) {
                    p.Avatar = "Scout";
                }
            }
        }

        public JsonObject Profile(Player p) {
            lock (mLock) {
                var (wins, losses) = Stats(p.Id, DateTime.MinValue);
                var games = wins + losses;
                return new JsonObject {
                    ["name"] = p.Name,
                    ["avatar"] = p.Avatar,
                    ["level"] = Level(wins),
                    ["rankstars"] = Stars(wins),
                    ["ranktotalstars"] = WinsPerLevel,
                    ["arenatrophystars"] = p.TrophyStars,
                    ["wins"] = wins,
                    ["losses"] = losses,
                    ["totalgames"] = games,
                    ["winpercentage"] = games == 0 ? 0.0 : (double)wins / games,
                };
            }
        }

        // what the in-game menu shows of the other player of a game
        public string OpponentDetails(Player p, Game g) {
            lock (mLock) {
                var opp = ById(g.Player1 == p.Id ? g.Player2 : g.Player1);
                var (wins, losses) = Stats(opp.Id, DateTime.MinValue);
                return string.Format("{0}, level {1}: {2} wins, {3} losses", opp.Name, Level(wins), wins, losses);
            }
        }

        public JsonObject Avatars(Player p) {
            lock (mLock) {
                return new JsonObject {
                    ["result"] = "ok",
                    ["avatars"] = Json.Array(p.Avatars),
                    ["selectedavatar"] = p.Avatar,
                };
            }
        }

        public bool SetAvatar(Player p, string avatar) {
            lock (mLock) {
                var have = p.Avatars.FirstOrDefault(a => string.Equals(a, avatar?.Trim(), StringComparison.OrdinalIgnoreCase));
                if (have == null) {
                    return false;
                }
                p.Avatar = have;
                return true;
            }
        }

        public JsonObject Leaderboard(string board, int start, int rows, string username) {
            board = string.IsNullOrEmpty(board) ? "weekly" : board.ToLowerInvariant();
            var since = board == "weekly" ? DateTime.Now.AddDays(-7)
                : board == "monthly" ? DateTime.Now.AddDays(-30)
                : DateTime.MinValue;
            rows = Math.Clamp(rows, 1, 100);
            lock (mLock) {
                var ranked = mPlayers
                    .Select(p => (p, s: Stats(p.Id, since)))
                    .Where(e => e.s.wins + e.s.losses > 0)
                    .OrderByDescending(e => e.s.wins).ThenBy(e => e.s.losses).ThenBy(e => e.p.Name, StringComparer.OrdinalIgnoreCase)
                    .ToList();
                var you = string.IsNullOrEmpty(username) ? null : ByName(username);
                if (you != null) {
                    var at = ranked.FindIndex(e => e.p == you);
                    if (at >= 0) {
                        start = at / rows * rows + 1;
                    }
                }
                start = Math.Max(1, start);
                var results = new JsonArray();
                for (int i = start - 1; i < ranked.Count && i < start - 1 + rows; i++) {
                    var (p, s) = ranked[i];
                    results.Add(new JsonObject {
                        ["rank"] = i + 1,
                        ["name"] = p.Name,
                        ["avatar"] = p.Avatar,
                        ["rank_level"] = Level(s.wins),
                        ["rank_stars"] = Stars(s.wins),
                        ["rank_total_stars"] = WinsPerLevel,
                    });
                }
                var reply = new JsonObject {
                    ["result"] = "ok",
                    ["board"] = board,
                    ["ago"] = 0,
                    ["start"] = start,
                    ["results"] = results,
                    ["rank_level"] = -1,
                    ["rank_stars"] = 0,
                    ["rank_total_stars"] = WinsPerLevel,
                };
                if (you != null) {
                    var s = Stats(you.Id, since);
                    reply["rank_level"] = Level(s.wins);
                    reply["rank_stars"] = Stars(s.wins);
                }
                return reply;
            }
        }

        // ---------------------------------------------------------------- friends

        public JsonObject Friends(Player p) {
            lock (mLock) {
                var list = new JsonArray();
                foreach (var f in p.Friends.Select(ById).Where(f => f != null).OrderBy(f => f.Name, StringComparer.OrdinalIgnoreCase)) {
                    var (wins, losses) = Stats(f.Id, DateTime.MinValue);
                    list.Add(new JsonObject {
                        ["name"] = f.Name,
                        ["friendid"] = f.Id,
                        ["level"] = Level(wins),
                        ["gameswon"] = wins,
                        ["gameslost"] = losses,
                        ["avatar"] = f.Avatar,
                    });
                }
                return new JsonObject { ["result"] = "ok", ["friendlist"] = list };
            }
        }

        public string AddFriend(Player p, string name) {
            lock (mLock) {
                var f = ByName(name);
                if (f == null) {
                    return "There is no player named " + name + ".";
                }
                if (f == p) {
                    return "You cannot add yourself.";
                }
                p.Friends.Add(f.Id);
                return null;
            }
        }

        public string RemoveFriend(Player p, int friendId) {
            lock (mLock) {
                return p.Friends.Remove(friendId) ? null : "That player is not in your favorites.";
            }
        }

        // ---------------------------------------------------------------- notifications, telemetry

        void Notify(int playerId, string message, Dictionary<string, string> extra) {
            extra["userid"] = playerId.ToString();
            if (!extra.ContainsKey("IsPopup")) {
                extra["IsPopup"] = "false";
            }
            var frame = new JsonObject { ["message"] = message, ["extra"] = Json.StringDictionary(extra) };
            mHub.SendNotification(playerId, Json.Text(frame));
        }

        void NotifyGame(int playerId, Game g, string message) {
            Notify(playerId, message, new Dictionary<string, string> { ["GameId"] = g.Id.ToString() });
        }


        // ---------------------------------------------------------------- list activity

        static string MmData(IEnumerable<string> expansions) {
            return Json.Text(new JsonObject { ["expansions"] = Json.Array(expansions) });
        }

        string ClientData(Game g) {
            return Json.Text(new JsonObject {
                ["p1auth"] = g.P1Auth,
                ["p2auth"] = g.P2Auth,
                ["p1name"] = ById(g.Player1).Name,
                ["p2name"] = ById(g.Player2).Name,
            });
        }

        public JsonObject ListActivity(Player p) {
            lock (mLock) {
                var (wins, _) = Stats(p.Id, DateTime.MinValue);
                var now = DateTime.Now;

                var queues = new JsonArray();
                foreach (var q in mQueue.Where(q => q.PlayerId == p.Id)) {
                    queues.Add(new JsonObject {
                        ["queueid"] = q.Id,
                        ["timing"] = q.Timing,
                        ["mmdata"] = MmData(q.Flags.Where(f => f.Value == "yes").Select(f => f.Key)),
                        ["isleaguegame"] = q.League,
                    });
                }

                var challenges = new JsonArray();
                foreach (var c in mChallenges) {
                    bool show = c.Status == "pending" && (c.ChallengerId == p.Id || c.OpponentId == p.Id)
                        || c.Status == "rejected" && c.ChallengerId == p.Id && now - c.Closed < ClosedChallengeShown
                        || c.Status == "cancelled" && c.OpponentId == p.Id && now - c.Closed < ClosedChallengeShown;
                    if (!show) {
                        continue;
                    }
                    challenges.Add(new JsonObject {
                        ["challengeid"] = c.Id,
                        ["challengername"] = ById(c.ChallengerId).Name,
                        ["opponentname"] = ById(c.OpponentId).Name,
                        ["mmdata"] = c.MmData,
                        ["timing"] = c.Timing,
                        ["status"] = c.Status,
                        ["statusdescription"] = c.Status,
                    });
                }

                var active = new JsonArray();
                foreach (var g in mGames.Where(g => g.Has(p.Id) && !g.IsEnded).OrderByDescending(g => g.LastTurnTime)) {
                    active.Add(new JsonObject {
                        ["gameid"] = g.Id,
                        ["timing"] = g.Timing,
                        ["opponentname"] = ById(g.Opponent(p.Id)).Name,
                        ["mmdata"] = MmData(g.Expansions),
                        ["clientdata"] = ClientData(g),
                        ["actionneeded"] = g.CurrentPlayerIdx == g.IndexOf(p.Id),
                        ["isleaguegame"] = g.League,
                    });
                }

                var finished = new JsonArray();
                foreach (var g in mGames.Where(g => g.Has(p.Id) && g.IsEnded).OrderByDescending(g => g.Ended).Take(FinishedGamesShown)) {
                    finished.Add(new JsonObject {
                        ["gameid"] = g.Id,
                        ["timing"] = g.Timing,
                        ["opponentname"] = ById(g.Opponent(p.Id)).Name,
                        ["mmdata"] = MmData(g.Expansions),
                        ["clientdata"] = ClientData(g),
                        ["endreason"] = g.EndReason,
                        ["won"] = g.WinnerIdx == g.IndexOf(p.Id),
                        ["isleaguegame"] = g.League,
                    });
                }

                return new JsonObject {
                    ["result"] = "ok",
                    ["name"] = p.Name,
                    ["acceptedterms"] = p.AcceptedTerms,
                    ["avatar"] = p.Avatar,
                    ["level"] = Level(wins),
                    ["rankstars"] = Stars(wins),
                    ["ranktotalstars"] = WinsPerLevel,
                    ["arenatrophystars"] = p.TrophyStars,
                    ["hasfreearena"] = false,
                    ["queues"] = queues,
                    ["challenges"] = challenges,
                    ["activegames"] = active,
                    ["finishedgames"] = finished,
                };
            }
        }

        // ---------------------------------------------------------------- queues

        static bool Compatible(QueueEntry a, QueueEntry b) {
            if (a.PlayerId == b.PlayerId || a.Timing != b.Timing || a.League != b.League) {
                return false;
            }
            foreach (var name in a.Flags.Keys.Union(b.Flags.Keys, StringComparer.OrdinalIgnoreCase)) {
                var fa = a.Flags.GetValueOrDefault(name, "any");
                var fb = b.Flags.GetValueOrDefault(name, "any");
                if (fa == "yes" && fb == "no" || fa == "no" && fb == "yes") {
                    return false;
                }
            }
            return true;
        }

        static string[] AgreedExpansions(QueueEntry a, QueueEntry b) {
            var names = new List<string> { "coreset" };
            foreach (var name in a.Flags.Keys.Union(b.Flags.Keys, StringComparer.OrdinalIgnoreCase)) {
                if (names.Contains(name, StringComparer.OrdinalIgnoreCase)) {
                    continue;
                }
                if (a.Flags.GetValueOrDefault(name, "any") == "yes" || b.Flags.GetValueOrDefault(name, "any") == "yes") {
                    names.Add(name);
                }
            }
            return names.ToArray();
        }

        // Puts the player in the queue, or pairs them with the oldest compatible waiting player.
        public (int queueId, int gameId) JoinQueue(Player p, string timing, Dictionary<string, string> flags, bool league = false) {
            lock (mLock) {
                var entry = new QueueEntry { Id = mNextQueueId++, PlayerId = p.Id, Timing = timing, Flags = flags, Created = DateTime.Now, League = league };
                var other = mQueue.OrderBy(q => q.Created).FirstOrDefault(q => Compatible(q, entry));
                if (other == null) {
                    mQueue.Add(entry);
                    return (entry.Id, -1);
                }
                mQueue.Remove(other);
                var g = NewGame(other.PlayerId, p.Id, timing, "mm", AgreedExpansions(other, entry));
                g.League = league;
                mMatchedQueues[other.Id] = g.Id;
                mMatchedQueues[entry.Id] = g.Id;
                NotifyGame(other.PlayerId, g, "Game found against " + p.Name + "!");
                return (entry.Id, g.Id);
            }
        }

        // -1 when the player left the queue; the game's id when the entry was already paired.
        public int LeaveQueue(Player p, int queueId, out string error) {
            error = null;
            lock (mLock) {
                var q = mQueue.FirstOrDefault(e => e.Id == queueId && e.PlayerId == p.Id);
                if (q != null) {
                    mQueue.Remove(q);
                    return -1;
                }
                if (mMatchedQueues.TryGetValue(queueId, out var gameId) && mGames[gameId - 1].Has(p.Id)) {
                    return gameId;
                }
                error = "You are not in that queue.";
                return -1;
            }
        }

        // ---------------------------------------------------------------- challenges

        public int StartChallenge(Player p, string opponent, string mmdata, string timing, out string error) {
            error = null;
            lock (mLock) {
                var o = ByName(opponent);
                if (o == null) {
                    error = "There is no player named " + opponent + ".";
                    return -1;
                }
                if (o == p) {
                    error = "You cannot challenge yourself.";
                    return -1;
                }
                var c = new Challenge {
                    Id = mNextChallengeId++,
                    ChallengerId = p.Id,
                    OpponentId = o.Id,
                    MmData = MmData(ExpansionsOf(mmdata)),
                    Timing = timing,
                    Created = DateTime.Now,
                };
                mChallenges.Add(c);
                Notify(o.Id, p.Name + " has challenged you!", new Dictionary<string, string> { ["ChallengeId"] = c.Id.ToString() });
                return c.Id;
            }
        }

        static string[] ExpansionsOf(string mmdata) {
            var names = new List<string>();
            if (Json.Get(Json.Object(mmdata ?? string.Empty), "expansions") is JsonArray arr) {
                names.AddRange(arr.Select(Json.AsString).Where(n => !string.IsNullOrEmpty(n)));
            }
            if (names.Count == 0) {
                names.Add("coreset");
            }
            return names.ToArray();
        }

        Challenge OpenChallenge(int id) {
            return mChallenges.FirstOrDefault(c => c.Id == id && c.Status == "pending");
        }

        public int AcceptChallenge(Player p, int challengeId, out string error) {
            error = null;
            lock (mLock) {
                var c = OpenChallenge(challengeId);
                if (c == null || c.OpponentId != p.Id) {
                    error = "That challenge is no longer open.";
                    return -1;
                }
                var g = NewGame(c.ChallengerId, c.OpponentId, c.Timing, "Challenge", ExpansionsOf(c.MmData));
                c.Status = "accepted";
                c.Closed = DateTime.Now;
                c.GameId = g.Id;
                NotifyGame(c.ChallengerId, g, p.Name + " has accepted your challenge!");
                return g.Id;
            }
        }

        public string CloseChallenge(Player p, int challengeId, bool reject) {
            lock (mLock) {
                var c = OpenChallenge(challengeId);
                if (c == null || (reject ? c.OpponentId : c.ChallengerId) != p.Id) {
                    return "That challenge is no longer open.";
                }
                c.Status = reject ? "rejected" : "cancelled";
                c.Closed = DateTime.Now;
                return null;
            }
        }

        // ---------------------------------------------------------------- games

        Game NewGame(int player1, int player2, string timing, string source, string[] expansions) {
            var now = DateTime.Now;
            var g = new Game {
                Id = mGames.Count + 1,
                Player1 = player1,
                Player2 = player2,
                Seed = RandomNumberGenerator.GetInt32(1, int.MaxValue),
                Timing = timing,
                Source = source,
                Expansions = expansions,
                RowVersion = NewRowVersion(),
                Created = now,
                LastTurnTime = now,
            };
            if (timing == "rt") {
                g.P1Seconds = RealtimeBankSeconds;
                g.P2Seconds = RealtimeBankSeconds;
            }
            mGames.Add(g);
            return g;
        }

        public Game Game(int id) {
            lock (mLock) {
                return id >= 1 && id <= mGames.Count ? mGames[id - 1] : null;
            }
        }

        double SecondsLeft(Game g, int idx, DateTime now) {
            var bank = idx == 1 ? g.P1Seconds : g.P2Seconds;
            if (bank < 0) {
                return -1;
            }
            if (!g.IsEnded && g.CurrentPlayerIdx == idx) {
                bank -= (now - g.LastTurnTime).TotalSeconds;
            }
            return Math.Max(0, Math.Round(bank));
        }

        JsonObject GameInfo(Game g, DateTime now) {
            return new JsonObject {
                ["winneridx"] = g.WinnerIdx,
                ["endreason"] = g.EndReason,
                ["player1secondsleft"] = SecondsLeft(g, 1, now),
                ["player2secondsleft"] = SecondsLeft(g, 2, now),
            };
        }

        static JsonObject MoveInfo(Move m) {
            return new JsonObject { ["moveorder"] = m.MoveOrder, ["movedata"] = m.Data.DeepClone() };
        }

        // The plain reply to "load game" (SrNetworkListMovesFullReturn).
        public string LoadGame(Game g, string websocketUrl) {
            lock (mLock) {
                var now = DateTime.Now;
                var p1 = ById(g.Player1);
                var p2 = ById(g.Player2);
                var info = GameInfo(g, now);
                var game = new JsonObject {
                    ["gameid"] = g.Id,
                    ["lastturntime"] = g.LastTurnTime.ToString("yyyy-MM-ddTHH:mm:ss.fff"),
                    ["rowversion"] = g.RowVersion,
                    ["player1name"] = p1.Name,
                    ["player2name"] = p2.Name,
                    ["gameseed"] = g.Seed,
                    ["lastmoveorder"] = g.LastMoveOrder,
                    ["currentplayeridx"] = g.CurrentPlayerIdx,
                    ["winneridx"] = g.WinnerIdx,
                    ["endreason"] = g.EndReason,
                    ["source"] = g.Source,
                    ["timing"] = g.Timing,
                    ["player1avatar"] = p1.Avatar,
                    ["player2avatar"] = p2.Avatar,
                    ["player1cosmetics"] = new JsonArray(),
                    ["player2cosmetics"] = new JsonArray(),
                    ["clientdata"] = new JsonObject { ["p1auth"] = g.P1Auth, ["p2auth"] = g.P2Auth },
                    ["mmdata"] = new JsonObject { ["expansions"] = Json.Array(g.Expansions) },
                    ["isleaguegame"] = g.League,
                    ["player1secondsleft"] = info["player1secondsleft"].DeepClone(),
                    ["player2secondsleft"] = info["player2secondsleft"].DeepClone(),
                };
                // a conceded game's client ends it itself (EndGameMove), so the concession is not replayed
                var moves = Json.Array(g.Moves.Where(m => !m.IsConcede).Select(m => (JsonNode)MoveInfo(m)));
                return Json.Text(new JsonObject {
                    ["game"] = game,
                    ["rowversion"] = g.RowVersion,
                    ["websocketgameurl"] = websocketUrl,
                    ["scenariourl"] = null,
                    ["moves"] = moves,
                });
            }
        }

        // The plain reply to a poll (SrNetworkListMovesReturn): the moves from moveOrder on.
        public string PollGame(Game g, int moveOrder) {
            lock (mLock) {
                return Json.Text(new JsonObject {
                    ["game"] = GameInfo(g, DateTime.Now),
                    ["rowversion"] = g.RowVersion,
                    ["moves"] = Json.Array(g.Moves.Where(m => m.MoveOrder >= moveOrder).Select(m => (JsonNode)MoveInfo(m))),
                    ["baseactiontime"] = BaseActionTime,
                });
            }
        }

        public enum SendResult { Ok, OutOfSync, Invalid }

        // Applies one SrSendNetworkMessage. On Ok, reply is the plain SrNetworkSingleMoveReturn, which also
        // goes, encrypted, to the opponent's game sockets.
        public SendResult SendMove(Player p, Game g, JsonObject msg, out string reply, out string error) {
            reply = null;
            error = null;
            var moveData = Json.Get(msg, "MoveData");
            if (moveData is not JsonObject) {
                error = "The move has no MoveData.";
                return SendResult.Invalid;
            }
            var seq = Json.AsInt(Json.Get(msg, "MessageSequenceNum"), -1);
            var rowVersion = Json.AsString(Json.Get(msg, "RowVersion"));
            var moveType = Json.AsString(Json.Get(msg, "MoveType")) ?? "Player1";
            var bonus = Json.AsInt(Json.Get(msg, "BonusTime"), 0);
            var typeName = Json.MoveTypeName(moveData);
            lock (mLock) {
                if (g.IsEnded || rowVersion != g.RowVersion || seq != g.LastMoveOrder + 1) {
                    return SendResult.OutOfSync;
                }
                var now = DateTime.Now;
                var idx = g.IndexOf(p.Id);
                if (g.Timing == "rt" && idx == g.CurrentPlayerIdx) {
                    var spent = (now - g.LastTurnTime).TotalSeconds;
                    if (idx == 1) {
                        g.P1Seconds = Math.Max(0, g.P1Seconds - spent + bonus);
                    } else {
                        g.P2Seconds = Math.Max(0, g.P2Seconds - spent + bonus);
                    }
                }
                var move = new Move { MoveOrder = seq, Data = moveData.DeepClone(), IsConcede = typeName == "ConcedeMove" };
                g.Moves.Add(move);
                g.LastTurnTime = now;

                if (Json.Get(msg, "ClientData") is JsonObject cd) {
                    var p1name = Json.AsString(Json.Get(cd, "p1name"));
                    var swap = p1name != null && string.Equals(p1name, ById(g.Player2).Name, StringComparison.OrdinalIgnoreCase);
                    var a1 = Json.AsInt(Json.Get(cd, "p1auth"), swap ? g.P2Auth : g.P1Auth);
                    var a2 = Json.AsInt(Json.Get(cd, "p2auth"), swap ? g.P1Auth : g.P2Auth);
                    g.P1Auth = swap ? a2 : a1;
                    g.P2Auth = swap ? a1 : a2;
                }

                if (moveType == "GameCompleteP1Wins" || moveType == "2" || moveType == "GameCompleteP2Wins" || moveType == "3") {
                    g.WinnerIdx = moveType == "GameCompleteP1Wins" || moveType == "2" ? 1 : 2;
                    g.EndReason = move.IsConcede ? "concede" : "defeat";
                    g.Ended = now;
                    Award(ById(g.Player1));
                    Award(ById(g.Player2));
                } else if (typeName == "EndTurnMove") {
                    g.CurrentPlayerIdx = 3 - g.CurrentPlayerIdx;
                }
                g.RowVersion = NewRowVersion();

                reply = Json.Text(new JsonObject {
                    ["game"] = GameInfo(g, now),
                    ["rowversion"] = g.RowVersion,
                    ["moveorder"] = move.MoveOrder,
                    ["movedata"] = move.Data.DeepClone(),
                });

                var opponent = g.Opponent(p.Id);
                mHub.SendToGame(g.Id, opponent, Json.Text(new JsonObject { ["data"] = GameCrypto.Encrypt(g.Id, reply) }));
                if (g.IsEnded) {
                    NotifyGame(opponent, g, g.EndReason == "concede" ? p.Name + " has conceded." : "Your game with " + p.Name + " has ended.");
                } else if (g.CurrentPlayerIdx == g.IndexOf(opponent) && typeName == "EndTurnMove") {
                    NotifyGame(opponent, g, "It's your turn against " + p.Name + ".");
                } else {
                    NotifyGame(opponent, g, p.Name + " made a move.");
                }
                return SendResult.Ok;
            }
        }
    }
}
