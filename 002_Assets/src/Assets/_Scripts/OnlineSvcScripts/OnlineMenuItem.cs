/*
 * Turns server game records into values for the online game menu. GameItem is built from a full
 * list-moves reply, and MenuGameItem reads a JSON token in which most keys are optional. Both work
 * out which seat belongs to the local player by comparing p1 or p2 with
 * OnlineInfoManager.Instance.PlayerName. That comparison drives the auth, turn, opponent and
 * subtitle properties. OnlineInfo on either class packs the id, turn time, local name and
 * expansions into an OnlineGameInfo.
 */
using UnityEngine;
using System;
using DG.Tweening;
using UnityEngine.UI;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Detailed game record built from a list-moves reply. The status properties read Status, and
/// Subtitle combines them into one line of menu text.
/// </summary>
public class GameItem
{

	public int GameId;
	public string Status;
	public string p1;
	public string p2;
	public int p1auth;
	public int p2auth;
	public string p1avatar;
	public string p2avatar;
	public int GameTurn;
	public int lastTimeAgo;
	public int CurrentPlayer;
	public int WinPlayerIdx;
	public string WinReason;

	public bool IsTournament;
	public bool IsRaidGame;

	public string RowVersion;

	public int Seed;
	public int LastMoveOrder;
	public int PlayerTimerValue;
	public int OppTimerValue;
	public SrGameSourceEnum Source;
	public SelectedExpansions AvailableExpansions;
	public SelectedExpansions Expansions;
	public OnlineGameTurnTime TurnTime;
	public SpecialEffect[] p1cosmetics;
	public SpecialEffect[] p2cosmetics;

	public GameItem() {}

	/// <summary>
	/// Status is copied from endreason, so every status property below tests that field. WinReason
	/// is set only for "concede"; any other end reason leaves it null, and Subtitle then falls
	/// through to "Game ended".
	/// </summary>
	public GameItem(SrNetworkListMovesFullReturn r) {
		var gameData = r.game;
		GameId = gameData.gameid;
		// Seconds since the last turn, measured against the local clock and truncated toward zero.
		// LastTime formats this value.
		lastTimeAgo = (int)(DateTime.Now - gameData.lastturntime).TotalSeconds;
		RowVersion = r.rowversion;
		p1 = gameData.player1name;
		p2 = gameData.player2name;
		Seed = gameData.gameseed;
		LastMoveOrder = gameData.lastmoveorder;
		CurrentPlayer = gameData.currentplayeridx;
		WinPlayerIdx = gameData.winneridx;
		Status = gameData.endreason;
		if (gameData.endreason == "concede") {
			WinReason = "concede";
		}
		IsRaidGame = gameData.isleaguegame;
		// Any timing value other than the async constant maps to Realtime.
		TurnTime = gameData.timing == SrNetworkConstants.GAME_TIMING_ASYNC ? OnlineGameTurnTime.Long : OnlineGameTurnTime.Realtime;
		// The seconds-left fields are chosen by whether the local player is p1. RoundToInt turns
		// 12.6 into 13.
		PlayerTimerValue = Mathf.RoundToInt(p1 == OnlineInfoManager.Instance.PlayerName ? gameData.player1secondsleft : gameData.player2secondsleft);
		OppTimerValue = Mathf.RoundToInt(p1 == OnlineInfoManager.Instance.PlayerName ? gameData.player2secondsleft : gameData.player1secondsleft);
		// Fallback avatar names are used when the server sends null.
		p1avatar = gameData.player1avatar ?? "Scout";
		p2avatar = gameData.player2avatar ?? "Viper";
		p1cosmetics = gameData.player1cosmetics;
		p2cosmetics = gameData.player2cosmetics;
		p1auth = gameData.clientdata.p1auth;
		p2auth = gameData.clientdata.p2auth;
		Expansions = new SelectedExpansions(gameData.mmdata.expansions);
		Source = gameData.source;
		// The secondary token is added as an extra query parameter. It is escaped so reserved
		// characters in it do not break the URL.
		WebsocketGameUrl = r.websocketgameurl + "&token=" + Uri.EscapeDataString(OnlineInfoManager.Instance.SecondaryToken);
		ScenarioUrl = r.scenariourl;
	}

