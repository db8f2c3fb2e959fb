/*
 * Lobby screen that fetches the player's activity from the server, shows the games a page at a
 * time in fixed row buttons, and launches game, challenge and queue actions. Start reads the init
 * args queued by InitNextGame or InitLoadGame, then RefreshList runs DoRefreshCall as a
 * cancellable coroutine. Its reply either opens the terms screen, or updates the profile and
 * passes the list to SetupGameList, which may open a game at once instead of drawing rows. Network
 * actions are set up through PerformNetworkScript.Init and then shown on "PerformNetworkScreen".
 * The popups store the chosen item in mEndedGameItem or cancelPopupItem, which the later button
 * handlers read, so a popup must be opened before its handlers run.
 */
using com.belvaro;
using com.belvaro.rtnetwork;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using qualenia.Functional;

public class OnlineMainScript : StartMenuScreen {

	public GuiLabel headerLabel;
	public GuiLabel waitLabel;
	public GameObject nextBtn, prevBtn;
	public GuiButton profileBtn;
	/// <summary>
	/// Index of the game shown in the first row. It moves in steps of rows.Length.
	/// </summary>
	int mScrollIdx = 0;

	public WwwCall listGamesCall, listActivityCall, gameMovesCall, cancelChallengeCall, leaveQueueCall;
	
	/// <summary>
	/// The running refresh coroutine. It is cancelled on pause and on GoBack, and replaced by
	/// RefreshList.
	/// </summary>
	CancellableCoroutine mListRoutine = null;

	public LobbyButton[] rows;
	public FlashingGuiElementScript flashNewGameBtn;

	/// <summary>
	/// One-shot hook: the next Start runs it and resets it to a no-op.
	/// </summary>
	public static Action registerOnStart = () => { };

	/// <summary>
	/// Filled from init args in Start. When set, the first refresh opens a game where it is the
	/// player's turn.
	/// </summary>
	bool mNextGameMode;
	/// <summary>
	/// Game to open once the list arrives; values of zero or below mean none.
	/// </summary>
	int mLoadGameId;

	public GameObject PromptEndedGameMsgBox;
	public GuiLabel PromptEndedGameLabel;

	public GameObject CancelPopupMsgBox;
	public GuiLabel CancelPopupLabel;
	public GuiButton CancelButton;
	public GuiLabel CancelButtonLabel;
	public WwwCall addFriendCall;

	MenuGameItem mEndedGameItem;
	MenuGameItem cancelPopupItem;

	/// <summary>
	/// Queues args so the next Start opens the first game where it is the player's turn, instead of
	/// showing the list.
	/// </summary>
	public static void InitNextGame() {
		InitArgs.Set(typeof(OnlineMainScript), new Hashtable {
			{"nextGameMode", true},
			{"loadGameId", -1},
		});
	}

	/// <summary>
	/// Queues args so the next Start opens game gid once the list arrives.
	/// </summary>
	public static void InitLoadGame(int gid) {
		InitArgs.Set(typeof(OnlineMainScript), new Hashtable {
			{"nextGameMode", false},
			{"loadGameId", gid},
		});
	}

	GameList mGameList = new GameList();

	// Use this for initialization
	new public void Start() {
		base.Start();

		// The hook is cleared before it is invoked, so a callback that registers a new hook keeps
		// it for the next Start instead of having it wiped.
		if (registerOnStart != null) {
			var onStart = registerOnStart;
			registerOnStart = () => { };
			onStart();
		}

		// The defaults give a plain list view when no args were queued.
		var args = InitArgs.Get(typeof(OnlineMainScript), true, new Hashtable {
			{"nextGameMode", false},
			{"loadGameId", -1},
		});
		mNextGameMode = Convert.ToBoolean(args["nextGameMode"]);
		mLoadGameId = Convert.ToInt32(args["loadGameId"]);
		RefreshList();
	}


	/// <summary>
	/// Cancels on both pause and resume, and refetches on resume so the list reflects changes made
	/// while the app was away.
	/// </summary>
	void OnApplicationPause(bool paused) {
		mListRoutine = CancellableCoroutine.Cancel(mListRoutine);
		if (!paused) {
			RefreshList();
		}
	}

