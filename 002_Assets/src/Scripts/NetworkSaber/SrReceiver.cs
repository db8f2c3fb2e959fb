/*
 * Receives moves pushed over a WebSocket. Each message is a JSON wrapper whose data field is
 * encrypted with the network key salted by the numeric game id. It is decrypted, parsed into a
 * NetworkResponse and buffered until Receive drains the buffer. Status follows events: Ready on
 * connect or after each good message, NotReady on disconnect or error, and Fatal when a message
 * fails to decrypt or parse. Every status change updates the problem indicator, which shows
 * whenever the status is not Ready. A console toggle can stop processing, and messages arriving
 * while it is off are dropped with a warning.
 */
using System;
using UnityEngine;
using qualenia;
using Newtonsoft.Json;

using com.belvaro;
using com.belvaro.rtnetwork;
using qualenia.Functional;

public class SrReceiverEncryptedWsReturn
{
    /// <summary>
    /// Required.Always makes parsing fail when data is missing or null.
    /// </summary>
    [JsonProperty(Required = Newtonsoft.Json.Required.Always)]
    public string data;
}

public class SrReceiver : WebSocketConnector, IReceiver
{
    public GameObject websocketsProblemIndicator;
    private bool _isEnabledByConsole = true;
    private QualeniaLog logger = QualeniaLogger.GetLog("SrReceiver");

    /// <summary>
    /// Switching on forces Ready and switching off forces NotReady, whatever the connection is
    /// doing.
    /// </summary>
    public bool IsEnabledByConsole
    {
        get { return _isEnabledByConsole; }
        set
        {
            _isEnabledByConsole = value;
            if (_isEnabledByConsole)
            {
                Status = NetworkStatus.Ready;
            }
            else
            {
                Status = NetworkStatus.NotReady;
            }
        }
    }

    static private Exceptional<NetworkResponse> ParseResult(string data)
    {
        // Parse failures are carried in the Exceptional instead of thrown.
        Exceptional<SrNetworkSingleMoveReturn> mes = NetworkHelpers.ParseJson<SrNetworkSingleMoveReturn>(data);

        return mes.Select((SrNetworkSingleMoveReturn jData) => new NetworkResponse(jData.moveorder, jData.rowversion, new SrNetworkMessage(jData.game, jData.movedata, NetworkMessageType.Received)));
    }

    private NetworkStatus _status;
    public NetworkStatus Status 
    {
        get { return _status; }
        // Private; every assignment also toggles websocketsProblemIndicator, so that object must
        // be assigned before any status change.
        private set
        {
            _status = value;
            websocketsProblemIndicator.SetActive(value != NetworkStatus.Ready);
        }
    }

    private void Start()
    {
        onMessage.AddListener(OnMessageCallback);
        onConnected.AddListener(OnConnectedCallback);
        // Disconnect and error share one handler, so both leave the status at NotReady.
        onDisconnected.AddListener(OnConnectionProblem);
        onError.AddListener(OnConnectionProblem);
    }

    public void OpenConnection(string url)
    {
        base.Connect(url);
    }

    /// <summary>
    /// Returns null rather than an empty array when nothing is buffered; otherwise it returns every
    /// buffered response in arrival order and clears the buffer so each is handed out once.
    /// </summary>
    public NetworkResponse[] Receive()
    {
        if (_messagesBuffer.Count > 0)
        {
            NetworkResponse[] ret = _messagesBuffer.ToArray();
            _messagesBuffer.Clear();
            return ret;
        }

        return null;
    }

    private void OnConnectedCallback()
    {
        logger.Log("[OnConnected]");
        Status = NetworkStatus.Ready;
    }

    private void OnMessageCallback(string data)
    {

        if (!_isEnabledByConsole)
        {
            // The message is logged and discarded, not kept for later.
            QualeniaLogger.LogWarning(string.Format("Message from WS is not processed because WS is disabled from console. Message: {0}", data));
            return;
        }

        Exceptional<SrReceiverEncryptedWsReturn> encrypted = NetworkHelpers.ParseJson<SrReceiverEncryptedWsReturn>(data);

        Exceptional<string> decrypted = encrypted.
            SelectMany((SrReceiverEncryptedWsReturn enc) => NetworkHelpers.DecryptAes(enc.data, SrConfig.networkKey.Salt(int.Parse(NetworkBattleBoard.Instance.GetGameId()))));

        decrypted.
            SelectMany(ParseResult).
            MatchAction(
                (NetworkResponse res) => 
                {
                    _messagesBuffer.Add(res);
                    // A good message also clears a NotReady left by an earlier connection problem.
                    Status = NetworkStatus.Ready;
                }, 
                (Exception ex) => 
                {
                    logger.LogWarning(ex.Message);
                    // Status stays Fatal until a later connect, good message, connection problem
                    // or console toggle sets it again.
                    FatalErrorCallback();
                    SrTelemetry.Instance.SaveExceptionWithTrace(ex, "SrReceiver.OnMessageCallback");
                }
            );
    }
        
	void OnConnectionProblem()
    {
        Status = NetworkStatus.NotReady;
    }

    void FatalErrorCallback()
    {
        Status = NetworkStatus.Fatal;
    }
}
