/*
 * Runs a move-ordered message channel over caller-supplied observables. Send queues outgoing
 * payloads and hands them to Sender one at a time, and each send claims the current move order.
 * Incoming messages come from Receiver, or from Poller when Receiver stays silent for
 * PollWaitTimeSecs. A payload is kept only when its order equals NextCoreState.MoveOrder. Kept
 * payloads, statuses and the first error are queued as RTNetRcv values, which the caller drains
 * with Receive and tells apart with Match. NextCoreState, holding the move order and etag, is
 * shared by the send and receive paths, and nothing arrives until StartReceive subscribes.
 */
using System.Text;
using com.belvaro;
using UniRx;
using System.Collections.Generic;
using System;
using System.Linq;
using qualenia.Functional;



namespace qualenia.rtnet2
{


/// <summary>
/// Immutable pair of the next expected move order and an etag; the channel replaces it rather than
/// changing it.
/// </summary>
public class RTNetState
{
    public RTNetState(int order, string tag = null)
    {
        MoveOrder = order;
        ETag = tag;
    }

    public int MoveOrder { get; private set; }
    public string ETag {get; private set; }
}

/// <summary>
/// Payload i of the array has move order FirstPayloadMoveOrder + i; the status-only constructor
/// sets the order to -1 and carries no payload.
/// </summary>
public class RTNetMessage<T,TStatus>
{
    public RTNetMessage(int firstorder, TStatus status, T[] payloads, string nextEtag = null)
    {
        NextEtag = nextEtag;
        FirstPayloadMoveOrder = firstorder;
        Status = status;
        Payload = Option.Some(payloads);
    }

    public RTNetMessage(TStatus status, string nextEtag = null)
    {
        NextEtag = nextEtag;
        Status = status;
        FirstPayloadMoveOrder = -1;
        Payload = Option.None<T[]>();
    }

    public int FirstPayloadMoveOrder { get; private set; }
    public string NextEtag {get; private set; }
    public TStatus Status { get; private set; }
    public Option<T[]> Payload { get; private set; }
}

public class RTNetSendReturn<TStatus>
{
    public RTNetSendReturn(TStatus status, string etag = null)
    {
        ETag = etag;
        Status = status;
    }
    public string ETag { get; private set; }
    public TStatus Status { get; private set; }
}

public class RTNet2<T, TSend, TStatus> : IDisposable
{
    private QualeniaLog mLog = QualeniaLogger.GetLog("rtnet2");
    private Queue<TSend> mSendQueue = new Queue<TSend>();
    private Queue<RTNetRcv<T,TStatus>> mRcvQueue = new Queue<RTNetRcv<T,TStatus>>();
    /// <summary>
    /// True while one Sender call is outstanding, so at most one send is in flight.
    /// </summary>
    private bool mSending = false;
    private IDisposable mDispose = Disposable.Empty;
    /// <summary>
    /// Unity time of the last handled message, read only by DebugText.
    /// </summary>
    private float mLastInTime;

    public Func<RTNetState, TSend, IObservable<RTNetSendReturn<TStatus>>> Sender { get; set; }
    public Func<RTNetState, IObservable<RTNetMessage<T,TStatus>>> Poller { get; private set; }
    public IObservable<RTNetMessage<T,TStatus>> Receiver { get; private set; }
    public float PollWaitTimeSecs { get; private set; }
    public Option<Exception> LastError { get; private set; }
    public RTNetState NextCoreState { get; private set; }

    /// <summary>
    /// Shared instance that Receive returns whenever nothing is queued.
    /// </summary>
    public RTNetRcv<T,TStatus> EMPTY_RECEIVE = new RTNetRcvEmpty<T,TStatus>();

    public RTNet2(Func<RTNetState, TSend, IObservable<RTNetSendReturn<TStatus>>> asender, Func<RTNetState, IObservable<RTNetMessage<T,TStatus>>> apoller, IObservable<RTNetMessage<T,TStatus>> rcv)
    {
        // A new channel expects move order 0 with an empty etag until StartReceive sets another.
        NextCoreState = new RTNetState(0, string.Empty);
        Sender = asender;
        Poller = apoller;
        Receiver = rcv;
    }