	override public void GoBack() {
		mListRoutine = CancellableCoroutine.Cancel(mListRoutine);
		SoundEffectsController.Instance.PlayEffect(SoundEffectName.Click);
		Bridge.navManager.PopScreen();
	}

	public void RefreshList() {
		SetWaitLabel("Refreshing...");
		mListRoutine = CancellableCoroutine.Start(mListRoutine, this, DoRefreshCall);
	}

	/// <summary>
	/// Turns a finished request into text, or into an error: "Cancelled" for a cancelled request,
	/// or the stripped error text for a failed one.
	/// </summary>
	static Exceptional<string> GetRunText(WwwRun run) {
		if (run.IsCanceled) {
			return Exceptional.Raise<string>("Cancelled");
		}
		else if (!run.IsGood) {
			return Exceptional.Raise<string>(WwwRun.StripError(run.Error));
		}
		return Exceptional.With(run.Text);
	}

	/// <summary>
	/// Any exception from deserializing, including a missing required field, is captured as an
	/// error instead of being thrown.
	/// </summary>
	static Exceptional<ListActivityResult> ParseResult(string text) {
		return Exceptional.From(() => JsonConvert.DeserializeObject<ListActivityResult>(text));
	}

	public IEnumerator DoRefreshCall(CancellableCoroutine r) {
		// The success branch writes into OnlineInfoManager, so the request waits until it exists.
		while (OnlineInfoManager.Instance == null) {
			yield return new WaitForEndOfFrame();
		}

		var run = new WwwRun(listActivityCall.Generate());
		yield return StartCoroutine(listActivityCall.RunWww(run));
		// A routine cancelled during the request stops here and leaves the UI untouched.
		if (r.IsCancelled) yield break;

		// Keeps both the raw text and the parsed object, because the GameList is built from the
		// full JSON and not from ListActivityResult.
		var result = GetRunText(run)
			.SelectMany(ParseResult, (text, parsed) => new { parsed, text })
			;

		result.MatchAction(m => {
			var parsed = m.parsed;

			// When the terms are not accepted, the terms screen is pushed and the profile is left
			// as it was.
			if (!parsed.acceptedterms) {
				PopAndPush("TermsOfServiceScreen", 1);
			}
			else {
				OnlineInfoManager.Instance.PlayerAvatar.Value = parsed.avatar;
				OnlineInfoManager.Instance.PlayerProfile.avatar = parsed.avatar;
				OnlineInfoManager.Instance.PlayerProfile.level = parsed.level;
				OnlineInfoManager.Instance.PlayerProfile.currentStars = parsed.rankstars;
				OnlineInfoManager.Instance.PlayerProfile.totalStars = parsed.ranktotalstars;
				SetupGameList(new GameList(JObject.Parse(m.text)));
			}
		},
			ex => {

				// If the reply text begins with "ex" in any case (for example "EX: ..."), it is
				// shown as is. Otherwise, and also for null or one-character text, the generic
				// outage message is shown.
				string subRunText = run.Text != null && run.Text.Length >= 2 ? run.Text.Substring(0, 2) : "";

				SetWaitLabel(subRunText.ToLower() == "ex" ?  run.TextOrError : "Servers are currently down. Don't worry, they'll be back up soon!");
				
				SrTelemetry.Instance.SaveException(ex, "OnlineMainScript.DoRefreshCall");

				});
	}

	/// <summary>
	/// Besides showing the message, clears every row and hides both paging buttons, so no stale
	/// games stay clickable.
	/// </summary>
	void SetWaitLabel(string text) {
		waitLabel.text = text;
		waitLabel.enabled = true;

		for (int i=0; i<rows.Length; i++) {
			rows[i].gameItem = null;
		}
		
		nextBtn.SetActive(false);
		prevBtn.SetActive(false);
	}

