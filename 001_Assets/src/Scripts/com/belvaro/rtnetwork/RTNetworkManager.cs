/*
 * Coordinates sequenced real-time networking through three child components: a poller, a receiver
 * and a sender. StartNetwork takes the starting eTag and sequence number, finds the components and
 * starts four coroutines. Responses from any of the three pass through ProcessNetworkResponse,
 * which checks sequence numbers, advances _nextEtag and queues messages for Receive. Send numbers
 * outgoing messages and queues them; the sender coroutine sends them one at a time with the latest
 * eTag and retries with backoff. Fatal errors invoke onFatalError and throw, out-of-sync
 * conditions invoke onOutOfSyncError, and polling waits while the receiver has recently delivered
 * messages.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace com.belvaro.rtnetwork
{
    [Serializable]
    public class StringUnityEvent : UnityEvent<string> {}

    public class RTNetworkManager : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// Seconds that polling waits after the receiver last delivered messages.
        /// </summary>
        public float startHttpPollerTimeDelta = 5.0f;
        /// <summary>
        /// Base pause between polls; PollerCoroutine halves it after a RetryRequred poll and
        /// restores it after a Done one.
        /// </summary>
        public float httpPollingTimeDelta = 2.0f;
        /// <summary>
        /// Seconds between checks of the receiver.
        /// </summary>
        public float pollingReceiverTimeDelta = 0.1f;

        public IPoller poller;
        public IReceiver receiver;
        public ISender sender;

        private Queue<INetworkMessage> _receivedMessagesQueue = new Queue<INetworkMessage>();

        private Queue<ISendNetworkMessage> _sendingMessagesQueue = new Queue<ISendNetworkMessage>();

        public int ReceivedMessagesCount { get { return _receivedMessagesQueue.Count; } }
        public int SendingMessagesCount { get { return _sendingMessagesQueue.Count; } }

        // Preset by hand in inspector
        public UnityEvent onOutOfSyncError;
        public StringUnityEvent onFatalError;

        private PollRequest _pollRequest;
        private SendRequest _sendRequest;

        /// <summary>
        /// eTag sent with the next SendRequest, updated from accepted responses and successful
        /// sends.
        /// </summary>
        private string _nextEtag;
        /// <summary>
        /// Highest sequence number accepted or assigned so far; both Send and
        /// ProcessNetworkResponse advance it.
        /// </summary>
        private int _lastSequenceNum;
        private float _lastMessagesFromReceiverTime;

        // getters
        public string NextEtag { get { return _nextEtag; } }
        public int LastSequenceNum { get { return _lastSequenceNum; } }
        public float LastMessagesFromReceiverTime { get { return _lastMessagesFromReceiverTime; } }
        public PollRequest PollRequest { get { return _pollRequest; } }
        public SendRequest SendRequest { get { return _sendRequest; } }

        private QualeniaLog mLogger = QualeniaLogger.GetLog("RTNetworkManager");

        /// <summary>
        /// Must run after the three child components exist; if any is missing it throws
        /// InvalidProgramException before starting any coroutine.
        /// </summary>
        public void StartNetwork(string nextEtag, int lastSequenceNum)
        {
            mLogger.Log("StartNetwork {0} {1}", nextEtag, lastSequenceNum);

            _nextEtag = nextEtag;
            _lastSequenceNum = lastSequenceNum;

            poller = gameObject.GetComponentInChildren<IPoller>();
            receiver = gameObject.GetComponentInChildren<IReceiver>();
            sender = gameObject.GetComponentInChildren<ISender>();

            if (poller == null || receiver == null || sender == null) {
                throw new System.InvalidProgramException("[RTNetworkManager] IPoller, IReceiver and ISender must be children of RTNetworkManager in hierarchy");
            }

            StartCoroutine(ReceiverCoroutine());
            StartCoroutine(PollerCoroutine());
            StartCoroutine(SenderCoroutine());
            StartCoroutine(UpdateNetworkStatus());
        }

        public INetworkMessage Receive()
        {   
            // Returns null when no message is waiting, so callers can drain the queue in a loop
            // until they get null.
            if ((_receivedMessagesQueue != null) && (_receivedMessagesQueue.Count > 0))
            {
                return _receivedMessagesQueue.Dequeue();
            }

            return null;
        }

        /// <summary>
        /// Numbers the message before queueing it. With _lastSequenceNum at 7 the message gets 8
        /// and 8 is returned; a later response with sequence 8 then counts as timerOnly in
        /// ProcessNetworkResponse, because it no longer exceeds the counter.
        /// </summary>
        public int Send(ISendNetworkMessage message)
        {
            _lastSequenceNum++;
            message.MessageSequenceNum = _lastSequenceNum;

            _sendingMessagesQueue.Enqueue(message);

            return _lastSequenceNum;
        }

        public void SetTimers(float startPoller, float pollerDelta, float receiverDelta)
        {
            startHttpPollerTimeDelta = startPoller;
            httpPollingTimeDelta = pollerDelta;
            pollingReceiverTimeDelta = receiverDelta;
        }

        //*****************************************************************************
        // Receiver Coroutines
        //*****************************************************************************
        System.Collections.IEnumerator ReceiverCoroutine()
        {
            while (true)
            {
                PollReceiver();
                yield return new UnityEngine.WaitForSeconds(pollingReceiverTimeDelta);
            }
        }


        //*****************************************************************************
        // Poller Coroutines
        //*****************************************************************************
        void RaiseOutOfSyncError()
        {
            mLogger.LogWarning("OutOfSync");
            onOutOfSyncError.Invoke();
        }

        /// <summary>
        /// After invoking onFatalError it throws, so the code after the call in the caller's
        /// iterator does not run.
        /// </summary>
        void RaiseFatalError(string message)
        {
            mLogger.LogWarning("Fatal Error {0}", message);

            onFatalError.Invoke(message);
            throw new InvalidOperationException("Fatal error: " + message);
        }

        System.Collections.IEnumerator PerformPoll()
        {
            // Each poll starts from the current counter and is kept in _pollRequest, which
            // GetPollingStatus and the status display read.
            _pollRequest = new PollRequest(_lastSequenceNum);

            System.Collections.IEnumerator pollCoroutine;
            // Only an exception thrown while creating the poll iterator is caught here; the status
            // is set to FatalError first so that GetPollingStatus reports the failure.
            try
            {
                pollCoroutine = poller.Poll(_pollRequest);
            }
            catch (Exception ex)
            {
                _pollRequest.status = NetworkStatus.FatalError;
                RaiseFatalError(ex.Message);
                yield break;
            }
            yield return StartCoroutine(pollCoroutine);

            // RetryRequred matches no case here; PollerCoroutine handles it by shortening the
            // interval.
            switch (_pollRequest.status)
            {
                case NetworkStatus.OutOfSync:
                    mLogger.LogWarning("Poller error {0}", _pollRequest.errorMessage);
                    RaiseOutOfSyncError();
                    break;
                case NetworkStatus.FatalError:
                    RaiseFatalError(_pollRequest.errorMessage);
                    break;
                case NetworkStatus.Done:
                    ProcessNetworkResponse(_pollRequest.response);
                    break;
                case NetworkStatus.InProgress:
                    RaiseFatalError("Poller returned InProgress response");
                    break;
                default:
                    break;
            }
        }

        System.Collections.IEnumerator PollerCoroutine()
        {
            // The interval seen at start becomes the base, so a later SetTimers change to
            // httpPollingTimeDelta is replaced after the next Done or RetryRequred poll.
            var basePollingTimeDelta = httpPollingTimeDelta;

            while (true)
            {
                yield return StartCoroutine(PerformPoll());

                if (_pollRequest.status == NetworkStatus.RetryRequred)
                {
                    // Speedup
                    httpPollingTimeDelta = basePollingTimeDelta * 0.5f;
                }
                else if (_pollRequest.status == NetworkStatus.Done)
                {
                    httpPollingTimeDelta = basePollingTimeDelta;
                }

                float lastPollTime = UnityEngine.Time.realtimeSinceStartup;

                // Checked once a second: the next poll starts only when startHttpPollerTimeDelta
                // has passed since the receiver last delivered and httpPollingTimeDelta has passed
                // since this poll. Example with the defaults 5 and 2: receiver messages at t=10
                // and a poll ending at t=12 put the next poll at the first check at or after t=15.
                while (true)
                {
                    var now = UnityEngine.Time.realtimeSinceStartup;

                    if((now >= (_lastMessagesFromReceiverTime + startHttpPollerTimeDelta)) && (now >= (lastPollTime + httpPollingTimeDelta)))
                    {
                        break;
                    }
                    yield return new UnityEngine.WaitForSeconds(1);
                }
            }
        }

        //*****************************************************************************
        // Network Sender Coroutines
        //*****************************************************************************
        System.Collections.IEnumerator SendMessageCoroutine(ISendNetworkMessage tosend)
        {
            // Counts consecutive RetryRequred results for this message.
            int errorCount = 0;

            while (true)
            {
                // Receiving first lets pending responses advance _nextEtag before the eTag is
                // taken for this attempt, and every retry repeats this step.
                PollReceiver();

                _sendRequest = new SendRequest(_nextEtag, tosend);
                mLogger.Log("Sending {0}", _sendRequest.eTag);

                System.Collections.IEnumerator sendCoroutine;
                try
                {
                    sendCoroutine = sender.Send(_sendRequest);
                }
                catch(Exception ex)
                {
                    RaiseFatalError(ex.Message);
                    yield break;
                }

                yield return StartCoroutine(sendCoroutine);

                switch (_sendRequest.status)
                {
                    case NetworkStatus.RetryRequred:
                        mLogger.LogWarning("Error sending {0}: {1}", _sendRequest.eTag, _sendRequest.errorMessage);
                        errorCount++;
                        // Backoff of errorCount squared seconds: waits of 1, 4, 9 and 16 seconds
                        // follow the first four failures, and the fifth raises a fatal error.
                        if (errorCount < 5)
                        {
                            yield return new UnityEngine.WaitForSeconds(errorCount * errorCount);
                        }
                        else
                        {
                            RaiseFatalError(_sendRequest.errorMessage);
                        }
                        break;

                    case NetworkStatus.FatalError:
                        RaiseFatalError(_sendRequest.errorMessage);
                        break;

                    // This case does not leave the loop, so the same message is sent again with
                    // whatever eTag is current at that point.
                    case NetworkStatus.OutOfSync:
                        mLogger.LogWarning("Error sending {0}: {1}", _sendRequest.eTag, _sendRequest.errorMessage);
                        RaiseOutOfSyncError();
                        break;

                    case NetworkStatus.Done:
                        if (tosend.OnSentAction != null)
                        {
                            tosend.OnSentAction(tosend);
                        }

                        // The send response's eTag is taken before ProcessNetworkResponse, which
                        // replaces it again only if the response's sequence number is one above
                        // the counter.
                        _nextEtag = _sendRequest.response.eTag;
                        ProcessNetworkResponse(new NetworkResponse[]{ _sendRequest.response });

                        errorCount = 0;
                        yield break;

                    case NetworkStatus.InProgress:
                        RaiseFatalError("Sender returned InProgress response");
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Sends queued messages strictly one after another in queue order, checking the queue once
        /// per frame.
        /// </summary>
        System.Collections.IEnumerator SenderCoroutine()
        {
            while (true)
            {
                if (_sendingMessagesQueue.Count > 0)
                {
                    ISendNetworkMessage tosend = _sendingMessagesQueue.Dequeue();
                    yield return StartCoroutine(SendMessageCoroutine(tosend));
                }
                yield return 0;
            }

        }

        /// <summary>
        /// Before the first poll there is no request, and Done is reported, so IsAllSent and the
        /// status display show nothing busy or failed.
        /// </summary>
        public NetworkStatus GetPollingStatus()
        {
            if (_pollRequest == null)
            {
                return NetworkStatus.Done;
            }

            return _pollRequest.status;
        }

        public NetworkStatus GetSendingStatus()
        {
            if (_sendRequest == null)
            {
                return NetworkStatus.Done;
            }

            return _sendRequest.status;
        }

        

        void PollReceiver()
        {
            var result = receiver.Receive();
            // A null or empty result leaves the receive timestamp unchanged, so only delivered
            // messages delay polling.
            if ((result != null) && (result.Length > 0))
            {
                _lastMessagesFromReceiverTime = UnityEngine.Time.realtimeSinceStartup;
                ProcessNetworkResponse(result);
            }
            
        }

        void ProcessNetworkResponse(NetworkResponse[] messages)
        {
            if ( (messages == null) || (messages.Length == 0) )
            {
                return;
            }

            for (var i = 0; i < messages.Length; i++)
            {

                // Every entry must carry a message; a null one throws and leaves the rest of the
                // array unprocessed.
                if (messages[i].message == null)
                    throw new Exception("Null message is not allowed in ProcessNetworkResponse");

                // Example with _lastSequenceNum at 7: sequence 8 is accepted as normal and moves
                // the counter and eTag; 7 is queued as timerOnly; 9 or more raises OutOfSync
                // without queueing; 6 or less is logged and dropped.
                if (messages[i].sequenceNum == _lastSequenceNum + 1)
                {
                    _lastSequenceNum = messages[i].sequenceNum;
                    _nextEtag = messages[i].eTag;
                    messages[i].message.NetworkMessageType = NetworkMessageType.normal;
                    _receivedMessagesQueue.Enqueue(messages[i].message);
                }
                else if (messages[i].sequenceNum == _lastSequenceNum)
                {
                    messages[i].message.NetworkMessageType = NetworkMessageType.timerOnly;
                    _receivedMessagesQueue.Enqueue(messages[i].message);
                }
                else if (messages[i].sequenceNum > _lastSequenceNum + 1)
                {
                    QualeniaLogger.LogError("Some message is missed!");

                    RaiseOutOfSyncError();
                }
                else 
                {
                    QualeniaLogger.LogWarning("Too old message is received!");
                }
            }
        }

        //*****************************************************************************
        // Network Status functions
        //*****************************************************************************
        /* 
         *  	Active:     displayed all the time when transfer is in progress
         *	    Error:      displayed all the time when transfer is in error state
         */
        public System.Collections.IEnumerator UpdateNetworkStatus()
        {
            while (true)
            {
                // Network connecting is done as soon as we connected
                if (receiver.Status == NetworkStatus.Done)
                {
                    // While the receiver reports Done, this runs every frame and sets the
                    // timestamp startHttpPollerTimeDelta plus one second in the past. The receiver
                    // condition in PollerCoroutine then holds, so only the polling interval gates
                    // polls.
                    _lastMessagesFromReceiverTime = UnityEngine.Time.realtimeSinceStartup - startHttpPollerTimeDelta - 1.0f;
                }

                yield return null;
            }
        }

        public bool IsAllSent
        {
            get
            {
                // Holds only when the queue is empty and the most recent SendRequest reports Done.
                return _sendingMessagesQueue.Count == 0 && GetSendingStatus() == NetworkStatus.Done;
            }
        }

        public System.Collections.IEnumerator WaitForAllSent()
        {
            // Yields one frame at a time until IsAllSent holds, so a caller can yield on it to
            // wait for the queue to drain.
            for (;;)
            {
                if (IsAllSent) 
                    yield break;
                yield return 0;
            }
        }
    }
}
