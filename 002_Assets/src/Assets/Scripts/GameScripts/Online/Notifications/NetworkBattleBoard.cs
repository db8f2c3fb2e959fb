/* NetworkBattleBoard.cs
 * MonoBehaviour on the BattleBoard screen game object. Handles Network Game, as well.
 */

using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using com.belvaro;
using com.belvaro.rtnetwork;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

/// <summary>
/// Connects the battle board UI to RTNetworkManager for one online game. Setup stores the game and
/// the callback for received moves, and StartNetwork opens the connection. Update then polls for
/// incoming messages every frame and hands them to OnGameEvent, which forwards moves and syncs
/// timers. SendMove builds and queues the local player's moves.
/// </summary>
public class NetworkBattleBoard : MonoBehaviour
{
    // Variables
    public AppUi board;
    public GameObject nextGameButton;
    public GameObject leaveButton;

    public RTNetworkManager networkManager;

    public RealtimeTimerManager Timer;

    public QualeniaInputMode networkWaitMode;

    /// <summary>
    /// Searches the scene on every access instead of caching the result. It yields null when no
    /// NetworkBattleBoard is present.
    /// </summary>
    public static NetworkBattleBoard Instance
    {
        get
        {
            return FindObjectOfType<NetworkBattleBoard>();
        }
    }

    private GameItem _gameItem;
    public GameItem GameItem { get { return _gameItem; } }
    private readonly GameMoveJsonSerializer serializer = new GameMoveJsonSerializer();

    /// <summary>
    /// Set by Setup. OnGameEvent invokes it for concede messages and move-log messages, so Setup
    /// must run before any message arrives.
    /// </summary>
    private Action<GameMove> mOnReceiveMove;
    protected QualeniaLog Logger = QualeniaLogger.GetLog(typeof(NetworkBattleBoard).Name);

    private bool mAborted = false;

    /// <summary>
    /// Must be called before StartNetwork, SendMove, SetTimer or OnDisconnect, because they all
    /// dereference _gameItem. Each call adds the fatal-error listener again.
    /// </summary>
    public void Setup(GameItem game, Action<GameMove> rcvHandler)
    {
        _gameItem = game;
        mOnReceiveMove = rcvHandler;

        networkManager.onFatalError.AddListener(HandleNetworkError);
    }

    public void HandleNetworkError(string message)
    {
        // Clears the time-over action for both sides, local (true) and opponent (false), so a
        // running timer cannot change the input mode behind the error prompt.
        Timer.SetTimeOverAction(null, true);
        Timer.SetTimeOverAction(null, false);
        board.Prompt("Fatal network error!\n" + message, "Exit", () =>
        {
            FindObjectOfType<UiScreen>().navManager.PopScreen();
        });
    }

    public void StartNetwork()
    {
        // Only long turn-time games change the manager's timers. Other turn times keep whatever
        // the manager already has.
        if (_gameItem.TurnTime == OnlineGameTurnTime.Long)
            networkManager.SetTimers(30f, 50f, 5f);
        // Starts from the game's stored row version and last move order, so the session resumes
        // from the point already recorded for this game.
        networkManager.StartNetwork(_gameItem.RowVersion, _gameItem.LastMoveOrder);

        ((SrReceiver)networkManager.receiver).OpenConnection(_gameItem.WebsocketGameUrl);
    }

    public string GetGameId()
    {
        if (_gameItem != null)
        {
            return _gameItem.GameId.ToString();
        }
        return string.Empty;
    }

    public void HandleNextGame(bool enable)
    {
        nextGameButton.SetActive(enable);
    }