	public bool IsWaitJoin
	{
		get
		{
			return Status == "waitjoin";
		}
	}

	public bool IsWaitStart
	{
		get
		{
			return Status == "waitstart";
		}
	}

	public bool IsInProgress
	{
		get
		{
			return Status == "progress";
		}
	}

	/// <summary>
	/// Every status other than "progress" and "waitstart" counts as ended, including "waitjoin" and
	/// the challenge statuses. Subtitle tests those statuses first, so they never reach its ended
	/// branch.
	/// </summary>
	public bool IsEnded 
	{
		get 
		{
			return Status != "progress" && Status != "waitstart";
		}
	}

	public bool IsChallenge
	{
		get { return Status == "challenge"; }
	}

	public bool IsChallengeRejected
	{
		get { return Status == "challenge_rejected"; }
	}

	public OnlineGameInfo OnlineInfo
	{
		get
		{
			return new OnlineGameInfo(GameId, TurnTime, OnlineInfoManager.Instance.PlayerName, Expansions);
		}
	}

	public string otherPlayer
	{
		// Returns p1 whenever the local name is not p1, even if it is not p2 either.
		get { return p1 == OnlineInfoManager.Instance.PlayerName ? p2 : p1; }
	}

	public int MyAuth
	{
		get { return p1 == OnlineInfoManager.Instance.PlayerName ? p1auth : p2auth; }
	}

	public int OppAuth
	{
		get { return p1 == OnlineInfoManager.Instance.PlayerName ? p2auth : p1auth; }
	}

	public bool IsMyTurn
	{
		get 
		{
			if (!IsInProgress && !IsWaitStart) {
				return false;
			}
			// CurrentPlayer 1 selects p1, and any other value selects p2.
			string p = CurrentPlayer == 1 ? p1 : p2;
			return p == OnlineInfoManager.Instance.PlayerName;
		}
	}

	public bool IsWinner
	{
		get
		{
			if (!IsEnded) {
				return false;
			}
			// WinPlayerIdx 1 means p1 won, and any other index means p2 won.
			string p = WinPlayerIdx == 1 ? p1 : p2;
			return p == OnlineInfoManager.Instance.PlayerName;
		}
	}

	/// <summary>
	/// Integer division truncates at each unit. For example, 3599 gives "59m", 3600 gives "1h", and
	/// 90000 gives "1d".
	/// </summary>
	public string LastTime
	{
		get
		{
			if (lastTimeAgo < 60)
			{
				return string.Format("{0}s", lastTimeAgo);
			}
			else if (lastTimeAgo < 60 * 60)
			{
				return string.Format("{0}m", lastTimeAgo / 60);
			}
			else if (lastTimeAgo < 60 * 60 * 24)
			{
				return string.Format("{0}h", lastTimeAgo / 60 / 60);
			}
			else
			{
				return string.Format("{0}d", lastTimeAgo / 60 / 60 / 24);
			}
		}
	}

	public bool IsChallenger
	{
		get
		{
			return IsChallenge && OnlineInfoManager.Instance.PlayerName == p1;
		}
	}

	/// <summary>
	/// The order of the checks matters, because IsEnded is also true for the waitjoin and challenge
	/// statuses.
	/// </summary>
	public string Subtitle
	{
		get
		{
			if (IsWaitJoin)
			{
				return "Waiting for Joiner";
			}
			else if (IsChallenge)
			{
				return IsChallenger ? "Challenge" : "You have been challenged";
			}
			else if (IsChallengeRejected)
			{
				return "Challenge Rejected";
			}
			else if (IsEnded)
			{
				if (WinReason == "defeat")
				{
					return IsWinner ? "You defeated your opponent" : "You were defeated";
				}
				else if (WinReason == "timeout")
				{
					return IsWinner ? "Your opponent timed out" : "You timed out";
				}
				else if (WinReason == "concede")
				{
					return IsWinner ? "Your opponent conceded" : "You conceded";
				}
				else
				{
					return "Game ended";
				}
			}
			else
			{
				return IsMyTurn ? "My Turn" : otherPlayer + "'s Turn";
			}
		}
	}

	public string WebsocketGameUrl { get; set; }
	public string ScenarioUrl { get; set; }
}

