/*
 * Runs the waiting screen shown while the player is queued for a raid game. Start launches three
 * cancellable coroutines: an elapsed-time label, a poll that calls RefreshList every refreshTime
 * seconds, and a cycling tips label. Each refresh fetches the activity list, and SetupGameList
 * decides whether to show an error, pick a league game to load, or keep waiting.
 * CheckForLoadedGameId starts the game once mLoadGameId appears in the list. The static mQueueId
 * and mLoadGameId carry state between instances and are set through Init and the leave-queue
 * reply.
 */
using com.belvaro;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using qualenia.Functional;
using UnityEngine.UI;

public class RaidWaitScreenUI : ScreenHelper
{
	/// <summary>
	/// Both properties are required, so a reply missing either one makes deserialization throw,
	/// which ParseLeaveQueueResult turns into the failure branch that ends in LeaveQueueError.
	/// </summary>
	public class LeaveQueueResult
	{
		[JsonProperty(Required = Required.Always)]
		public string result { get; set; }
		[JsonProperty(Required = Required.Always)]
		public int gameId { get; set; }
	}

	/// <summary>
	/// Read once in Start and then cleared, so only the first start after Init refreshes
	/// immediately.
	/// </summary>
	public static bool refreshOnStart;
	public TextMeshProUGUI waitLabel;
	private string waitLabelFormat;
	public Button backButton;
	public Button button;
	public TextMeshProUGUI buttonLabel;
	public WwwCall gameMovesCall;
	/// <summary>
	/// -1 means there is nothing to load; CheckForLoadedGameId only acts on values above zero.
	/// </summary>
	public static int mLoadGameId = -1;
	public WwwCall listActivityCall;
	public WwwCall leaveQueueCall;
	private CancellableCoroutine mListRoutine;
	private CancellableCoroutine mWaitLabelRoutine;
	private CancellableCoroutine mCheckForGameRoutine;
	private CancellableCoroutine mCycleTipsRoutine;
	private UnityEngine.Coroutine mLeaveQueueRoutine;
	public GameObject messageBoxLeaveQueue;
	public GameObject messageBoxError;
	public TextMeshProUGUI messageBoxErrorMessage;
	public TextMeshProUGUI tipsLabel;
	public List<string> tips;
	public bool isError;
	private GameList mGameList;
	/// <summary>
	/// Uses realtimeSinceStartup, so the shown elapsed time ignores Time.timeScale.
	/// </summary>
	private float waitStartTime;
	/// <summary>
	/// BackButtonPressed uses this to choose between the leave-queue confirmation and the error
	/// box.
	/// </summary>
	private bool leaveQueuePossible;
	public float refreshTime = 3f;
	public float tipChangeTime = 12f;
	public float tipFadeTime = 0.5f;
	/// <summary>
	/// -1 means not queued; it is cleared when a game is found, when leaving succeeds, or when no
	/// queue entry exists.
	/// </summary>
	public static int mQueueId = -1;

	public void Start()
	{
		base.Start();
		ShowLeaveQueueButton();
		StartTimer();
		mCheckForGameRoutine = CancellableCoroutine.Start(mCheckForGameRoutine, this, CheckForGame);
		mCycleTipsRoutine = CancellableCoroutine.Start(mCycleTipsRoutine, this, CycleTips);
		// RefreshList is reached only when CheckForLoadedGameId reports that it started no game.
		if (refreshOnStart && !CheckForLoadedGameId())
		{
			RefreshList();
			refreshOnStart = false;
		}
	}

	/// <summary>
	/// Must run before the screen's Start so that Start sees the queue id and the refresh flag.
	/// </summary>
	public static void Init(int id, bool refresh)
	{
		mQueueId = id;
		refreshOnStart = refresh;
	}

