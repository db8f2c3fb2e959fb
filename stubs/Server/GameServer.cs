// The stand-in game server as a class: it starts in the calling process (the tests') or from Program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace StubServer {
    // The server, started in the calling process: GameServer.Start(0) listens on a free port of 127.0.0.1.
    public sealed class GameServer : IDisposable {
        readonly WebApplication mApp;
        readonly SocketHub mHub;

        public Store Store { get; }
        // "http://127.0.0.1:PORT", without a trailing slash
        public string BaseUrl { get; }
        public int Port { get; }

        GameServer(WebApplication app, SocketHub hub, Store store) {
            mApp = app;
            mHub = hub;
            Store = store;
            var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            var uri = new Uri(address);
            Port = uri.Port;
            BaseUrl = "http://127.0.0.1:" + Port;
        }

        public static GameServer Start(int port = 0, bool logToConsole = false) {
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions {
                ContentRootPath = AppContext.BaseDirectory,
                EnvironmentName = Environments.Production,
            });
            builder.Logging.ClearProviders();
            if (logToConsole) {
                builder.Logging.AddSimpleConsole();
                builder.Logging.SetMinimumLevel(LogLevel.Warning);
            }
            builder.Services.Configure<ConsoleLifetimeOptions>(o => o.SuppressStatusMessages = true);
            builder.Services.Configure<HostOptions>(o => o.ShutdownTimeout = TimeSpan.FromSeconds(5));
            builder.WebHost.UseKestrel(o => o.Listen(IPAddress.Loopback, port));

            var app = builder.Build();
            var hub = new SocketHub();
            var store = new Store(hub);
            app.UseWebSockets();
            Routes.Map(app, store, hub);
            app.Lifetime.ApplicationStopping.Register(hub.AbortAll);
            app.StartAsync().GetAwaiter().GetResult();
            return new GameServer(app, hub, store);
        }

        public void Stop() {
            mHub.AbortAll();
            mApp.StopAsync().GetAwaiter().GetResult();
            mApp.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }

        public void Dispose() {
            Stop();
        }

        public Task WaitForShutdownAsync() {
            return mApp.WaitForShutdownAsync();
        }
    }

    // One request: its parameters (query, then urlencoded or JSON body; names ignore case) and its player.
    public class Call {
        public HttpContext Http;
        public Dictionary<string, string> Params = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public JsonObject Body;
        public string Token;
        public Player Player;

        public string this[string name] => Params.TryGetValue(name, out var v) ? v : null;

        public string First(params string[] names) {
            foreach (var n in names) {
                var v = this[n];
                if (v != null) {
                    return v;
                }
            }
            return null;
        }

        public int Int(string name, int fallback) {
            return int.TryParse(this[name], out var i) ? i : fallback;
        }

        public static async Task<Call> Read(HttpContext ctx, Store store) {
            var call = new Call { Http = ctx };
            foreach (var q in ctx.Request.Query) {
                call.Params[q.Key] = q.Value.ToString();
            }
            if (!HttpMethods.IsGet(ctx.Request.Method)) {
                string body;
                using (var reader = new StreamReader(ctx.Request.Body, Encoding.UTF8)) {
                    body = await reader.ReadToEndAsync();
                }
                var trimmed = body.TrimStart();
                if (trimmed.StartsWith("{")) {
                    call.Body = Json.Object(trimmed);
                    if (call.Body != null) {
                        foreach (var kv in call.Body) {
                            call.Params[kv.Key] = Json.AsString(kv.Value);
                        }
                    }
                } else if (body.Contains('=')) {
                    foreach (var kv in QueryHelpers.ParseQuery(body)) {
                        call.Params[kv.Key] = kv.Value.ToString();
                    }
                }
            }
            var h = ctx.Request.Headers;
            call.Token = FirstNonEmpty(h["Auth"].ToString(), h["token"].ToString(), call["Auth"], call["token"]);
            call.Player = store.PlayerByToken(call.Token);
            return call;
        }

        static string FirstNonEmpty(params string[] values) {
            return values.FirstOrDefault(v => !string.IsNullOrEmpty(v));
        }
    }

    public static class Reply {
        public static IResult Json(JsonNode node, int status = 200) {
            return Results.Text(StubServer.Json.Text(node), "application/json", Encoding.UTF8, status);
        }

        public static IResult Ok() {
            return Json(new JsonObject { ["result"] = "ok" });
        }

        public static IResult Text(string text, int status = 200) {
            return Results.Text(text, "text/plain", Encoding.UTF8, status);
        }

        // The client's error form: "EX message" (PerformNetworkScript, WwwRun.StripError).
        public static IResult Error(string message, int status = 400) {
            return Text("EX " + message, status);
        }

        public static IResult NotLoggedIn() {
            return Error("You are not logged in.", 401);
        }

        public static IResult OutOfSync() {
            return Error("The game has moved on.", 409);
        }

        // {"result":"ok","data":"<aes>"} with the game's key.
        public static IResult Encrypted(int gameId, string plain) {
            return Json(new JsonObject { ["result"] = "ok", ["data"] = GameCrypto.Encrypt(gameId, plain) });
        }
    }
}