	void SetupGameList(GameList l) {
		QualeniaLogger.Log("SetupGameList");
		mGameList = l;
	

		// The flag is cleared before searching, so only the first list after Start can jump into a
		// game. An early return leaves the rows undrawn.
		if (mNextGameMode) {
			mNextGameMode = false;
			for (int i=0; i<mGameList.Count; i++) {
				if (mGameList[i].IsMyTurn) {
					StartOnlineGame(mGameList[i], false);
					return;
				}
			}
		}

		if (mLoadGameId > 0) {
			for (int i=0; i<mGameList.Count; i++) {
				if (mGameList[i].GameId == mLoadGameId) {
					mLoadGameId = -1;
					StartOnlineGame(mGameList[i], false);
					return;
				}
			}
			// Cleared even when the game is not found, so later refreshes just show the list.
			mLoadGameId = -1;
		}

		waitLabel.enabled = false;
		// Row i shows game i + mScrollIdx. With 4 rows, mScrollIdx 4 and 6 games, rows 0 and 1
		// show games 4 and 5, and rows 2 and 3 get null.
		for (int i=0; i<rows.Length; i++) {
			int gidx = i + mScrollIdx;
			var item = gidx >= mGameList.Count ? null : mGameList[gidx];
			rows[i].gameItem = item;
		}
		if (OnlineInfoManager.Instance.PlayerProfile != null) {
		    profileBtn.text = string.Format("<i>{0}</i>\nLEVEL {1}     {2} / {3} WINS", OnlineInfoManager.Instance.PlayerName,
                OnlineInfoManager.Instance.PlayerProfile.level, OnlineInfoManager.Instance.PlayerProfile.currentStars, OnlineInfoManager.Instance.PlayerProfile.totalStars);
		} else {
            profileBtn.text = string.Format("<i>{0}</i>", OnlineInfoManager.Instance.PlayerName);
        }
		// In the same example, 4 + 4 < 6 is false, so Next hides, and Prev shows because 4 > 0.
		nextBtn.SetActive(mScrollIdx + rows.Length < mGameList.Count);
		prevBtn.SetActive(mScrollIdx > 0);
		// The new-game button flashes only when there are no games.
		flashNewGameBtn.enabled = mGameList.Count == 0;
	}

	/// <summary>
	/// No range check is done here. It relies on nextBtn and prevBtn being active only when another
	/// page exists.
	/// </summary>
	public void ScrollNext() {
		mScrollIdx += rows.Length;
		SetupGameList(mGameList);
	}
	public void ScrollPrev() {
		mScrollIdx -= rows.Length;
		SetupGameList(mGameList);
	}

	public void StartGame() {
		LoadMenu("OnlineStartGameMenuUI");
	}

	public void ChangePassword() {
		LoadMenu("OnlineChangePasswordScreen");
	}


	/// <summary>
	/// Builds the PerformNetworkScript callback result. The reply message is AES-decrypted with the
	/// network key salted by gameId, then parsed as the full move list. On success the battleboard
	/// startup is set and "gameboard2" is returned. If the handler constructor throws, the result
	/// is "m:Incompatible game version". Any pipeline error gives "m:" plus its message.
	/// </summary>
	string performStartGame(int gameId, bool replayAll, JObject encObj) {
		return NetworkHelpers.GetResultMessage(encObj.ToString())
			.SelectMany(enc => NetworkHelpers.DecryptAes(enc, SrConfig.networkKey.Salt(gameId)))
			.SelectMany(NetworkHelpers.ParseJson<SrNetworkListMovesFullReturn>)
			.Match(r => {
				try {
					AppUi.SetStartup(new BattleboardOnlineHandler(new GameItem(r), r.moves, replayAll, null));
					return "gameboard2";
				}
				catch (Exception e) {
					Debug.LogException(e);
					return "m:Incompatible game version";
				}
			}, ex => {
				if (ex.InnerException != null) {
					QualeniaLogger.LogException(ex.InnerException);
				}
				return "m:" + ex.Message;
			});
	}

	/// <summary>
	/// Sends GameId as a request argument. The load itself runs on the network screen, which calls
	/// performStartGame with the reply.
	/// </summary>
	public void StartOnlineGame(MenuGameItem onlineGameItem, bool replayAll = false) {
		var runGet = new Dictionary<string, string> {
			{"GameId", onlineGameItem.GameId.ToString()},
		};

		var run = new WwwRun(gameMovesCall.Generate(runGet));

		PerformNetworkScript.Init("Load Game", "Loading Game...", 
			run, gameMovesCall, (script,jdataencrypted) => performStartGame(onlineGameItem.GameId, replayAll, jdataencrypted), 
			errorMessageOnly: true);
		
		LoadMenu("PerformNetworkScreen");
	}