	private void StartTimer()
	{
		// LeaveQueue and LeaveQueueError swap this format while the same start time keeps
		// counting.
		waitLabelFormat = "Finding Game...\n\nElapsed Time: {0}";
		waitStartTime = Time.realtimeSinceStartup;
		mWaitLabelRoutine = CancellableCoroutine.Start(mWaitLabelRoutine, this, SetTimeElapsed);
	}

	private IEnumerator SetTimeElapsed(CancellableCoroutine r)
	{
		while (!r.IsCancelled)
		{
			int elapsedTime = Mathf.FloorToInt(Time.realtimeSinceStartup - waitStartTime);
			// Minutes are unpadded and seconds take two digits, e.g. 125 s gives 2 and 5, shown as
			// "2:05".
			string timeFormat = string.Format("{0}:{1}", (elapsedTime/60).ToString(), (elapsedTime % 60).ToString("D2"));
			SetWaitLabel(string.Format(waitLabelFormat, timeFormat));
			yield return null;
		}
	}

	private IEnumerator CheckForGame(CancellableCoroutine r)
	{
		while (!r.IsCancelled)
		{
			yield return new WaitForSeconds(refreshTime);
			// Cancellation can happen during the wait, so it is checked again before refreshing.
			if (r.IsCancelled)
				yield break;
			RefreshList();
		}
	}

	private IEnumerator CycleTips(CancellableCoroutine r)
	{
		var i = 0;
		// Needs at least one tip, since tips[0] is read right away; the list is shuffled once per
		// run.
		tips.Shuffle(new QualeniaRandom());
		tipsLabel.text = tips[i];
		while (!r.IsCancelled)
		{
			yield return new WaitForSeconds(tipChangeTime);
			if (r.IsCancelled)
				yield break;
			// Fades out over tipFadeTime seconds, e.g. 0.5 s at 60 fps lowers alpha by about 0.033
			// per frame. The text is swapped while hidden, then faded back in.
			var t = 1.0f;
			while (t > 0.0f)
			{
				if (r.IsCancelled)
					yield break;
				tipsLabel.alpha = t;
				t = Mathf.Clamp01(t - Time.deltaTime / tipFadeTime);
				yield return null;
			}
			i = (i + 1) % tips.Count;
			tipsLabel.text = tips[i];
			while (t < 1.0f)
			{
				if (r.IsCancelled)
					yield break;
				tipsLabel.alpha = t;
				t = Mathf.Clamp01(t + Time.deltaTime / tipFadeTime);
				yield return null;
			}
		}		
	}

	private void HideTips()
	{
		tipsLabel.alpha = 0;
	}

	public void HideLeaveQueueButton()
	{
		leaveQueuePossible = false;
		button.gameObject.SetActive(false);
		// A back press during a leave attempt then shows this text in the error box.
		messageBoxErrorMessage.text = "Cannot leave screen while attempting to leave queue.";
	}

	public void ShowLeaveQueueButton()
	{
		leaveQueuePossible = true;
		button.gameObject.SetActive(true);
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(LeaveQueue);
		buttonLabel.text = "Leave Queue";
	}

	public void ShowOkButton()
	{
		leaveQueuePossible = true;
		button.gameObject.SetActive(true);
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(GoBack);
		buttonLabel.text = "OK";
	}

	public void ShowGameFound(bool retry = false)
	{
		// Clearing the queue id makes later back presses pop the screen instead of leaving the
		// queue. Tips keep cycling.
		mQueueId = -1;
		button.gameObject.SetActive(false);
		SetWaitLabel(retry ? "Retrying..." : "Game Found!\n\nLoading...");
		mWaitLabelRoutine.Cancel();
		mCheckForGameRoutine.Cancel();
	}

	public void ShowError(string errorMsg)
	{
		// isError makes GoBack pop the screen rather than try to leave the queue.
		isError = true;
		mCheckForGameRoutine.Cancel();	
		mWaitLabelRoutine.Cancel();
		mCycleTipsRoutine.Cancel();
		HideTips();
		SetWaitLabel(errorMsg);
		ShowOkButton();
	}
	
