/*
 * Wraps a WebSocketSharp socket in a Unity component and moves its open, message, error and close
 * callbacks, which arrive on socket threads, onto the main thread. Each socket callback copies its
 * arguments into this file's event-args types and enqueues an action under _queueLock. Update runs
 * at most one queued action per frame, and that action invokes the matching public EventHandler
 * field. On close the socket is dropped and, if reconnects are allowed, Reconnect is scheduled
 * with a growing delay and calls Connect again.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace qualenia.websockets
{
    public class MessageEventArgs : EventArgs
    {
        public string Data { get; set; }
        public byte[] RawData { get; set; }
    }

    public class ErrorEventArgs : EventArgs
    {
        public Exception Exception { get; set; }
        public string Message { get; set; }
    }

    public class CloseEventArgs : EventArgs
    {
        public ushort Code { get; set; }
        public string Reason { get; set; }
        public bool WasClean { get; set; }
    }
    public class WebSocketUnity : MonoBehaviour
    {
        public EventHandler onOpenEvent;
        public EventHandler onMessageEvent;
        public EventHandler onErrorEvent;
        public EventHandler onCloseEvent;


        /// <summary>
        /// Null before Connect and after OnDisable or OnApplicationQuit, in which case Send does
        /// nothing.
        /// </summary>
        private WebSocketSharp.WebSocket _ws;
        private string _url;
        /// <summary>
        /// Reconnect attempts since the last successful open; squared to get the reconnect delay in
        /// OnWsClose and reset to zero in _ws_OnOpen.
        /// </summary>
        private int mConnectCount;
        private bool _allowReconnects;

        /// <summary>
        /// Seconds slept per loop by the ping thread; read when a connection opens, so a change
        /// applies from the next connection.
        /// </summary>
        public int pingTimeDelta = 2;

        public bool allowReconnects
        {
            get { return _allowReconnects; }
            set { _allowReconnects = value; }
        }

        /// <summary>
        /// Background thread that sleeps in steps of pingTimeDelta seconds while the given socket
        /// reports IsAlive, then logs that it finished; one is started per successful open and it
        /// does not keep the process alive.
        /// </summary>
        private class WebSocketPingThread
        {
            private WebSocketSharp.WebSocket _ws;
            private int _pingTimeDelta;

            public WebSocketPingThread(WebSocketSharp.WebSocket ws, int pingTimeDelta = 2)
            {
                _ws = ws;
                _pingTimeDelta = pingTimeDelta;
            }

            public void Start()
            {
                Thread pingThread = new Thread(PingThread)
                {
                    Name = "WS Pinging Thread",
                    IsBackground = true
                };
                pingThread.Start();
            }

            private void PingThread()
            {
                while (_ws.IsAlive)
                {
                    Thread.Sleep(_pingTimeDelta * 1000);
                }
                Debug.LogWarning(String.Format("{0} finished", Thread.CurrentThread.Name));
            }
        }

        /// <summary>
        /// Filled by socket callbacks and drained by Update on the main thread, both under
        /// _queueLock.
        /// </summary>
        protected Queue<Action> _wsEventsQueue = new Queue<Action>();
        private object _queueLock = new object();
        public virtual void Connect(string url, bool allowReconnects = true)
        {
            _url = url;
            _allowReconnects = allowReconnects;

            // The old socket's close handler is removed before OnDisable closes it, so a
            // deliberate close enqueues no close event and schedules no reconnect.
            if (_ws != null)
            {
                _ws.OnClose -= _ws_OnClose;
            }
            OnDisable();
            // A fresh queue drops any events still pending from the previous socket.
            _wsEventsQueue = new Queue<Action>();

            Debug.Log(gameObject.name + "connect to " + url);

            _ws = new WebSocketSharp.WebSocket(url);

            _ws.OnOpen += _ws_OnOpen;
            _ws.OnMessage += _ws_OnMessage;
            _ws.OnError += _ws_OnError;
            _ws.OnClose += _ws_OnClose;



            _ws.WaitTime = TimeSpan.FromSeconds(5);

            _ws.ConnectAsync();
        }

        public virtual void Send(string data)
        {
            if (_ws != null)
            {
                _ws.SendAsync(data, null);
            }
        }

        private void _ws_OnOpen(object sender, EventArgs e)
        {
            Debug.Log("[_ws_OnOpen]");

            // A successful open resets the backoff, so the next drop waits one second again.
            mConnectCount = 0;
            lock (_queueLock)
            {
                _wsEventsQueue.Enqueue(() => {
                    OnWsOpen(e);
                });
            }
            new WebSocketPingThread(_ws, pingTimeDelta).Start();
        }
        private void _ws_OnMessage(object sender, WebSocketSharp.MessageEventArgs e)
        {
            Debug.Log("[WebSocketUnity] [_ws_OnMessage] '" + e.Data + "'");
            lock (_queueLock)
            {
                MessageEventArgs me = new MessageEventArgs();
                me.Data = e.Data;
                me.RawData = e.RawData;
                _wsEventsQueue.Enqueue(() => {
                    OnWsMessage(me);
                });
            }
        }

        private void _ws_OnError(object sender, WebSocketSharp.ErrorEventArgs e)
        {
            Debug.Log("[WebSocketUnity] [_ws_OnError] " + e.Message);
            if (e.Exception != null)
            {
                Debug.LogException(e.Exception);
                if (e.Exception.InnerException != null)
                {
                    Debug.LogException(e.Exception.InnerException);
                }
            }
            lock (_queueLock)
            {
                ErrorEventArgs me = new ErrorEventArgs();
                me.Exception = e.Exception;
                me.Message = e.Message;
                _wsEventsQueue.Enqueue(() => {
                    OnWsError(me);
                });
            }
        }

        private void _ws_OnClose(object sender, WebSocketSharp.CloseEventArgs e)
        {
            Debug.LogWarning("[_ws_OnClose]");
            lock (_queueLock)
            {
                CloseEventArgs me = new CloseEventArgs();
                me.Code = e.Code;
                me.Reason = e.Reason;
                me.WasClean = e.WasClean;
                _wsEventsQueue.Enqueue(() => {
                    OnWsClose(me);
                });
            }
        }

        private void Update()
        {
            Action act = null;
            lock (_queueLock)
            {
                // The action runs outside the lock, so socket threads can keep enqueueing while a
                // handler runs.
                if (_wsEventsQueue.Count > 0)
                {
                    act = _wsEventsQueue.Dequeue();
                }
            }
            if (act != null)
            {
                act();
            }
        }

        private void OnWsOpen(EventArgs e)
        {
            Debug.Log("[OnWsOpen]");
            if (onOpenEvent != null)
                onOpenEvent.Invoke(this, e);
        }
        private void OnWsMessage(MessageEventArgs e)
        {
            Debug.Log("[OnWsMessage]");
            if (onMessageEvent != null)
                onMessageEvent.Invoke(this, e);
        }
        private void OnWsError(ErrorEventArgs e)
        {
            Debug.Log("[OnWsError] " + e.Message);
            if (onErrorEvent != null)
                onErrorEvent.Invoke(this, e);
        }
        private void OnWsClose(CloseEventArgs e)
        {
            Debug.Log("[OnWsClose] " + e.Reason);
            if (onCloseEvent != null)
                onCloseEvent.Invoke(this, e);

            // Listeners are notified before the socket is dropped; with reconnects allowed the
            // delay is the attempt count squared in seconds, so repeated failures wait 1, 4, 9, 16
            // seconds until an open resets the count.
            OnDisable();
            if (_allowReconnects)
            {
                mConnectCount++;
                // Invoke finds the method by its name string, so renaming Reconnect breaks this
                // call without a compile error.
                Invoke("Reconnect", mConnectCount * mConnectCount);
            }
        }
        private void Reconnect()
        {
            Debug.Log("[Reconnect]");
            Connect(_url);
        }

        /// <summary>
        /// Unity also calls this when the component is disabled; nulling _ws after the asynchronous
        /// close makes later Send calls no-ops.
        /// </summary>
        public virtual void OnDisable()
        {
            if (_ws != null)
            {
                _ws.CloseAsync();
                _ws = null;
            }
        }
        private void OnApplicationQuit()
        {
            if (_ws != null)
            {
                _ws.CloseAsync();
                _ws = null;
            }
        }
    }
}
