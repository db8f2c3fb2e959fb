/*
 * Keeps a WebSocketSharp connection to url open and publishes each received text message to
 * IObserver subscribers. Socket callbacks are queued under a lock and run one per frame in Update,
 * so connection state changes and observer calls happen on the main thread. A close clears the
 * socket and schedules Connect again after reconnectSecs. A background thread started on open
 * pings periodically and records the round-trip time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WebSocketSharp;
using UniRx;
using System.Threading;

public class RtWebsocket2 : MonoBehaviour, IObservable<string>
{
    [NonSerialized]
    public string url = null;

    public float pingEverySecs = 15.0f;

    public float reconnectSecs = 15.0f;

    private float mLastPingSecs = 0;
    private bool mConnected = false;

    private List<IObserver<string>> mObserverList = new List<IObserver<string>> ();

    private Queue<System.Action> mMessageQueue = new Queue<Action> ();

    private WebSocket mWebsocket = null;

    public float LastPingSecs
    {
        get { return mLastPingSecs; }
    }

    public bool IsConnected
    {
        get { return mConnected; }
    }

    public void Connect()
    {
        // Returns without effect when no url is set or a socket already exists, so repeated calls
        // and the scheduled reconnect do not create a second socket.
        if (url == null || IsConnected || mWebsocket != null)
            return;

        mWebsocket = new WebSocket(url);
        mWebsocket.OnMessage += (object sender, MessageEventArgs e) => {
            OnMainThread(() => NotifyObservers(e.Data));
        };

        // The ping thread gets this local copy rather than mWebsocket, because the field is
        // cleared on close while the thread may still hold the socket.
        WebSocket socket = mWebsocket;
        mWebsocket.OnOpen += (object sender, EventArgs e) => {
            OnMainThread(()=>{
                UnityEngine.Debug.Log("Connected " + url);
                mConnected = true;
                StartPingThread(socket, TimeSpan.FromSeconds(pingEverySecs));
            });
        };

        mWebsocket.OnClose += (object sender, CloseEventArgs e) => {
            OnMainThread(()=>{
                UnityEngine.Debug.Log("Disconnected " + url);
                mConnected = false;
                mLastPingSecs = 0;
                mWebsocket = null;

                // Example: with reconnectSecs at 15, a dropped connection is retried 15 seconds
                // after the close is processed.
                Invoke("Connect", reconnectSecs);
            });
        };

        mWebsocket.OnError += (object sender, ErrorEventArgs e) => {
            OnMainThread(()=>{
                UnityEngine.Debug.LogException(e.Exception);
            });
        };

        UnityEngine.Debug.Log("Connecting " + url);
        mWebsocket.ConnectAsync();
    }

    void OnDestroy()
    {
        mObserverList.Clear();
        if (mWebsocket!=null)
        {
            IgnoreExceptions( ()=> mWebsocket.CloseAsync() );
            mWebsocket = null;
        }
    }

    public IDisposable Subscribe(IObserver<string> observer)
    {
        mObserverList.Add(observer);
        // Disposing the returned object removes this observer.
        return new EmptyDisposable(() => 
        {
            mObserverList.Remove(observer);
        });
    }

    private void OnMainThread(System.Action act)
    {
          lock (this)
        {
            mMessageQueue.Enqueue (act);
        }
    }

    private void NotifyObservers(string msg)
    {
        // Iterates over a copy, so an observer may unsubscribe inside OnNext without breaking the
        // loop.
        foreach(var obs in mObserverList.ToArray())
        {
            obs.OnNext(msg);
        }
    }

    void Update()
    {
        if (mMessageQueue.Count > 0)
        {
            Action act;
            lock (this)
            {
                act = mMessageQueue.Dequeue();
            }
            act();
        }
    }

    void StartPingThread(WebSocket socket, TimeSpan sleepTime)
    {
        new Thread(() =>
        {
            while (socket.ReadyState == WebSocketState.Open)
            {
                Thread.Sleep(sleepTime);
                var timeBefore = DateTime.Now;
                // This thread writes mLastPingSecs directly, outside the main-thread queue; with
                // pingEverySecs at 15 the value is refreshed about every 15 seconds plus the ping
                // time.
                if (socket.Ping())
                {
                    var timeAfter = DateTime.Now;
                    mLastPingSecs = (float)(timeAfter - timeBefore).TotalSeconds;
                }
            }
        }) { IsBackground = true }.Start();
    }

    void IgnoreExceptions(System.Action act)
    {
        try
        {
            act();
        }
        catch 
        {

        }
    }
}
