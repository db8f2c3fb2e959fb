// The stand-in game server's websockets: notifications to a player and a game's moves to its players.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace StubServer {
    // One open websocket: sends are serialized; incoming frames are read and dropped.
    public class SocketConnection {
        readonly WebSocket mSocket;
        readonly SemaphoreSlim mSendLock = new SemaphoreSlim(1, 1);
        public readonly int PlayerId;
        public readonly int GameId;

        public SocketConnection(WebSocket socket, int playerId, int gameId) {
            mSocket = socket;
            PlayerId = playerId;
            GameId = gameId;
        }

        public async Task SendAsync(string text) {
            var bytes = Encoding.UTF8.GetBytes(text);
            await mSendLock.WaitAsync();
            try {
                if (mSocket.State == WebSocketState.Open) {
                    await mSocket.SendAsync(bytes, WebSocketMessageType.Text, true, CancellationToken.None);
                }
            } catch (WebSocketException) {
            } catch (ObjectDisposedException) {
            } finally {
                mSendLock.Release();
            }
        }

        public async Task RunAsync(CancellationToken token) {
            var buffer = new byte[4096];
            try {
                while (mSocket.State == WebSocketState.Open && !token.IsCancellationRequested) {
                    var r = await mSocket.ReceiveAsync(buffer, token);
                    if (r.MessageType == WebSocketMessageType.Close) {
                        await mSocket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
                        break;
                    }
                }
            } catch (OperationCanceledException) {
            } catch (WebSocketException) {
            }
        }

        public void Abort() {
            mSocket.Abort();
        }
    }

    // The open game sockets (GameId > 0) and notification sockets (GameId == 0).
    public class SocketHub {
        readonly object mLock = new object();
        readonly List<SocketConnection> mConnections = new List<SocketConnection>();

        public void Add(SocketConnection c) {
            lock (mLock) {
                mConnections.Add(c);
            }
        }

        public void Remove(SocketConnection c) {
            lock (mLock) {
                mConnections.Remove(c);
            }
        }

        List<SocketConnection> Find(Func<SocketConnection, bool> match) {
            lock (mLock) {
                return mConnections.Where(match).ToList();
            }
        }

        public void SendToGame(int gameId, int playerId, string text) {
            foreach (var c in Find(c => c.GameId == gameId && c.PlayerId == playerId)) {
                _ = c.SendAsync(text);
            }
        }

        public void SendNotification(int playerId, string text) {
            foreach (var c in Find(c => c.GameId == 0 && c.PlayerId == playerId)) {
                _ = c.SendAsync(text);
            }
        }

        public int Count(int gameId, int playerId) {
            return Find(c => c.GameId == gameId && c.PlayerId == playerId).Count;
        }

        public void AbortAll() {
            foreach (var c in Find(c => true)) {
                c.Abort();
            }
        }
    }
}
