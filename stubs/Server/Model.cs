// The stand-in game server's records: players, sessions, queues, challenges and games.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace StubServer {
    public class Player {
        public int Id;
        public string Name;
        public string Email;
        public byte[] PasswordSalt;
        public byte[] PasswordHash;
        public string Avatar = "Scout";
        // the avatars acquired: the free ones, then those awarded
        public readonly HashSet<string> Avatars = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "Scout", "Viper" };
        public int TrophyStars;
        // the game data the client syncs (a JSON object), as it last pushed it
        public string SyncData;
        public bool AcceptedTerms;
        public string SteamId;
        public readonly HashSet<int> Friends = new HashSet<int>();
    }

    public class Session {
        public int PlayerId;
        public string Token1;
        public string Token2;
    }

    public class QueueEntry {
        public int Id;
        public int PlayerId;
        public string Timing;
        // server expansion name -> "yes", "no" or "any"
        public Dictionary<string, string> Flags = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public DateTime Created;
        // the arena (league) queue, paired only with itself
        public bool League;
    }

    public class Challenge {
        public int Id;
        public int ChallengerId;
        public int OpponentId;
        public string MmData;
        public string Timing;
        // pending, accepted, rejected, cancelled
        public string Status = "pending";
        public DateTime Created;
        public DateTime Closed;
        public int GameId = -1;
    }

    public class Move {
        public int MoveOrder;
        public JsonNode Data;
        public bool IsConcede;
    }

    public class Game {
        public int Id;
        public int Player1;
        public int Player2;
        public int Seed;
        public string Timing;
        // "mm" (matchmaking) or "Challenge"
        public string Source;
        public bool League;
        public string[] Expansions;
        public int P1Auth = 50;
        public int P2Auth = 50;
        public string RowVersion;
        public readonly List<Move> Moves = new List<Move>();
        public int CurrentPlayerIdx = 1;
        public int WinnerIdx;
        public string EndReason = "progress";
        public DateTime Created;
        public DateTime LastTurnTime;
        public DateTime Ended;
        // realtime games: each player's bank of seconds
        public double P1Seconds = -1;
        public double P2Seconds = -1;

        public bool IsEnded => EndReason != "progress";
        public int LastMoveOrder => Moves.Count == 0 ? 0 : Moves[Moves.Count - 1].MoveOrder;
        public bool Has(int playerId) => Player1 == playerId || Player2 == playerId;
        public int Opponent(int playerId) => Player1 == playerId ? Player2 : Player1;
        public int IndexOf(int playerId) => Player1 == playerId ? 1 : 2;
    }
}
