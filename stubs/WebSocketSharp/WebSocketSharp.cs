// Stand-in for websocket-sharp's client: the members the game calls, on System.Net.WebSockets. (The registry's
// WebSocketSharp-netstandard starts its async calls with delegate BeginInvoke, which .NET does not run.)
using System;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using NetSocket = System.Net.WebSockets.WebSocket;
using NetState = System.Net.WebSockets.WebSocketState;

namespace WebSocketSharp {
    public enum WebSocketState {
        Connecting = 0,
        Open = 1,
        Closing = 2,
        Closed = 3
    }

    public class MessageEventArgs : EventArgs {
        internal MessageEventArgs(byte[] rawData) {
            RawData = rawData;
        }

        public byte[] RawData { get; private set; }

        public string Data {
            get { return Encoding.UTF8.GetString(RawData); }
        }
    }

    public class ErrorEventArgs : EventArgs {
        internal ErrorEventArgs(string message, Exception exception) {
            Message = message;
            Exception = exception;
        }

        public string Message { get; private set; }
        public Exception Exception { get; private set; }
    }

    public class CloseEventArgs : EventArgs {
        internal CloseEventArgs(ushort code, string reason, bool wasClean) {
            Code = code;
            Reason = reason;
            WasClean = wasClean;
        }

        public ushort Code { get; private set; }
        public string Reason { get; private set; }
        public bool WasClean { get; private set; }
    }

    // A client socket: events come on a worker thread, as websocket-sharp raises them.
    public class WebSocket : IDisposable {
        readonly Uri mUrl;
        readonly CancellationTokenSource mStop = new CancellationTokenSource();
        readonly SemaphoreSlim mSend = new SemaphoreSlim(1, 1);
        ClientWebSocket mSocket;
        int mClosed;

        public event EventHandler OnOpen;
        public event EventHandler<MessageEventArgs> OnMessage;
        public event EventHandler<ErrorEventArgs> OnError;
        public event EventHandler<CloseEventArgs> OnClose;

        /// <summary>
        /// The protocols argument is ignored in this stub, so no subprotocol is offered on connect;
        /// websocket-sharp sends the given protocols in its opening handshake.
        /// </summary>
        public WebSocket(string url, params string[] protocols) {
            mUrl = new Uri(url);
            if (mUrl.Scheme != "ws" && mUrl.Scheme != "wss") {
                throw new ArgumentException("The scheme part is not 'ws' or 'wss'.", "url");
            }
            WaitTime = TimeSpan.FromSeconds(5);
        }

        public TimeSpan WaitTime { get; set; }

        public WebSocketState ReadyState {
            get {
                if (mSocket == null) {
                    return mClosed != 0 ? WebSocketState.Closed : WebSocketState.Connecting;
                }
                switch (mSocket.State) {
                    case NetState.Open: return WebSocketState.Open;
                    case NetState.CloseSent:
                    case NetState.CloseReceived: return WebSocketState.Closing;
                    case NetState.None:
                    case NetState.Connecting: return WebSocketState.Connecting;
                    default: return WebSocketState.Closed;
                }
            }
        }

        public bool IsAlive {
            get { return ReadyState == WebSocketState.Open; }
        }

        public void ConnectAsync() {
            Task.Run(Run);
        }

        async Task Run() {
            var socket = new ClientWebSocket();
            mSocket = socket;
            try {
                using (var timeout = CancellationTokenSource.CreateLinkedTokenSource(mStop.Token)) {
                    timeout.CancelAfter(WaitTime);
                    await socket.ConnectAsync(mUrl, timeout.Token);
                }
            } catch (Exception ex) {
                Error("An error has occurred during a connect.", ex);
                Closed(1006, string.Empty, false);
                return;
            }
            Raise(OnOpen, EventArgs.Empty);
            var buffer = new byte[8192];
            var message = new System.IO.MemoryStream();
            try {
                while (socket.State == NetState.Open) {
                    var r = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), mStop.Token);
                    if (r.MessageType == WebSocketMessageType.Close) {
                        Closed((ushort)(socket.CloseStatus ?? WebSocketCloseStatus.NormalClosure), socket.CloseStatusDescription, true);
                        return;
                    }
                    message.Write(buffer, 0, r.Count);
                    if (r.EndOfMessage) {
                        var data = message.ToArray();
                        message.SetLength(0);
                        Raise(OnMessage, new MessageEventArgs(data));
                    }
                }
            } catch (OperationCanceledException) {
            } catch (Exception ex) {
                Error("An exception has occurred while receiving.", ex);
            }
            Closed(1006, string.Empty, false);
        }

        void Raise<T>(EventHandler<T> handler, T args) {
            if (handler != null) {
                handler(this, args);
            }
        }

        void Raise(EventHandler handler, EventArgs args) {
            if (handler != null) {
                handler(this, args);
            }
        }

        void Error(string message, Exception ex) {
            Raise(OnError, new ErrorEventArgs(message, ex));
        }

        void Closed(ushort code, string reason, bool clean) {
            if (Interlocked.Exchange(ref mClosed, 1) == 0) {
                Raise(OnClose, new CloseEventArgs(code, reason ?? string.Empty, clean));
            }
        }

        public void SendAsync(string data, Action<bool> completed) {
            Task.Run(async () => {
                var ok = false;
                await mSend.WaitAsync();
                try {
                    if (mSocket != null && mSocket.State == NetState.Open) {
                        await mSocket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(data)), WebSocketMessageType.Text, true, mStop.Token);
                        ok = true;
                    }
                } catch (Exception ex) {
                    Error("An error has occurred during a send.", ex);
                } finally {
                    mSend.Release();
                }
                if (completed != null) {
                    completed(ok);
                }
            });
        }

        // the server answers pings by itself; an open socket is a live one
        public bool Ping() {
            return IsAlive;
        }

        public void Close() {
            var socket = mSocket;
            try {
                if (socket != null && socket.State == NetState.Open) {
                    socket.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None).Wait(WaitTime);
                }
            } catch (Exception) {
            }
            mStop.Cancel();
            Closed(1000, string.Empty, true);
        }

        public void CloseAsync() {
            Task.Run(Close);
        }

        void IDisposable.Dispose() {
            Close();
        }
    }
}
