/*
 * Start-game menu for online play: the player picks async or realtime turns, then starts a normal
 * or quick match, which posts a join-queue request with the selected expansions and opens the
 * network screen. The turn mode is kept in PlayerPrefs under newGameTimingMode, and the
 * info-dialog opt-outs in DataManager. A quick match first passes through the quick-match info
 * dialog, and any realtime start through the realtime one, unless the player has chosen to hide
 * it; the dialog buttons then call StartGame again.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Newtonsoft.Json;

public class OnlineStartGameMenuScriptUI : ScreenHelper
{
    public TextMeshProUGUI asyncLabel;
	public TextMeshProUGUI realtimeLabel;
    public Image asyncPic;
	public Image realtimePic;
    public Sprite asyncOnSprite;
    public Sprite asyncOffSprite;
    public Sprite realtimeOnSprite;
    public Sprite realtimeOffSprite;
    public SelectedExpansionsScriptUI expansions;
    public WwwCall joinQueueCall;
	public GameObject quickMatchInfoDialog;
	public Toggle quickMatchInfoToggle;
	public GameObject realtimeMatchInfoDialog;
	public Toggle realtimeMatchInfoToggle;

    /// <summary>
    /// Remembers the quick choice while the realtime dialog is open, so
    /// StartRealtimeMatchFromDialog can resume it.
    /// </summary>
    private bool isQuickMatch;
    /// <summary>
    /// 0 means async; any other index is treated as realtime.
    /// </summary>
    private int _timePerTurnModeIdx;
    
    public void Start()
    {
        base.Start();
        // Restores the last chosen mode, async when none was saved.
        ToggleTimePerTurn(PlayerPrefs.GetInt("newGameTimingMode", 0));
    }

    public void ToggleTimePerTurn(int modeIdx)
    {
        if(modeIdx == 0)
        {
            asyncPic.sprite = asyncOnSprite;
			realtimePic.sprite = realtimeOffSprite;
			asyncLabel.color = Color.yellow;
			realtimeLabel.color = Color.gray;
        }
        else
        {
            asyncPic.sprite = asyncOffSprite;
			realtimePic.sprite = realtimeOnSprite;
			asyncLabel.color = Color.gray;
			realtimeLabel.color = Color.yellow;
        }

		this._timePerTurnModeIdx = modeIdx;
        PlayerPrefs.SetInt("newGameTimingMode", modeIdx);
    }
	public bool IsQuickMatchDialogHidden 
	{
		get
        {
			// The first read stores and saves false, so the dialog shows until the player opts
			// out.
			if (!DataManager.Instance.HasData ("willNotShowQuickMatchInfo")) 
			{
				DataManager.Instance.SetData ("willNotShowQuickMatchInfo", false);
				DataManager.Instance.SaveData ();
			}
			return DataManager.Instance.GetData<bool> ("willNotShowQuickMatchInfo");
        }
        set
        {
			DataManager.Instance.SetData ("willNotShowQuickMatchInfo", value);
			DataManager.Instance.SaveData ();
        }
	}
	public bool IsRealtimeMatchDialogHidden 
	{
		get
		{
			if (!DataManager.Instance.HasData ("willNotShowRealtimeMatchInfo")) 
			{
				DataManager.Instance.SetData ("willNotShowRealtimeMatchInfo", false);
				DataManager.Instance.SaveData ();
			}
			return DataManager.Instance.GetData<bool> ("willNotShowRealtimeMatchInfo");
		}
		set
		{
			DataManager.Instance.SetData ("willNotShowRealtimeMatchInfo", value);
			DataManager.Instance.SaveData ();
		}
	}

    public void StartGame(bool isQuick)
    {
		// Async always proceeds; realtime proceeds when its dialog is opted out or is already
		// showing, which is how the second call from the dialog gets through even with the toggle
		// off.
		if (this._timePerTurnModeIdx == 0 || (this._timePerTurnModeIdx != 0 && (this.IsRealtimeMatchDialogHidden || this.realtimeMatchInfoDialog.activeInHierarchy))) 
        {
			NetworkJsonCompletionHandler callback = delegate(PerformNetworkScript script, Newtonsoft.Json.Linq.JObject resp) 
			{ 
				return StartGameRequestComplete(script, resp); 
			};

            WwwCall call = joinQueueCall;

            // Sends TurnType async or rt; quick matches use the quick-play expansion list.
            string content = JsonConvert.SerializeObject(new { TurnType = this._timePerTurnModeIdx == 0 ? "async" : "rt", 
				SelectedExpansions = isQuick ? expansions.GetQuickPlayExpansionInfo() : expansions.GetExpansionInfo() });

            WwwRun run = new WwwRun(call.GenerateJson(content));

            PerformNetworkScript.Init("Start Game", "Starting Game...", run, call, callback, true);

			this.LoadMenu("PerformNetworkScreen");
		} 
		else 
		{
			this.isQuickMatch = isQuick;
			this.realtimeMatchInfoDialog.SetActive (true);
        }
    }

    // the queue's answer: with an opponent waiting the game is made at once, and the lobby opens it;
    // else the lobby shows the wait in the queue
    string StartGameRequestComplete(PerformNetworkScript script, Newtonsoft.Json.Linq.JObject resp)
    {
        // A missing gameid becomes -1; only a positive id loads a game, and both paths return the
        // same string.
        var gameId = resp["gameid"] == null ? -1 : (int)resp["gameid"];
        if (gameId > 0)
        {
            OnlineMainScriptUI.InitLoadGame(gameId);
        }
        return "b:2";
    }

    public void StartQuick()
    {
        if (IsQuickMatchDialogHidden)
        {
            StartGame(true);
        }
        else
        {
			quickMatchInfoDialog.SetActive(true);
        }
    }

	public void HideQuickMatchDialog()
	{
		quickMatchInfoDialog.SetActive (false);
	}

	public void HideRealtimeMatchDialog()
	{
		this.realtimeMatchInfoDialog.SetActive (false);
	}

	public void StartQuickMatchFromDialog()
	{
		// The toggle state is written even when off, so unticking it brings the dialog back next
		// time.
		DataManager.Instance.SetData ("willNotShowQuickMatchInfo", this.quickMatchInfoToggle.isOn);
		DataManager.Instance.SaveData ();
		// In realtime mode this may open the realtime dialog instead of starting, and the quick
		// dialog closes either way.
		this.StartGame (true);
		this.HideQuickMatchDialog ();
	}

	public void StartRealtimeMatchFromDialog()
	{
		DataManager.Instance.SetData ("willNotShowRealtimeMatchInfo", this.realtimeMatchInfoToggle.isOn);
		DataManager.Instance.SaveData ();
		// The realtime dialog is still active here, so StartGame sends the request; this method
		// does not close it.
		this.StartGame (this.isQuickMatch);
	}
}
