/*
 * Sets up an online game from two radio groups. Time per turn chooses between the async queue call
 * and the realtime queue call, and pairing chooses quickmatch or selective expansions. `StartGame`
 * builds a form with matchmaking metadata and the player's avatar, runs the chosen call through
 * `PerformNetworkScript`, and switches to its screen. Choosing the second time-per-turn option
 * shows an info dialog unless a stored flag hides it.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;
using com.belvaro;
using UnityEngine.Events;
using Qualenia.Object;

public class OnlineStartGameMenuScript : StartMenuScreen
{
    public SelectedExpansionsScript2 expansions;
    public RadioButtonScript TimePerTurnRadio;
    public RadioButtonScript PairingRadio;	
    public GameObject quickMatchLabel;
    public WwwCall joinAsyncQueueCall;
    public WwwCall joinRealtimeQueueCall;
    public DialogBoxScript startRealTimeGameDialog;

    /// <summary>
    /// The first read writes `false` and saves it, so the key exists from then on. The setter also
    /// saves immediately.
    /// </summary>
    public bool IsDialogHidden
    {
        get
        {
            if (!DataManager.Instance.HasData("willNotShowRealTimeInfo"))
            {
                DataManager.Instance.SetData("willNotShowRealTimeInfo", false);
                DataManager.Instance.SaveData();
            }

            return DataManager.Instance.GetData<bool>("willNotShowRealTimeInfo");
        }

        set
        {
            DataManager.Instance.SetData("willNotShowRealTimeInfo", value);
            DataManager.Instance.SaveData();
        }
    }

    /// <summary>
    /// Added on enable and removed on disable so that repeated enabling never stacks duplicate
    /// listeners.
    /// </summary>
    private void OnEnable()
    {
        TimePerTurnRadio.OnClick.AddListener(ShowRealtimeGameInfo);
    }

    private void OnDisable()
    {
        TimePerTurnRadio.OnClick.RemoveListener(ShowRealtimeGameInfo);
    }

    public void OnPairingClick()
    {
        // Index 0 (quickmatch) shows the quickmatch label, and index 1 shows the expansion picker.
        // Exactly one of the two is active.
        quickMatchLabel.SetActive(PairingRadio.SelectedIndex == 0);
        expansions.gameObject.SetActive(PairingRadio.SelectedIndex == 1);
    }

    public void ShowRealtimeGameInfo()
    {
        // Index 1 is the option `StartGame` sends to the realtime queue call.
        if (TimePerTurnRadio.SelectedIndex == 1)
        {
            if (!IsDialogHidden)
            {
                startRealTimeGameDialog.Show();
            }
        }
    }

	public void StartGame()
	{
		WwwCall call = (TimePerTurnRadio.SelectedIndex == 0 ? joinAsyncQueueCall : joinRealtimeQueueCall);
		// Quickmatch uses the fixed value and selective uses the picker's bit field. This value
		// goes only to the log, while the request carries expansions through `mmdata`.
		int exps = (PairingRadio.SelectedIndex == 0 ? 0x80 : expansions.GetSelectedExpansions().BitField);
        
        QualeniaLogger.Log("ExpBits= " + exps);

		// The expansions array is read from the picker even for quickmatch, so it reflects
		// whatever the hidden picker holds.
		var metaData = new Dictionary<string, object>
		{
			{"expansions" , expansions.GetSelectedExpansions().ExpansionsArray},
			{"matchtype", PairingRadio.SelectedIndex==0? "quickmatch": "selective"}	
		};
		
		var playerData = new Dictionary<string, object>
		{
			{"avatar", OnlineInfoManager.Instance.PlayerAvatar.Value}				
		};
		
		string metaJson = metaData.SerializeJson();
		
		WWWForm form = new WWWForm();
		// The form has three fields: a literal `clientid`, the metadata JSON as `mmdata`, and the
		// avatar JSON as `playerdata`.
		form.AddField("clientid", "clientid");
		form.AddField("mmdata", metaJson);
		form.AddField("playerdata", playerData.SerializeJson());
		
		WwwRun run = new WwwRun(call.Generate(form.data));

		// `PerformNetworkScript` receives the prepared run, the call, and a result callback that
		// returns `b:2` regardless of the response text.
		PerformNetworkScript.Init(
			"Start Game",
			"Starting Game...",
			run,
			call,
			(script, wtext) => "b:2");
        
		LoadMenu("PerformNetworkScreen");
	}
}
