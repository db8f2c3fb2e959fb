/* SrNetworkDefs.cs
 * Models for serialized JSON data sent during networked game
 */

using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using com.belvaro;
using com.belvaro.rtnetwork;
using qualenia;

/// <summary>
/// Holds version values shared as mutable static fields rather than constants.
/// </summary>
public static class SrConfig
{
    public static int coreVersion = 20;
    public static int uiVersion = 2;
    public static string networkVersion = "v1";
    public static Aes128Key networkKey = new Aes128Key(0, 0, 0, 0);
}

/// <summary>
/// A missing seconds-left value stays at -1. NetworkBattleBoard casts it to int and passes -1 on to
/// the timer.
/// </summary>
public class SrNetworkGameInfo
{
    public int winneridx;
    public string endreason;
    public float player1secondsleft = -1;
    public float player2secondsleft = -1;
}

/// <summary>
/// With Required.Always, Json.NET throws during deserialization if a field is absent.
/// TypeNameHandling.Objects writes the concrete type name, so the right GameMove subclass can be
/// rebuilt.
/// </summary>
public class SrNetworkMoveInfo
{
    [JsonProperty(Required = Required.Always)]
    public int moveorder;
    [JsonProperty(Required = Required.Always, TypeNameHandling = TypeNameHandling.Objects)]
    public GameMove movedata;
}

public class SrNetworkListMovesReturn
{
    [JsonProperty(Required = Required.Always)]
    public SrNetworkGameInfo game;
    [JsonProperty(Required = Required.Always)]
    public string rowversion;
    [JsonProperty(Required = Required.Always)]
    public SrNetworkMoveInfo[] moves;
    /// <summary>
    /// Optional: it stays 0 when the JSON omits it.
    /// </summary>
    [JsonProperty]
    public int baseactiontime;
}

public class SrNetworkSingleMoveReturn
{
    [JsonProperty(Required = Required.Always)]
    public SrNetworkGameInfo game;
    [JsonProperty(Required = Required.Always)]
    public string rowversion;
    [JsonProperty(Required = Required.Always)]
    public int moveorder;
    [JsonProperty(Required = Required.Always, TypeNameHandling = TypeNameHandling.Objects)]
    public GameMove movedata;
}

/// <summary>
/// This is what OnGameEvent consumes. It reads GameInfo unconditionally, so a message without game
/// info cannot be processed there.
/// </summary>
public class SrNetworkMessage : INetworkMessage
{
    public SrNetworkMessage(SrNetworkGameInfo game, GameMove move, NetworkMessageType msgType)
    {
        GameInfo = game;
        Move = move;
        NetworkMessageType = msgType;
    }

    public SrNetworkGameInfo GameInfo
    {
        get;
        set;
    }

    public GameMove Move
    {
        get;
        set;
    }

    public NetworkMessageType NetworkMessageType
    {
        get;
        set;
    }
}

/// <summary>
/// SendMove fills this from players[0] and players[1] of the current game.
/// </summary>
public class SrSendClientData
{
    public int p1auth
    {
        get; set;
    }
    public int p2auth
    {
        get; set;
    }
    public string p1name
    {
        get; set;
    }
    public string p2name
    {
        get; set;
    }

}

public class SrSendLogData
{
    public string moveLog
    {
        get; set;
    }
    public string[] viewLog
    {
        get; set;
    }
}

/// <summary>
/// SendMove sets GameId, MoveType, BonusTime, MoveData, LogData and ClientData. It leaves
/// RowVersion, MessageSequenceNum and OnSentAction untouched.
/// </summary>
public class SrSendNetworkMessage : ISendNetworkMessage
{
    public int GameId
    {
        get; set;
    }
    /// <summary>
    /// StringEnumConverter serializes the enum by its member name instead of its number.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public SrNetworkMessageMoveType MoveType
    {
        get; set;
    }

    public int BonusTime
    {
        get; set;
    }

    [JsonProperty(TypeNameHandling = TypeNameHandling.Objects)]
    public GameMove MoveData
    {
        get; set;
    }

    public SrSendLogData LogData
    {
        get; set;
    }

    public SrSendClientData ClientData
    {
        get; set;
    }

    public string RowVersion
    {
        get;
        set;
    }

    public int MessageSequenceNum
    {
        get; set;
    }

    public Action<ISendNetworkMessage> OnSentAction
    {
        get; set;
    }
}

/// <summary>
/// The result is required and read from its string name. The data and message fields are optional.
/// </summary>
class SrNetworkEncryptedResult
{
    [JsonProperty(Required = Required.Always)]
    [JsonConverter(typeof(StringEnumConverter))]
    public NetworkEncryptedResultEnum result;
    public string data;
    public string message;
}