    public void StartReceive(int nextMoveOrder, float pollwaitsecs, string nextEtag = null)
    {
        NextCoreState = new RTNetState(nextMoveOrder, nextEtag);
        PollWaitTimeSecs = pollwaitsecs;
        mLastInTime = UnityEngine.Time.time;

        var cd = new CompositeDisposable();

        // Share lets both pipelines below use one subscription to Receiver.
        var rcv = Receiver.Share();
        // Buffer emits one list per window, and only an empty window triggers Poller with the
        // current state. For example, with pollwaitsecs 5, five seconds without a pushed message
        // cause one poll, and its result goes through HandleMessage like a pushed message.
        rcv
            .Buffer( TimeSpan.FromSeconds( pollwaitsecs ) )
            .Where( l => l.Count == 0 )
            .SelectMany( l => Poller( NextCoreState ) )
            .Subscribe( HandleMessage, HandleError )
            .AddTo( cd );
            
        rcv
            .Subscribe( HandleMessage, HandleError )
            .AddTo( cd );

        mDispose = cd;
    }

    public void Dispose()
    {
        mDispose.Dispose();
        mDispose = Disposable.Empty;
    }

    public bool IsError { get { return LastError.IsSome; } }

    /// <summary>
    /// Queues the message status even when all its payloads are discarded. Each accepted payload
    /// advances NextCoreState, so later items in the same array can match. Example: expected order
    /// 5, message starting at 4 with three payloads gives 4 discarded, 5 and 6 accepted, expected
    /// order 7, and the etag taken from the message.
    /// </summary>
    private void HandleMessage(RTNetMessage<T,TStatus> message)
    {
        if(IsError)
            return;

        mLastInTime = UnityEngine.Time.time;
        mRcvQueue.Enqueue(new RTNetRcvStatus<T,TStatus>(message.Status));
        message.Payload.MatchAction(payload =>
                                    {
                                        for( int i=0; i<payload.Length; i++ )
                                        {
                                            var order = message.FirstPayloadMoveOrder+i;
                                            if( order == NextCoreState.MoveOrder )
                                            {
                                                mRcvQueue.Enqueue(new RTNetRcvPayload<T,TStatus>(payload[i]));
                                                NextCoreState = new RTNetState( order + 1, message.NextEtag );
                                            }
                                            else
                                            {
                                                mLog.LogWarning( "Discarding message as order=" + order + " != "+ NextCoreState.MoveOrder );
                                            }
                                        }
                                    });
    }

    /// <summary>
    /// The payload takes the current order, and NextCoreState moves one ahead before the reply
    /// arrives. A received payload carrying the sent order therefore no longer matches and is
    /// discarded.
    /// </summary>
    private void SendNext()
    {
        if(IsError)
            return;

        if( !mSending )
        {
            if( mSendQueue.Count > 0 )
            {
                mSending = true;
                var payload = mSendQueue.Dequeue();
                var sendCore = NextCoreState;
                NextCoreState = new RTNetState(sendCore.MoveOrder+1, sendCore.ETag);
                Sender(sendCore, payload)
                    .Subscribe(m =>
                               {
                                   HandleSendReturn(sendCore, m);
                                   // The flag is cleared only after the reply is handled, so the
                                   // next queued payload starts only then; on a send error it
                                   // stays set, and IsError blocks further sends.
                                   mSending = false;
                                   SendNext();
                               },
                               err =>
                               {
                                   HandleError(err);
                               });
            }
        }
    }

    public void Send(TSend payload)
    {
        if(IsError)
            return;

        mSendQueue.Enqueue(payload);
        SendNext();
    }

    /// <summary>
    /// After an error, each call on a non-empty queue returns a new exception wrapper instead of
    /// dequeuing. HandleError also queues one, so from then on every call reports the error.
    /// </summary>
    public RTNetRcv<T,TStatus> Receive()
    {
        if( mRcvQueue.Count == 0 )
            return EMPTY_RECEIVE;
        else
            return LastError.Match( ex => (RTNetRcv<T,TStatus>)new RTNetRcvException<T,TStatus>(ex), 
                                    () => mRcvQueue.Dequeue()
                                  );
    }

