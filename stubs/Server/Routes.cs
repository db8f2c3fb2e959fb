// The stand-in game server's endpoints, each answering the call an online screen makes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace StubServer {
    // The endpoints; ENDPOINTS.md lists them with their parameters and replies.
    public static class Routes {
        static readonly string[] GetOrPost = { "GET", "POST" };
        const string PurchaseRefused = "The purchase was not accepted.";

        public static void Map(WebApplication app, Store store, SocketHub hub) {
            void Open(string path, Func<Call, IResult> handler) {
                app.MapMethods(path, GetOrPost, async (HttpContext ctx) => {
                    var call = await Call.Read(ctx, store);
                    await handler(call).ExecuteAsync(ctx);
                });
            }
            void Player(string path, Func<Call, IResult> handler) {
                app.MapMethods(path, GetOrPost, async (HttpContext ctx) => {
                    var call = await Call.Read(ctx, store);
                    await (call.Player == null ? Reply.NotLoggedIn() : handler(call)).ExecuteAsync(ctx);
                });
            }

            // ---------------------------------------------------------------- accounts
            // registers a purchase with a new account: refused like every purchase (accounts: /Steam/CreateAccount)
            Open("/account/register", c => Reply.Error(PurchaseRefused));
            Open("/account/login", c => {
                var p = store.CheckPassword(c.First("name", "username"), c["password"]);
                if (p == null) {
                    return LoginFailed("wrong name or password");
                }
                var reply = LoginReply(store, p);
                if (!string.IsNullOrEmpty(c.First("receipt", "code"))) {
                    reply["RailsGamePurchase"] = "error: " + Json.Text(new JsonObject { ["message"] = PurchaseRefused });
                }
                return Reply.Json(reply);
            });
            Player("/account/changepassword", c => {
                var password = c.First("newpassword", "password");
                if (string.IsNullOrEmpty(password)) {
                    return Reply.Error("A password is required.");
                }
                store.SetPassword(c.Player, password);
                return Reply.Text("OK");
            });
            Player("/account/logout", c => {
                store.Logout(c.Token);
                return Reply.Text("OK");
            });
            Player("/account/acceptterms", c => {
                store.AcceptTerms(c.Player);
                return Reply.Json(new JsonObject { ["result"] = "ok", ["acceptedterms"] = true });
            });
            Player("/account/profile", c => {
                var name = c.First("user_name", "username", "name");
                var p = string.IsNullOrEmpty(name) ? c.Player : store.FindPlayer(name);
                if (p == null) {
                    return Reply.Error("There is no player named " + name + ".");
                }
                return Reply.Json(new JsonObject { ["result"] = "ok", ["user_profile"] = store.Profile(p) });
            });
            Player("/account/avatars", c => Reply.Json(store.Avatars(c.Player)));
            Player("/account/setavatar", c =>
                store.SetAvatar(c.Player, c.First("avatarname", "avatar")) ? Reply.Ok() : Reply.Error("That avatar is locked."));
            Player("/account/awardavatars", c => {
                store.AwardAvatars(c.Player);
                return Reply.Json(store.Avatars(c.Player));
            });
            Player("/account/unacquireavatar", c => {
                store.UnacquireAvatar(c.Player, c.First("avatarname", "avatar"));
                return Reply.Json(store.Avatars(c.Player));
            });
            Player("/account/syncdata", c => Reply.Text(store.SyncData(c.Player)));
            Player("/account/syncdata/push", c => {
                var data = c["data"];
                if (Json.Object(data ?? string.Empty) == null) {
                    return Reply.Error("The data could not be read.");
                }
                store.SetSyncData(c.Player, data);
                return Reply.Text("OK");
            });
            Open("/account/resetpassword", c => Page("Reset your password",
                "This server sends no mail, so a password cannot be reset from here. Log in and change it from the game, or make a new account."));
            Open("/account/manage", c => Page("Manage your account",
                "Your name, password and avatar are managed in the game: log in from Play Online, then open your profile."));

            // ---------------------------------------------------------------- Steam accounts
            Open("/Steam/Authenticate", c => {
                var steamId = c["insteamid"];
                if (!IsTicketOf(c["ticket"], steamId)) {
                    return LoginFailed("the Steam ticket was not accepted");
                }
                var p = store.BySteamId(steamId);
                if (p == null) {
                    var fail = new JsonObject { ["PlayerLogin"] = "error: this Steam account is not linked", ["linked"] = false, ["steamid"] = steamId };
                    return Reply.Json(fail);
                }
                return Reply.Json(LoginReply(store, p));
            });
            Open("/Authenticate", c => {
                var p = store.CheckPassword(c.First("username", "name"), c["password"]);
                return p == null ? LoginFailed("wrong name or password") : Reply.Json(LoginReply(store, p));
            });
            Open("/Steam/Link", c => {
                var steamId = c["insteamid"];
                if (string.IsNullOrEmpty(steamId)) {
                    return LoginFailed("no Steam id");
                }
                var p = store.CheckPassword(c.First("username", "name"), c["password"]);
                if (p == null) {
                    return LoginFailed("wrong name or password");
                }
                store.LinkSteam(p, steamId);
                return Reply.Json(LoginReply(store, p));
            });
            Open("/Steam/CreateAccount", c => {
                if (string.IsNullOrWhiteSpace(c["Email"])) {
                    return Reply.Error("An email address is required.");
                }
                var p = store.Register(c.First("Username", "name"), c["Password"], c["Email"], out var error);
                if (p == null) {
                    return Reply.Error(error);
                }
                store.LinkSteam(p, c["insteamid"]);
                return Reply.Text("OK" + Json.Text(LoginReply(store, p)));
            });

            // ---------------------------------------------------------------- purchases: all refused
            Player("/account/purchases", c => Reply.Json(new JsonObject { ["result"] = "ok", ["purchases"] = new JsonArray() }));
            Open("/purchase/validatecode", c => Reply.Error("The code is not valid."));
            Open("/purchase/register", c => Reply.Error(PurchaseRefused));
            Open("/purchase/activatedevice", c => Reply.Json(new JsonArray()));
            // the page of Steam purchases: a button for each, whose transaction the server refuses to begin
            Player("/Steam/Store", c => {
                var init = "http://" + c.Http.Request.Host.Value + "/Steam/InitTxn?item=";
                var buttons = string.Concat(new[] { "Credits100", "Credits550", "Credits1200" }.Select(p => "<SteamIapButton name=\"" + p + "\" inittxnurl=\"" + init + p + "\"/>"));
                return Results.Text("<page>" + buttons + "</page>", "text/xml", System.Text.Encoding.UTF8);
            });
            Open("/Steam/InitTxn", c => Reply.Error("Purchases are not available."));
            Open("/Steam/SyncDlc", c => Reply.Error("No DLC purchase was found."));
            Open("/Steam/FinalizeTxn", c => Reply.Json(new JsonObject { ["Result"] = "SteamError", ["SteamError"] = "The transaction was not authorized." }));

            // ---------------------------------------------------------------- lobby
            Player("/lobby/listactivity", c => Reply.Json(store.ListActivity(c.Player)));
            Open("/leaderboard", c => Reply.Json(store.Leaderboard(c["type"], c.Int("start", 1), c.Int("rows", 10), c["username"])));

            Player("/queue/join", c => {
                var timing = Timing(c.First("TurnType", "timing"));
                var flags = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                if (Json.Get(c.Body, "SelectedExpansions") is JsonArray selected) {
                    foreach (var e in selected.OfType<JsonObject>()) {
                        var name = Json.AsString(Json.Get(e, "expansion"));
                        if (!string.IsNullOrEmpty(name)) {
                            flags[name] = Flag(Json.AsString(Json.Get(e, "flag")));
                        }
                    }
                } else if (Json.Get(Json.Object(c["mmdata"] ?? string.Empty), "expansions") is JsonArray listed) {
                    var quick = Json.AsString(Json.Get(Json.Object(c["mmdata"]), "matchtype")) == "quickmatch";
                    foreach (var name in listed.Select(Json.AsString).Where(n => !string.IsNullOrEmpty(n))) {
                        flags[name] = quick ? "any" : "yes";
                    }
                }
                var (queueId, gameId) = store.JoinQueue(c.Player, timing, flags);
                return Reply.Json(new JsonObject { ["result"] = "ok", ["queueid"] = queueId, ["gameid"] = gameId });
            });
            // the arena: a page (UXML) that enters the league queue and sends the client to its wait screen
            Player("/arena/join", c => {
                var (queueId, _) = store.JoinQueue(c.Player, "async", new Dictionary<string, string>(), league: true);
                c.Http.Response.Headers["navigatetoscreen"] = "RaidWaitScreenUI";
                c.Http.Response.Headers["navigatetoscreenparameters"] = queueId.ToString();
                // the wait takes the arena page's place, so leaving it goes back to the lobby
                c.Http.Response.Headers["popcurrentscreen"] = "true";
                return Results.Text("<page><label text=\"Finding an arena game...\"/></page>", "text/xml", System.Text.Encoding.UTF8);
            });
            Player("/queue/leave", c => {
                var gameId = store.LeaveQueue(c.Player, c.Int("queueid", -1), out var error);
                return error != null ? Reply.Error(error) : Reply.Json(new JsonObject { ["result"] = "ok", ["gameId"] = gameId });
            });

            Player("/challenge/start", c => {
                var id = store.StartChallenge(c.Player, c.First("opponent", "opponentname"), c["mmdata"], Timing(c["timing"]), out var error);
                return error != null ? Reply.Error(error) : Reply.Json(new JsonObject { ["result"] = "ok", ["challengeid"] = id });
            });
            Player("/challenge/accept", c => {
                var gameId = store.AcceptChallenge(c.Player, c.Int("challengeid", -1), out var error);
                return error != null ? Reply.Error(error) : Reply.Json(new JsonObject { ["result"] = "ok", ["gameid"] = gameId });
            });
            Player("/challenge/reject", c => Done(store.CloseChallenge(c.Player, c.Int("challengeid", -1), true)));
            Player("/challenge/cancel", c => Done(store.CloseChallenge(c.Player, c.Int("challengeid", -1), false)));

            Player("/friends/list", c => Reply.Json(store.Friends(c.Player)));
            Player("/friends/add", c => Done(store.AddFriend(c.Player, c.First("friendname", "name"))));
            Player("/friends/remove", c => Done(store.RemoveFriend(c.Player, c.Int("friendid", -1))));

            // ---------------------------------------------------------------- games
            Player("/game/moves", c => {
                var g = store.Game(c.Int("GameId", -1));
                if (g == null || !g.Has(c.Player.Id)) {
                    return Reply.Error("There is no such game.");
                }
                var ws = "ws://" + c.Http.Request.Host.Value + "/game?gameid=" + g.Id;
                return Reply.Encrypted(g.Id, store.LoadGame(g, ws));
            });
            Player("/game/poll", c => {
                var g = store.Game(c.Int("GameId", -1));
                if (g == null || !g.Has(c.Player.Id)) {
                    return Reply.Error("There is no such game.");
                }
                return Reply.Encrypted(g.Id, store.PollGame(g, c.Int("MoveOrder", 1)));
            });
            Player("/game/profile", c => {
                var g = store.Game(c.Int("gameid", -1));
                if (g == null || !g.Has(c.Player.Id)) {
                    return Reply.Error("There is no such game.");
                }
                return Reply.Json(new JsonObject { ["result"] = "ok", ["opponentdetails"] = store.OpponentDetails(c.Player, g) });
            });
            Player("/game/send", c => {
                var gameId = c.Int("GameId", -1);
                var g = store.Game(gameId);
                if (g == null || !g.Has(c.Player.Id)) {
                    return Reply.Error("There is no such game.");
                }
                var msg = Json.Object(GameCrypto.Decrypt(g.Id, c["Data"]) ?? string.Empty);
                if (msg == null) {
                    return Reply.Error("The move could not be read.");
                }
                if (Json.AsInt(Json.Get(msg, "GameId"), g.Id) != g.Id) {
                    return Reply.Error("The move is for another game.");
                }
                switch (store.SendMove(c.Player, g, msg, out var reply, out var error)) {
                    case Store.SendResult.Ok:
                        return Reply.Encrypted(g.Id, reply);
                    case Store.SendResult.OutOfSync:
                        return Reply.OutOfSync();
                    default:
                        return Reply.Error(error);
                }
            });
            app.Map("/game", async (HttpContext ctx) => {
                var call = await Call.Read(ctx, store);
                var g = store.Game(call.Int("gameid", -1));
                if (call.Player == null || g == null || !g.Has(call.Player.Id)) {
                    ctx.Response.StatusCode = 403;
                    return;
                }
                await RunSocket(ctx, hub, call.Player.Id, g.Id);
            });

            // ---------------------------------------------------------------- notifications and telemetry
            Player("/notifications/register", c => Reply.Ok());
            app.Map("/notifications", async (HttpContext ctx) => {
                var call = await Call.Read(ctx, store);
                if (call.Player == null) {
                    ctx.Response.StatusCode = 403;
                    return;
                }
                await RunSocket(ctx, hub, call.Player.Id, 0);
            });
            foreach (var path in new[] { "/telemetry/TrackEvent", "/telemetry/TrackError", "/telemetry/event", "/telemetry/trace" }) {
                Open(path, c => Reply.Ok());
            }
        }

        static JsonObject LoginReply(Store store, Player p) {
            var s = store.NewSession(p);
            return new JsonObject {
                ["PlayerLogin"] = "ok",
                ["name"] = p.Name,
                ["id"] = p.Id,
                ["token1"] = s.Token1,
                ["token2"] = s.Token2,
                ["purchases"] = new JsonArray(),
            };
        }

        static IResult Page(string title, string text) {
            var html = "<!DOCTYPE html><html><head><title>" + title + "</title></head><body><h1>" + title + "</h1><p>" + text + "</p></body></html>";
            return Results.Text(html, "text/html", System.Text.Encoding.UTF8);
        }

        // Steam answers a session ticket with the id of the user it was issued to: the Steam stand-in's ticket begins with it
        static bool IsTicketOf(string ticket, string steamId) {
            // Steam checks a ticket with its own servers before it names the ticket's owner, but
            // here any ticket passes if it meets two conditions. Its hex text must decode to at
            // least eight bytes. Those first eight bytes, read as an unsigned 64-bit number in the
            // machine's byte order, must print as the given id. A null, empty, too short,
            // odd-length or non-hex ticket is refused.
            try {
                var bytes = Convert.FromHexString(ticket ?? string.Empty);
                return bytes.Length >= 8 && BitConverter.ToUInt64(bytes, 0).ToString() == steamId;
            } catch (FormatException) {
                return false;
            }
        }

        static IResult LoginFailed(string why) {
            return Reply.Json(new JsonObject { ["PlayerLogin"] = "error: " + why });
        }

        static IResult Done(string error) {
            return error == null ? Reply.Ok() : Reply.Error(error);
        }

        static string Timing(string value) {
            return value == "rt" || value == "realtime" || value == "1" ? "rt" : "async";
        }

        static string Flag(string value) {
            switch (value?.ToLowerInvariant()) {
                case "yes":
                case "1":
                    return "yes";
                case "no":
                case "0":
                    return "no";
                default:
                    return "any";
            }
        }

        static async Task RunSocket(HttpContext ctx, SocketHub hub, int playerId, int gameId) {
            if (!ctx.WebSockets.IsWebSocketRequest) {
                ctx.Response.StatusCode = 400;
                return;
            }
            using var socket = await ctx.WebSockets.AcceptWebSocketAsync();
            var conn = new SocketConnection(socket, playerId, gameId);
            hub.Add(conn);
            try {
                await conn.RunAsync(ctx.RequestAborted);
            } finally {
                hub.Remove(conn);
            }
        }
    }
}
