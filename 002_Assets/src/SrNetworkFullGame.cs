/*
 * Json.NET models of a full networked game as the server returns it: SrNetworkListMovesFullReturn
 * wraps one SrNetworkFullGame with its moves, a row version, a websocket URL and an optional
 * scenario URL. Members marked Required.Always must be present and non-null in the JSON, or
 * deserializing throws; the other members keep their initializers when absent.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

public class SrNetworkFullGameClientData
{
	/// <summary>
	/// 50 is only the value kept when the JSON gives no p1auth or p2auth.
	/// </summary>
	public int p1auth = 50;

	public int p2auth = 50;
}
public class SrNetworkFullGameMmData
{
	public string[] expansions;
}

public class SrNetworkFullGame
{
	[JsonProperty(Required = Required.Always)]
	public int gameid;

	[JsonProperty(Required = Required.Always)]
	public DateTime lastturntime;

	[JsonProperty(Required = Required.Always)]
	public string rowversion;

	[JsonProperty(Required = Required.Always)]
	public string player1name;

	[JsonProperty(Required = Required.Always)]
	public string player2name;

	[JsonProperty(Required = Required.Always)]
	public int gameseed;

	[JsonProperty(Required = Required.Always)]
	public int lastmoveorder;

	[JsonProperty(Required = Required.Always)]
	public int currentplayeridx;

	[JsonProperty(Required = Required.Always)]
	public int winneridx;

	[JsonProperty(Required = Required.Always)]
	public string endreason;

	/// <summary>
	/// StringEnumConverter reads and writes the enum as its member name rather than as a number.
	/// </summary>
	[JsonProperty(Required = Required.Always)]
	[JsonConverter(typeof(StringEnumConverter))]
	public SrGameSourceEnum source;

	[JsonProperty(Required = Required.Always)]
	[JsonConverter(typeof(StringEnumConverter))]
	public SrNetworkTimingEnum timing;

	[JsonProperty(Required = Required.Always)]
	public string player1avatar;

	[JsonProperty(Required = Required.Always)]
	public string player2avatar;

	[JsonProperty(Required = Required.Always)]
	public SpecialEffect[] player1cosmetics;

	[JsonProperty(Required = Required.Always)]
	public SpecialEffect[] player2cosmetics;

	[JsonProperty(Required = Required.Always)]
	public SrNetworkFullGameClientData clientdata;

	[JsonProperty(Required = Required.Always)]
	public SrNetworkFullGameMmData mmdata;

	/// <summary>
	/// Not required: a missing isleaguegame leaves false.
	/// </summary>
	[JsonProperty]
	public bool isleaguegame;

	/// <summary>
	/// No attribute, yet Json.NET still reads public fields; -1 stays when the member is absent.
	/// </summary>
	public float player1secondsleft = -1f;

	public float player2secondsleft = -1f;
}
public class SrNetworkListMovesFullReturn
{
	[JsonProperty(Required = Required.Always)]
	public SrNetworkFullGame game;

	[JsonProperty(Required = Required.Always)]
	public string rowversion;

	[JsonProperty(Required = Required.Always)]
	public string websocketgameurl;

	[JsonProperty(Required = Required.Default)]
	public string scenariourl;

	[JsonProperty(Required = Required.Always)]
	public SrNetworkMoveInfo[] moves;
}
