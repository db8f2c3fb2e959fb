/*
 * Keeps one WebSocketSharp connection to a URL open and passes each received text to an observer
 * on the Unity main thread. Socket callbacks enqueue actions under a lock on the instance, and a
 * coroutine on the owner runs one per frame and, after an open, pings every pingEvery seconds on a
 * separate thread. A close stops pinging and reconnects after five seconds; Dispose clears the
 * socket and URL, which ends the coroutine and turns later reconnects into no-ops.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using WebSocketSharp;

namespace qualenia.websockets
{
    /// <summary>
    /// Simple commands interface.
    /// Listen to the websocket for commands and
    /// execute <code>observer(command)</code> when one is
    /// received.
    /// </summary>
    internal class WebsocketReader : System.IDisposable
    {
        private string url;
        private Action<string> observer;
        private WebSocket ws;
        private MonoBehaviour owner;
        private Queue<Action> eventQueue = new Queue<Action>();
        private float pingEvery = 15;
        /// <summary>
        /// Time.time when the next ping is due, or -1 while pinging is off (before OnOpen and after
        /// a close or Dispose); an open at time 100 with pingEvery 15 makes the first ping due at
        /// 115.
        /// </summary>
        private float NextPingTime = -1;

        public WebsocketReader(MonoBehaviour owner, string url, Action<string> observer, float pingTime = 15)
        {
            this.url = url;
            this.observer = observer;
            this.owner = owner;
            pingEvery = pingTime;
            Reconnect();
            this.owner.StartCoroutine(UpdateLoop());
        }

        void StopPing()
        {
            NextPingTime = -1;
        }

        void ResetNextPing()
        {
            NextPingTime = Time.time + pingEvery;
        }

        bool IsNeedsPing()
        {
            return NextPingTime >= 0 && Time.time >= NextPingTime;
        }

        IEnumerator UpdateLoop()
        {
            while (ws != null)
            {
                DequeueEvent();
                if (IsNeedsPing())
                {
                    ResetNextPing();
                    // The socket is captured in a local so the ping thread uses this socket even
                    // if Reconnect or Dispose replaces ws meanwhile.
                    WebSocket socket = ws;
                    Thread pingThread = new Thread(() => {
                        socket.Ping();
                    });
                    pingThread.Start();
                }
                yield return null;
            }
        }

        void DequeueEvent()
        {
            // The unlocked count check avoids the lock on empty frames; the count is tested again
            // under the lock before dequeuing.
            if (eventQueue.Count > 0)
            {
                Action act = null;
                lock (this)
                {
                    if (eventQueue.Count > 0)
                    {
                        act = eventQueue.Dequeue();
                    }
                }
                if (act != null)
                {
                    act();
                }
            }
        }

        void Enqueue(Action act)
        {
            lock (this)
            {
                eventQueue.Enqueue(act);
            }
        }

        public void Reconnect()
        {
            if (url == null)
                return;
            Debug.Log("Connecting to " + url);
            ws = new WebSocket(url);
            ws.OnOpen += (sender, e) => {
                Enqueue(() => OnOpen(e));
            };
            ws.OnMessage += (sender, e) => {
                Enqueue(() => OnMessage(e));
            };
            // Errors are only logged, not queued; reconnecting is left to the close event.
            ws.OnError += (sender, e) => {
                Debug.LogException(e.Exception);
            };
            ws.OnClose += (sender, e) => {
                Enqueue(() => OnClose(e));
            };
            ws.ConnectAsync();
        }


        void OnOpen(EventArgs e)
        {
            Debug.Log("Websocket connected");
            ResetNextPing();
        }

        void OnMessage(WebSocketSharp.MessageEventArgs e)
        {
            Debug.Log("Rcv Websocket " + e.Data);
            observer(e.Data);
        }

        void OnClose(WebSocketSharp.CloseEventArgs e)
        {
            Debug.Log("Websocket closed");
            StopPing();
            owner.StartCoroutine(ReconnectAfter(5));
        }

        IEnumerator ReconnectAfter(float secs)
        {
            yield return new WaitForSeconds(secs);
            Reconnect();
        }

        public void Dispose()
        {
            if (ws != null)
            {
                ws.CloseAsync();
                ws = null;
                // With url cleared, a pending ReconnectAfter returns without opening a socket.
                url = null;
                StopPing();
            }
        }

    }
}