	/// <summary>
	/// Stores the item for the Replay, ReplayAll, Rechallenge and AddFriend handlers.
	/// </summary>
	public void PromptEndedGame(MenuGameItem it) {
		mEndedGameItem = it;
		PromptEndedGameMsgBox.SetActive(true);
		PromptEndedGameLabel.text = "Your game with <color=#B0B6FF>" + it.otherPlayer + "</color> has ended.";
	}

	public void GoChallengeScreen(MenuGameItem it) {
		// The item is handed to the challenge screen through InitArgs, to be read when that screen
		// starts.
		InitArgs.Set(typeof(OnlineAcceptChallengeScreenUI), new Hashtable {
			{"game", it},
		});
		LoadMenu("OnlineAcceptChallengeScreenUI");
	}

	public void EndedGame_Replay() {
		StartOnlineGame(mEndedGameItem);
	}

	public void EndedGame_ReplayAll() {
		StartOnlineGame(mEndedGameItem, true);
	}

	public void EndedGame_Rechallenge() {
		OnlineStartChallengeScreenUI.SetChallenged(mEndedGameItem.otherPlayer);
		LoadMenu("OnlineStartChallengeScreenUI");
	}
	
	public void EndedGame_Close() {
		PromptEndedGameMsgBox.SetActive(false);
	}

	public void Open_Leaderboard() {
		LoadMenu("LeaderboardScreenUxml");
	}

	public void Open_Leagues() {
		// Steam builds log in first, and SteamLoginScript is told to authenticate only and then
		// push the leagues screen.
		if (SteamInterface.IsSteamBuild) {
			SteamLoginScript.pushScreen = "LeaguesScreen";
			SteamLoginScript.authenticateOnly = true;
			LoadMenu("SteamLoginScreen");
		}
		else {
			LoadMenu("LeaguesScreen");
		}	
    }

	public void ShowCancelPopup(MenuGameItem it, bool isChallenge) {
		cancelPopupItem = it;
		CancelPopupMsgBox.SetActive(true);
		CancelPopupLabel.text = isChallenge ? "This challenge has not yet started." : "Still searching for opponent.";
		CancelButtonLabel.text = isChallenge ? "Challenge" : "Search";
		// The button's target matches one of the two methods below, and both read cancelPopupItem.
		CancelButton.targetMessage = isChallenge ? "CancelChallenge" : "LeaveQueue";
	}

	public void CancelPopupClose() {
		CancelPopupMsgBox.SetActive(false);
	}

	public void LeaveQueue() {
		var post = new WWWForm();
		post.AddField("queueid", cancelPopupItem.QueueId.ToString());

		var run = new WwwRun(leaveQueueCall.Generate(post.data));

		 PerformNetworkScript.Init("Cancel Search", "Leaving queue...",
			run, leaveQueueCall, 
			(script,wtext) => "b:1",
			errorMessageOnly: true);

		LoadMenu("PerformNetworkScreen");
	}

	public void CancelChallenge() {
		var post = new WWWForm();
		// A challenge's id is carried in GameId.
		post.AddField("challengeid", cancelPopupItem.GameId.ToString());

		var run = new WwwRun(cancelChallengeCall.Generate(post.data));

		 PerformNetworkScript.Init("Cancel Challenge", "Canceling challenge...",
			run, cancelChallengeCall, 
			(script,wtext) => "b:1",
			errorMessageOnly: true);

		LoadMenu("PerformNetworkScreen");
	}

	public void AddFriend() {
		// Uses the item from the ended-game popup, so PromptEndedGame must have run first.
		string playerToAdd = mEndedGameItem.otherPlayer;

		var post = new WWWForm();
		post.AddField("friendname", playerToAdd);

		var run = new WwwRun(addFriendCall.Generate(post.data));

		PerformNetworkScript.Init("Add Favorite", "Adding " + playerToAdd + " to Favorites", 
			run, addFriendCall, 
			(script,wtext) => "b:1",
			errorMessageOnly: true);

		LoadMenu("PerformNetworkScreen");
	}

}