/// <summary>
/// Lighter menu record parsed from a JSON token. Keys are read only when present, so missing ones
/// keep their defaults.
/// </summary>
public class MenuGameItem
{
	/// <summary>
	/// -1 marks an id that the token did not supply.
	/// </summary>
	public int GameId = -1;
	public int QueueId = -1;
	public string Status;
	public string StatusDescription;
	public string p1;
	public string p2;
	public int p1auth;
	public int p2auth;
	public int WinPlayerIdx;
	public string WinReason;
	public bool NeedsAction;
	public bool Won;
	public SelectedExpansions AvailableExpansions;
	public SelectedExpansions Expansions;
	public OnlineGameTurnTime TurnTime;

	public bool IsInProgress;
	public bool IsQueue;
	public bool IsLeagueGame;
	public bool IsRealtime;
	public bool IsAsync;

	public MenuGameItem() {}

	public MenuGameItem(JToken data) {

		if (data ["gameid"] != null) {
			GameId = data ["gameid"].Value<int> ();
		}
		if (data ["status"] != null) {
			Status = data ["status"].Value<string> ();
		}
		if (data ["statusdescription"] != null) {
			StatusDescription = data ["statusdescription"].Value<string> ();
		}
		if (data ["isleaguegame"] != null) {
			IsLeagueGame = data ["isleaguegame"].Value<bool> ();
		}

		// IsChallenge is true for any non-empty status. The challenger is stored as p1, so the
		// local player is p1 if they issued the challenge and p2 otherwise. GameId is then
		// replaced by challengeid.
		if (IsChallenge) {
			string challenger = data ["challengername"].Value<string> ();
			p1 = challenger == OnlineInfoManager.Instance.PlayerName ? OnlineInfoManager.Instance.PlayerName :  challenger;
			p2 = challenger == OnlineInfoManager.Instance.PlayerName ? data ["opponentname"].Value<string> () : OnlineInfoManager.Instance.PlayerName;
			GameId = data ["challengeid"].Value<int> ();
		} else {
			p1 = OnlineInfoManager.Instance.PlayerName;
			if (data ["opponentname"] != null) {
				p2 = data ["opponentname"].Value<string> ();
			}
		}

		// The presence of actionneeded alone marks the item as in progress, whatever its value.
		if (data ["actionneeded"] != null) {
			NeedsAction = data ["actionneeded"].Value<bool> ();
			IsInProgress = true;
		}

		if (data ["won"] != null) {
			Won = data ["won"].Value<bool> ();
		}

		if (data ["endreason"] != null) {
			WinReason = data ["endreason"].Value<string> ();
		}

		// "async" gives Long, and every other value gives Realtime. IsRealtime is set only for
		// "rt", so another value leaves both IsAsync and IsRealtime false.
		if (data ["timing"] != null) {
			TurnTime = data ["timing"].Value<string> () == "async" ? OnlineGameTurnTime.Long : OnlineGameTurnTime.Realtime;
			IsAsync = data ["timing"].Value<string> () == "async";
			IsRealtime = data ["timing"].Value<string> () == "rt";
		}

		// Queue entries skip the auth and expansion parsing.
		if (data ["queueid"] != null) {
			IsQueue = true;
			QueueId = data ["queueid"].Value<int> ();
		} else {
			// Both players default to 50 when clientdata is missing, empty or lacks auth keys.
			p1auth = 50;
			p2auth = 50;

			// clientdata arrives as a JSON string inside the token, so it is parsed a second time.
			if ( data["clientdata"] != null &&
				!string.IsNullOrEmpty( data["clientdata"].Value<string>() ) ) {
				var clientData = JsonConvert.DeserializeObject<JObject>( data["clientdata"].Value<string>() );
				if (clientData.HasValues && clientData ["p1auth"] != null && clientData["p2auth"] != null) {
					p1auth = clientData["p1auth"].Value<int>();
					p2auth = clientData["p2auth"].Value<int>();
				}
				// When the names are present, auth is assigned by name instead of by seat. For
				// example, if the local p1 is "A" and clientdata p1name is "B", p1auth takes the
				// p2auth value.
				if (clientData.HasValues && clientData["p1name"] != null && clientData["p2name"] != null)
				{
					p1auth = (p1 == clientData["p1name"].Value<string>()) ? clientData["p1auth"].Value<int>() : clientData["p2auth"].Value<int>();
					p2auth = (p2 == clientData["p2name"].Value<string>()) ? clientData["p2auth"].Value<int>() : clientData["p1auth"].Value<int>();
				}
			}

			// mmdata is read without a presence check, so every non-queue token must carry it as a
			// JSON string holding an expansions array.
			var mmdata = JsonConvert.DeserializeObject<JObject>( data["mmdata"].Value<string>() );
			Expansions = new SelectedExpansions (mmdata["expansions"].ToObject<string[]>());

		}
	}