	public void OnApplicationPause(bool paused)
	{
		// A request in flight is dropped on pause, and a fresh one starts on resume.
		mListRoutine = CancellableCoroutine.Cancel(mListRoutine);
		if (!paused)
		{
			RefreshList();
		}
	}

    public void BackButtonPressed()
    {
        if (mQueueId == -1)
        {
            GoBack();
        }
        else if (leaveQueuePossible)
        {
            ShowMessageBoxLeaveQueue();
        }
        else
        {
            ShowMessageBoxError();
        }
    }

	/// <summary>
	/// Does not call the base version: while still queued and not in error, going back means
	/// leaving the queue.
	/// </summary>
	public override void GoBack()
	{
		mListRoutine = CancellableCoroutine.Cancel(mListRoutine);
		SoundEffectsController.Instance.PlayEffect(SoundEffectName.Click, true);
		if (mQueueId == -1 || isError)
		{
			Bridge.navManager.PopScreen();
		}
		else
		{
			LeaveQueue();
		}
	}

	public void RefreshList()
	{
		mListRoutine = CancellableCoroutine.Start(mListRoutine, this, DoRefreshCall);
	}

	public void LeaveQueue()
	{
		// Polling stops so that a refresh cannot start a game while the leave request is pending.
		// The timer keeps running under the new text.
		mCheckForGameRoutine.Cancel();
		mLeaveQueueRoutine = StartCoroutine(DoLeaveQueueCall());
		HideLeaveQueueButton();
		waitLabelFormat = "Attempting To Leave Queue...\n\nElapsed Time: {0}";
	}

	private static Exceptional<string> GetRunText(WwwRun run)
	{
		// Maps the run to cancelled, a stripped error, or the response text.
		if (run.IsCanceled)
			return Exceptional.Raise<string>("Cancelled");
		if (!run.IsGood)
			return Exceptional.Raise<string>(WwwRun.StripError(run.Error));
		return Exceptional.With<string>(run.Text);
	}

	private static Exceptional<ListActivityResult> ParseRefreshResult(string text)
	{
		return Exceptional.From<ListActivityResult>(() => JsonConvert.DeserializeObject<ListActivityResult>(text));
	}

	private static Exceptional<LeaveQueueResult> ParseLeaveQueueResult(string text)
	{
		return Exceptional.From<LeaveQueueResult>(() => JsonConvert.DeserializeObject<LeaveQueueResult>(text));
	}

	public IEnumerator DoRefreshCall(CancellableCoroutine r)
	{
		while (OnlineInfoManager.Instance == null)
		{
			yield return new WaitForEndOfFrame();
		}
		var run = new WwwRun(listActivityCall.Generate((byte[])null, null));
		yield return StartCoroutine(listActivityCall.RunWww(run));
		// A refresh cancelled by pause or GoBack leaves the UI untouched.
		if (r.IsCancelled)
            yield break;

		var result = GetRunText(run)
			.SelectMany(ParseRefreshResult,
			(text, rr) => new { parsed = rr, text = text });
		result.MatchAction(m =>
		{
			// The game list is built from the raw JSON text.
			SetupGameList(new GameList(Newtonsoft.Json.Linq.JObject.Parse(m.text)));
		},
		ex =>
		{
            // If the response starts with "ex" in any case, the server's text or error is shown;
            // otherwise a generic outage message.
            ShowError(run.Text != null && run.Text.Length >= 2 && run.Text.Substring(0, 2).ToLower() == "ex" ? run.TextOrError : 
                "Servers are currently down. Don't worry, they'll be back up soon!");
            SrTelemetry.Instance.SaveException(ex, "RaidWaitScreen.DoRefreshCall");
        });
	}

