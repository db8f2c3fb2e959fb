// Stands in for the game's online services: the account, lobby, matchmaking and game-move server, its
// notification and game websockets, telemetry and the purchase checks (which it refuses). Everything is
// kept in memory. It listens on 127.0.0.1 at the port given as its one argument (0 = any free port).
// Tests start it in their own process with StubServer.GameServer.Start(0). ENDPOINTS.md lists the calls.
using System;

namespace StubServer {
    public static class Program {
        public static int Main(string[] args) {
            int port = 0;
            if (args.Length > 0 && !int.TryParse(args[0], out port) || port < 0 || port > 65535) {
                System.Console.Error.WriteLine("usage: Server [port]   (0 = any free port)");
                return 2;
            }
            using var server = GameServer.Start(port, logToConsole: true);
            System.Console.WriteLine("Listening on " + server.BaseUrl);
            System.Console.Out.Flush();
            server.WaitForShutdownAsync().GetAwaiter().GetResult();
            return 0;
        }
    }
}
