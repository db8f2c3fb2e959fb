/*
 * Connect wraps one WebSocketSharp socket in an observable of text messages that is observed on
 * the Unity main thread. Subscribing hooks the message handler and starts a ping on every
 * interval, which closes the socket when a ping fails. It also starts a reconnect that calls
 * ConnectAsync one interval after each close, so a failed ping leads to a reconnect. Disposing the
 * subscription stops the reconnect first, then the ping, then closes the socket and removes the
 * message handler, so that final close does not reconnect. The socket is created once per Connect
 * call, so each new subscription attaches further handlers to the same socket.
 */
using System;
using System.IO;
using com.belvaro;
using UniRx;
using WebSocketSharp;



namespace qualenia.rtnet2
{
public class RtWebsocket
{
    public RtWebsocket()
    {
    }

    public static IObservable<string> Connect(string url, float pingTimeSecs = 15.0f)
    {
        var pingTime = TimeSpan.FromSeconds(pingTimeSecs);
        var log = QualeniaLogger.GetLog("RtWebsocket "+url);

        var ws = new WebSocket(url);
        ws.OnError += (sender,e) => log.LogException( e.Exception );
        
        var rx = Observable.Create<string>(obs =>
                                           {
                                               ws.OnOpen += (sender,e) => log.Log( "Connected" );
                                               var disp = new CompositeDisposable();
                                               ReconnectOnClose(ws, pingTime, log).AddTo(disp);
                                               ping(ws, pingTime, log).AddTo(disp);
                                               Disposable.Create(()=>ws.CloseAsync()).AddTo(disp);
                                               EventHandler<MessageEventArgs> onMessage = (sender,e) => obs.OnNext(e.Data);
                                               ws.OnMessage += onMessage;
                                               Disposable.Create(()=>ws.OnMessage -= onMessage).AddTo(disp);
                                               log.Log( "Connecting..." );
                                               ws.ConnectAsync();
                                               return disp;
                                           });

        return rx.ObserveOnMainThread();
    }

    private static IDisposable ping(WebSocket ws, TimeSpan pingTime, QualeniaLog log)
    {
        return Observable.Interval(pingTime)
            .Subscribe( l=> {
                               if( !ws.Ping() )
                               {
                                  log.Log( $"Ping failed" );
                                  ws.CloseAsync();
                               }
                            } );
    }

    private static IDisposable ReconnectOnClose(WebSocket ws, TimeSpan pingTime, QualeniaLog log)
    {
        var close = Observable.FromEventPattern<EventHandler<CloseEventArgs>,CloseEventArgs>(h => h,
                                                                                                h => ws.OnClose += h,
                                                                                                h => ws.OnClose -= h);

        // With the default 15 seconds, a close is followed by a reconnect attempt 15 seconds
        // later.
        return close
            .Delay( pingTime )
            .Subscribe( e => {
                                log.Log( $"Reconnecting..." );
                                ws.ConnectAsync();
                            } );
    }
}
}