	public IEnumerator DoLeaveQueueCall()
	{
		while (OnlineInfoManager.Instance == null)
		{
			yield return new WaitForEndOfFrame();
		}
		WWWForm fields = new WWWForm();
		fields.AddField("queueid", mQueueId.ToString());
		var run = new WwwRun(leaveQueueCall.Generate(fields.data, null));
		yield return StartCoroutine(leaveQueueCall.RunWww(run));

		var result = GetRunText(run)
			.SelectMany(ParseLeaveQueueResult,
			(text, rr) => new { parsed = rr, text = text });
		result.MatchAction(m =>
		{
			// The result is compared without regard to case; anything other than "ok" is treated
			// as a failure that carries the raw text.
			if (m.parsed.result.ToLower() == "ok")
			{
				mQueueId = -1;
				// gameId -1 means the player left; mQueueId is already -1, so GoBack pops. Any
				// other id is a game matched before the leave, and the refresh lets
				// CheckForLoadedGameId start it.
				if (m.parsed.gameId == -1)
				{
					GoBack();
				}
				else
				{
					ShowGameFound(false);
					mLoadGameId = m.parsed.gameId;
					RefreshList();
				}
			}
			else
			{
				LeaveQueueError(new Exception(string.Format("Received Text: {0}", m.text)));
			}
		},
		ex =>
		{
			LeaveQueueError(ex);
		});
	}

	private void LeaveQueueError(Exception ex)
	{
		// Restores the waiting state (polling, button and label format) before reporting the
		// error.
		mCheckForGameRoutine = CancellableCoroutine.Start(mCheckForGameRoutine, this, CheckForGame);
		ShowLeaveQueueButton();
		waitLabelFormat = "Finding Game...\n\nElapsed Time: {0}";
		messageBoxErrorMessage.text = string.Format("Error while attempting to leave queue: {0}", ex.Message);
		ShowMessageBoxError();
		SrTelemetry.Instance.SaveException(ex, "RaidWaitScreen.LeaveQueue");
	}

	private void SetWaitLabel(string text)
	{
		this.waitLabel.text = text;
		this.waitLabel.enabled = true;
	}
	
	private void SetupGameList(GameList gameList)
	{
		QualeniaLogger.Log("FindQueue");
		this.mGameList = gameList;
		var queueGameExists = this.mGameList.GetList().Where(g => g.IsQueue);
		var leagueGameExists = this.mGameList.GetList().Where(g => g.IsLeagueGame && !g.IsQueue && !g.IsEnded);
		// Reached with both ids -1 only if neither a queue nor a game to load is pending.
		if (mQueueId == -1 && mLoadGameId == -1)
		{
			ShowError("Error Entering Queue");
		}
		else if (leagueGameExists.FirstOrDefault() != null)
		{
			mLoadGameId = leagueGameExists.First().GameId;
		}
		else if (queueGameExists.FirstOrDefault() == null)
		{
			ShowError("No Game Found");
			mQueueId = -1;
		}
		// Runs after every branch; after an error with no load id it simply returns false.
		CheckForLoadedGameId();

	}

	public bool CheckForLoadedGameId()
	{
		if (mLoadGameId > 0 && this.mGameList != null)
		{
			var i = 0;
			for (; i < this.mGameList.Count; i++)
			{
				if (this.mGameList[i].GameId == mLoadGameId)
				{
					ShowGameFound(false);
					// The id is cleared before the game starts, so later refreshes cannot start it
					// a second time.
					mLoadGameId = -1;
					SoundEffectsController.Instance.PlayEffect(SoundEffectName.ElevatorDing, true);
					UnityGameStateInitializer.StartOnlineGame(this.mGameList[i], this.gameMovesCall, false, true);
					return true;
				}
			}
		}
		return false;
	}

	public void ShowMessageBoxError()
	{
		messageBoxError.SetActive(true);
	}

	public void ShowMessageBoxLeaveQueue()
	{
		messageBoxLeaveQueue.SetActive(true);
	}

	public void CloseMessageBox()
	{
		messageBoxError.SetActive(false);
		messageBoxLeaveQueue.SetActive(false);
	}
}