    /// <summary>
    /// The reply counts only if nothing moved the state since the send. Example: a send at order 7
    /// sets the expected order to 8. If it is still 8, the status is queued and the reply's etag is
    /// adopted at order 8. If a message already advanced it to 9, the reply is dropped.
    /// </summary>
    private void HandleSendReturn( RTNetState sendState, RTNetSendReturn<TStatus> m )
    {
        if(IsError)
            return;

        if(NextCoreState.MoveOrder == sendState.MoveOrder + 1)
        {
            // returns were processed in order - continue
            mRcvQueue.Enqueue(new RTNetRcvStatus<T,TStatus>(m.Status));
            NextCoreState = new RTNetState(NextCoreState.MoveOrder, m.ETag);
        }
        // otherwise its handled by the poller - discard
    }

    /// <summary>
    /// Only the first error is kept and queued; later ones are ignored.
    /// </summary>
    private void HandleError(Exception ex)
    {
        if(LastError.IsNone)
        {
            LastError = Option.Some(ex);
            UnityEngine.Debug.LogError(LastError);
            mRcvQueue.Enqueue(new RTNetRcvException<T,TStatus>(ex));
        }
    }


    /// <summary>
    /// Counts the in-flight send as well as the queued ones.
    /// </summary>
    public int SendQueueLength { get { return mSendQueue.Count + (mSending ? 1 : 0); } }

    public string DebugText()
    {
        var sb = new StringBuilder();
        sb.AppendLine( $"CoreState: {NextCoreState.MoveOrder} {NextCoreState.ETag} {SendQueueLength}" );
        sb.AppendLine( $"LastIn -{UnityEngine.Time.time - mLastInTime}s" );
        sb.AppendLine( $"LastErr {LastError.Match(ex=>ex.Message, ()=>string.Empty)}" );
        return sb.ToString();
    }
}



/// <summary>
/// Each subclass answers Match by calling exactly one of the four functions. The Match helpers run
/// the action and return true only for their own case.
/// </summary>
public abstract class RTNetRcv<T,TStatus>
{
    public abstract R Match<R>(Func<T,R> payloadAction, Func<TStatus,R> statusAction, Func<Exception,R> exAction, Func<R> emptyAction);

    protected RTNetRcv()
    {}

    public bool MatchPayload(Action<T> act)
    {
        return Match(t=>{ act(t); return true; }, s=> false, ex=>false, ()=>false);
    }

    public bool MatchStatus(Action<TStatus> act)
    {
        return Match(t=>false, s=>{ act(s); return true; }, ex=>false, ()=>false);
    }

    public bool MatchException(Action<Exception> act)
    {
        return Match(t=>false, s=>false, ex=>{ act(ex); return true; }, ()=>false);
    }
}

public class RTNetRcvPayload<T,TStatus> : RTNetRcv<T,TStatus>
{
    private T mPayload;

    public RTNetRcvPayload(T payload)
    {
        mPayload = payload;
    }

    public override R Match<R>(Func<T,R> payloadAction, Func<TStatus,R> statusAction, Func<Exception,R> exAction, Func<R> emptyAction)
    {
        return payloadAction(mPayload);
    }
}

public class RTNetRcvStatus<T,TStatus>: RTNetRcv<T,TStatus>
{
    private TStatus mStatus;

    public RTNetRcvStatus(TStatus status)
    {
        mStatus = status;
    }

    public override R Match<R>(Func<T,R> payloadAction, Func<TStatus,R> statusAction, Func<Exception,R> exAction, Func<R> emptyAction)
    {
        return statusAction(mStatus);
    }
}


public class RTNetRcvException<T,TStatus>: RTNetRcv<T,TStatus>
{
    private Exception mException;

    public RTNetRcvException(Exception ex)
    {
        mException = ex;
    }

    public override R Match<R>(Func<T,R> payloadAction, Func<TStatus,R> statusAction, Func<Exception,R> exAction, Func<R> emptyAction)
    {
        return exAction(mException);
    }
}

public class RTNetRcvEmpty<T,TStatus>: RTNetRcv<T,TStatus>
{
    public RTNetRcvEmpty()
    {
    }

    public override R Match<R>(Func<T,R> payloadAction, Func<TStatus,R> statusAction, Func<Exception,R> exAction, Func<R> emptyAction)
    {
        return emptyAction();
    }
}
}