	/// <summary>
	/// Only queue entries count as waiting for a joiner.
	/// </summary>
	public bool IsWaitJoin
	{
		get
		{
			return IsQueue;
		}
	}

	public bool IsWaitStart
	{
		get
		{
			return Status == "waitstart";
		}
	}

	/// <summary>
	/// The item counts as ended whenever endreason is present and non-empty.
	/// </summary>
	public bool IsEnded 
	{
		get { return !string.IsNullOrEmpty(WinReason); }
	}

	public bool IsChallenge
	{
		get { return !string.IsNullOrEmpty(Status); }
	}

	public bool IsChallengeRejected
	{
		get { return Status == "rejected"; }
	}

	public bool IsChallengeCancelled
	{
		get { return StatusDescription == "cancelled"; }
	}

	public bool IsChallengeTimedOut
	{
		get { return StatusDescription == "expired"; }
	}

	public OnlineGameInfo OnlineInfo
	{
		get
		{
			return new OnlineGameInfo(GameId, TurnTime, OnlineInfoManager.Instance.PlayerName, Expansions);
		}
	}

	public string otherPlayer
	{
		get { return p1 == OnlineInfoManager.Instance.PlayerName ? p2 : p1; }
	}

	public int MyAuth
	{
		get { return p1 == OnlineInfoManager.Instance.PlayerName ? p1auth : p2auth; }
	}

	public int OppAuth
	{
		get { return p1 == OnlineInfoManager.Instance.PlayerName ? p2auth : p1auth; }
	}

	/// <summary>
	/// Relies on the server's actionneeded flag instead of comparing seats.
	/// </summary>
	public bool IsMyTurn
	{
		get 
		{
			if (!IsInProgress && !IsWaitStart) {
				return false;
			}
			return NeedsAction;
		}
	}

	public bool IsWinner
	{
		get
		{
			if (!IsEnded) {
				return false;
			}
			return Won;
		}
	}

	public bool IsChallenger
	{
		get
		{
			return IsChallenge && OnlineInfoManager.Instance.PlayerName == p1;
		}
	}

	/// <summary>
	/// Rejected challenges are excluded from the challenge branch, so they reach "Challenge
	/// Rejected". Cancelled and expired challenges still show as a pending challenge here.
	/// </summary>
	public string Subtitle
	{
		get
		{
			if (IsWaitJoin)
			{
				return "Waiting for Joiner";
			}
			else if (IsChallenge && !IsChallengeRejected)
			{
				return IsChallenger ? "Challenge" : "You have been challenged";
			}
			else if (IsChallengeRejected)
			{
				return "Challenge Rejected";
			}
			else if (IsEnded)
			{
				if (WinReason == "defeat")
				{
					return IsWinner ? "You defeated your opponent" : "You were defeated";
				}
				else if (WinReason == "timeout")
				{
					return IsWinner ? "Your opponent timed out" : "You timed out";
				}
				else if (WinReason == "concede")
				{
					return IsWinner ? "Your opponent conceded" : "You conceded";
				}
				else
				{
					return "Game ended";
				}
			}
			else
			{
				return IsMyTurn ? "My Turn" : otherPlayer + "'s Turn";
			}
		}
	}

	public string WebsocketGameUrl { get; set; }
}

/// <summary>
/// Holds the game id, turn time, local player name and expansions, built by the OnlineInfo
/// properties.
/// </summary>
public class OnlineGameInfo
{
	public int gameId;
	public OnlineGameTurnTime turnTime;
	public string localPlayer;
	public SelectedExpansions expansions;

	public OnlineGameInfo(int gameid, OnlineGameTurnTime tt, string playerName, SelectedExpansions exp) {
		gameId = gameid;
		turnTime = tt;
		localPlayer = playerName;
		expansions = exp;
	}
}