    /// <summary>
    /// The bonus time is move.BonusTime times base_action_time, plus any pending extraBonusTime.
    /// For example, 2 × 10 + 5 = 25. The extra is then zeroed so it is sent only once.
    /// </summary>
    public void SendMove(GameMove move, SrSendLogData logData)
    {
        Logger.Log("[SendMove] move = " + move.ToString());
        SrSendNetworkMessage message = new SrSendNetworkMessage();
        message.GameId = _gameItem.GameId;
        message.MoveData = move;
        message.LogData = logData;
        message.BonusTime = move.BonusTime * BattleboardOnlineHandler.base_action_time + board.game.extraBonusTime;
        board.game.extraBonusTime = 0;
        // If the game has ended, the current player is named the winner: PlayerId 0 gives
        // GameCompleteP1Wins, anything else gives P2Wins. Otherwise the move is tagged with whose
        // turn it is.
        message.MoveType = board.game.IsEnded
            ? (board.game.CurrentPlayer.PlayerId == 0 ? SrNetworkMessageMoveType.GameCompleteP1Wins : SrNetworkMessageMoveType.GameCompleteP2Wins)
            : (board.game.CurrentPlayer.PlayerId == 0 ? SrNetworkMessageMoveType.Player1 : SrNetworkMessageMoveType.Player2);
        // A concede overrides that choice. The winner is the opponent of the player whose name
        // matches the local name; if the local player has PlayerId 0, player 2 wins. First throws
        // if no name matches.
        if (move.GetType() == typeof(ConcedeMove))
        {
            message.MoveType = board.game.players.First(p => p.name == OnlineInfoManager.Instance.PlayerName).PlayerId == 0 ?
                SrNetworkMessageMoveType.GameCompleteP2Wins :
                SrNetworkMessageMoveType.GameCompleteP1Wins;
            Timer.PlayerTimer.gameObject.SetActive(false);
            Timer.OpponentTimer.gameObject.SetActive(false);
        }
        // Reads players[0] and players[1], so the game must hold at least two players.
        message.ClientData = new SrSendClientData()
        {
            p1auth = board.game.players[0].authority,
            p1name = board.game.players[0].name,
            p2auth = board.game.players[1].authority,
            p2name = board.game.players[1].name,
        };
        networkManager.Send(message);
    }

    private void Update()
    {
        // Takes at most one message per frame. Anything that is not an SrNetworkMessage is
        // dropped.
        SrNetworkMessage mr = networkManager.Receive() as SrNetworkMessage;
        if (mr != null)
        {
            OnGameEvent(mr);
        }
    }

    public void OnGameEvent(SrNetworkMessage message)
    {
        Logger.Log("[OnGameEvent] message=" + message + " | message.NetworkMessageType = " + message.NetworkMessageType);
        if (mAborted || board.game.IsEnded) return; // ignore any message if game is aborted or ended.
        // Concede takes precedence over the message type. A winneridx of 1 maps to player 1; every
        // other value maps to player 0.
        if (message.GameInfo.endreason == "concede")
        {
            mOnReceiveMove(new ConcedeMove(message.GameInfo.winneridx == 1 ? 1 : 0));
        }
        else if (message.NetworkMessageType == NetworkMessageType.MoveLog)
        {
            GameMove move  = message.Move;
            // An EndTurnMove that arrives while local sends are still pending means the two sides
            // disagree. The game is abandoned through OnDisconnect and the move is not applied.
            if (move is EndTurnMove && !networkManager.IsAllSent)
            {
                Logger.LogWarning("[OnGameEvent] OUT OF SYNC!");
                OnDisconnect();
                return;
            }

            mOnReceiveMove(move);
            HandleNextGame(false);
        }

        // Both indices are 1-based. For example, a local player stored at position 0 gives 1 and
        // reads player1secondsleft for its own timer. Timers are updated even for concede messages
        // and for messages that carry no move.
        int localPlayerIndex = board.game.players.ToList().IndexOf(board.game.players.First(p => p.name == OnlineInfoManager.Instance.PlayerName)) + 1;
        int playerIndex = board.game.players.ToList().IndexOf(board.game.currentPlayer) + 1;

        float playerTimer = localPlayerIndex == 1 ? message.GameInfo.player1secondsleft : message.GameInfo.player2secondsleft;
        float opponentTimer = localPlayerIndex == 2 ? message.GameInfo.player1secondsleft : message.GameInfo.player2secondsleft;
        SetTimer((int)playerTimer, (int)opponentTimer, localPlayerIndex == playerIndex);
    }

    /// <summary>
    /// Only realtime games use these timers. When it is the local player's turn, running out of
    /// time switches input to networkWaitMode.
    /// </summary>
    public void SetTimer(int playerTimer, int opponentTimer, bool localPlayer)
    {
        if (_gameItem.TurnTime == OnlineGameTurnTime.Realtime)
        {
            Timer.SetTimer(playerTimer, opponentTimer, localPlayer);
            if (localPlayer)
                Timer.SetTimeOverAction(() =>
                {
                    AppUi.Instance.SetInputHandler(networkWaitMode);
                }, localPlayer);
        }
    }
    public void AddTimer(int value, bool localPlayer)
    {
        if (_gameItem.TurnTime == OnlineGameTurnTime.Realtime)
            Timer.AddTimer(value, localPlayer);
    }

    public void OnAbnormalSituation()
    {
        Logger.LogWarning("[OnAbnormalSituation]");
        OnDisconnect();
    }

    public void OnTimerUpdated()
    {
    }

    /// <summary>
    /// Moves the board on to the next game, passing this game's id.
    /// </summary>
    public void OnDisconnect()
    {
        board.GoNextGame(_gameItem.GameId);
    }

    private string BuildMoveRequest(GameMove move)
    {
        return serializer.Serialize(move);
    }
}
