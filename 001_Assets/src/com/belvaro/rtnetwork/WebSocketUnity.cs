/*
 * Wraps a WebSocketSharp socket for Unity. Socket callbacks arrive on other threads, are copied
 * into this file's own event-argument types and are queued as actions under a lock. Update runs
 * those actions on the main thread, where they raise the public onOpenEvent, onMessageEvent,
 * onErrorEvent and onCloseEvent handlers. Connect replaces any existing socket. After a close,
 * reconnects are scheduled with growing delays when allowed, and the delay counter resets when a
 * connection opens. A background thread started on each open watches whether the socket stays
 * alive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Threading;
using WebSocketSharp;

namespace com.belvaro.rtnetwork
{
    /********************************
     * CLASSES FOR INTEROP BETWEEN WEBSOCKETUNITY AND WEBSOCKETSHARP
     */
    public class MessageEventArgs : EventArgs
    {
        public string Data { get; set; }
        public byte[] RawData { get; set; }
    }

    public class ErrorEventArgs : System.EventArgs
    {
        public System.Exception Exception { get; set; }
        public string Message { get; set; }
    }

    public class CloseEventArgs : EventArgs
    {
        public ushort Code { get; set; }
        public string Reason { get; set; }
        public bool WasClean { get; set; }
    }

    //*******

    public class WebSocketUnity : MonoBehaviour
    {
        // WebSocketSharp events are forwarded through our own event handlers,
        // so they can be attached from outside the class
        public System.EventHandler onOpenEvent;
        public System.EventHandler onMessageEvent;
        public System.EventHandler onErrorEvent;
        public System.EventHandler onCloseEvent;

        private WebSocket _ws;
        private string _url;
        /// <summary>
        /// Number of closes since the last successful open; its square is the reconnect delay in
        /// seconds.
        /// </summary>
        private int _connectCount;
        private bool _allowReconnects;

        // Can increase this to allow for different timing

        public int pingTimeDelta = 2;

        protected QualeniaLog log = QualeniaLogger.GetLog("WebSocketUnity");

        /// <summary>
        /// Filled by WebSocketSharp callback threads and drained by Update on the main thread; both
        /// sides access it under _queueLock.
        /// </summary>
        protected Queue<Action> _wsEventsQueue = new Queue<Action>();
        private readonly object _queueLock = new object();

        public bool allowReconnects
        {
            get { return _allowReconnects; }
            set { _allowReconnects = value; }
        }


        public virtual void Connect(string url, bool allowReconnects = true)
        {
            _url = url;
            _allowReconnects = allowReconnects;

            // Unhooking OnClose first means closing the old socket in OnDisable does not queue a
            // close event that would schedule a reconnect.
            if (_ws != null)
                _ws.OnClose -= _ws_OnClose;
            OnDisable();
            // A fresh queue drops events still pending from the previous socket.
            _wsEventsQueue = new Queue<Action>();

            log.Log(gameObject.name + "connect to " + url);

            _ws = new WebSocket(url);
            _ws.OnOpen += _ws_OnOpen;
            _ws.OnMessage += _ws_OnMessage;
            _ws.OnError += _ws_OnError;
            _ws.OnClose += _ws_OnClose;
            _ws.WaitTime = TimeSpan.FromSeconds(5);
            _ws.ConnectAsync();
        }

        /// <summary>
        /// Does nothing while no socket exists, that is before Connect or after a close; the send
        /// is asynchronous and has no completion callback.
        /// </summary>
        public virtual void Send(string data)
        {
            if (_ws != null)
                _ws.SendAsync(data, null);
        }

        void _ws_OnOpen(object sender, EventArgs e)
        {
            log.Log("[_ws_OnOpen]");
            // A successful open resets the backoff, so the next close waits 1 second again.
            _connectCount = 0;
            lock (_queueLock)
            {
                _wsEventsQueue.Enqueue(() =>
                {
                    OnWsOpen(e);
                });
            }

            // Start pinging
            new WebSocketPingThread(_ws, pingTimeDelta).Start();
        }

        void _ws_OnMessage(object sender, WebSocketSharp.MessageEventArgs e)
        {
            lock (_queueLock)
            {
                // The event data is copied into this file's MessageEventArgs, so handlers never
                // receive the WebSocketSharp type.
                var args_to_pass = new MessageEventArgs();
                args_to_pass.Data = e.Data;
                args_to_pass.RawData = e.RawData;

                // Put a lmbda in the queue
                _wsEventsQueue.Enqueue(() =>
                    {
                        OnWsMessage(args_to_pass);
                    });
            }
        }

        void _ws_OnError(object sender, WebSocketSharp.ErrorEventArgs e)
        {
            lock (_queueLock)
            {
                var args_to_pass = new ErrorEventArgs();
                args_to_pass.Exception = e.Exception;
                args_to_pass.Message = e.Message;

                _wsEventsQueue.Enqueue(() =>
                    {
                        OnWsError(args_to_pass);
                    });
            }
        }

        void _ws_OnClose(object sender, WebSocketSharp.CloseEventArgs e)
        {
            log.LogWarning("[_ws_OnClose] ");
            lock (_queueLock)
            {
                var args_to_pass = new CloseEventArgs();
                args_to_pass.Code = e.Code;
                args_to_pass.Reason = e.Reason;
                args_to_pass.WasClean = e.WasClean;

                _wsEventsQueue.Enqueue(() => { OnWsClose(args_to_pass); });
            }
        }

        /// <summary>
        /// Runs at most one queued event per frame, so three messages arriving together are
        /// dispatched over the next three frames. The action runs outside the lock, so socket
        /// callbacks are not held up while a handler runs.
        /// </summary>
        void Update()
        {
            Action action = null;
            lock (_queueLock)
            {
                if (_wsEventsQueue.Count > 0)
                    action = _wsEventsQueue.Dequeue();
            }

            if (action != null)
            {
                action();
            }
        }

        void OnWsOpen(System.EventArgs e)
        {
            log.Log("[OnWsOpen]");
            if (onOpenEvent != null)
                onOpenEvent(this, e);
        }

        void OnWsMessage(MessageEventArgs e)
        {
            log.Log("[OnWsMessage]");
            if (onMessageEvent != null)
                onMessageEvent(this, e);
        }

        void OnWsError(ErrorEventArgs e)
        {
            log.Log("[OnWsError] " + e.Exception);
            if (onErrorEvent != null)
                onErrorEvent(this, e);
        }

        void OnWsClose(CloseEventArgs e)
        {
            log.Log("[OnWsClose] " + e.Reason);
            if (onCloseEvent != null)
                onCloseEvent(this, e);

            // Reset websocket and reconnect
            OnDisable();

            // With reconnects allowed, the delay grows quadratically: after one, two and three
            // closes without an open in between, Reconnect runs after 1, 4 and 9 seconds.
            if (_allowReconnects)
            {
                _connectCount++;
                Invoke("Reconnect", _connectCount * _connectCount);
            }
        }

        void Reconnect()
        {
            log.Log("[Reconnect]");
            Connect(_url, true);
        }

        /// <summary>
        /// Starts closing the socket without waiting and forgets it, so Send does nothing until the
        /// next Connect; Unity also calls this when the component is disabled.
        /// </summary>
        public virtual void OnDisable()
        {
            if (_ws != null)
            {
               
                    _ws.CloseAsync();
                    _ws = null;
            }
        }

        void OnApplicationQuit()
        {
            if (_ws != null)
            {
                _ws.CloseAsync();
                _ws = null;
            }
        }

        /***************************************
         * INTERNAL CONNECTION WATCHING THREAD
         ***************************************/
        class WebSocketPingThread
        {
            private WebSocket _ws;
            private int _pingTimeDelta;

            public WebSocketPingThread(WebSocket ws, int pingTimeDelta = 2)
            {
                _ws = ws;
                _pingTimeDelta = pingTimeDelta;
            }

            public void Start()
            {
                var thread =
                    new Thread(new ThreadStart(PingThread))
                    {
                        Name = "WS Pinging Thread",
                        IsBackground = true
                    };
                thread.Start();
            }

            /// <summary>
            /// Reads IsAlive every pingTimeDelta seconds (2000 ms sleeps with the default 2) and
            /// logs the thread name once it reports false; as a background thread it does not keep
            /// the process running.
            /// </summary>
            void PingThread()
            {
                while (_ws.IsAlive) 
                {
                    Thread.Sleep(_pingTimeDelta * 1000);
                }

                QualeniaLogger.LogWarning(string.Format("{0} finished", Thread.CurrentThread.Name));
            }
        }
    }

    public class WebSocketUnityNET : WebSocketUnity
    {
        // Dummy class, used to have additional Interface for init parameters
    }
}
