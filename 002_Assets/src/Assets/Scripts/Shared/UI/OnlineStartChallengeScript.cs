/*
 * Sends a challenge for the name in playerField. StartChallenge saves the field, posts the
 * opponent name, the expansions as JSON and a playerdata field through startChallengeCall, then
 * loads PerformNetworkScreen, which pops two screens on an ok reply.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Qualenia.Object;


public class OnlineStartChallengeScript : StartMenuScreen
{
    public GuiTextField playerField;
    public SelectedExpansionsScript2 selexp;
    public WwwCall startChallengeCall;

    /// <summary>
    /// Stores the name in PlayerPrefs under OnlineChallenge.Player; nothing in this class reads
    /// that key back.
    /// </summary>
    public static void SetChallenged(string name)
    {
        PlayerPrefs.SetString("OnlineChallenge.Player", name);
    }

    public void StartChallenge()
    {
        playerField.SavePrefs();

        string player = playerField.text;

        Dictionary<string, object> mmdata = new Dictionary<string, object>();
        mmdata.Add("expansions", selexp.GetSelectedExpansions().ExpansionsArray);

        string matchmakingData = mmdata.SerializeJson();

        WwwCall call = startChallengeCall;
        var data = new WWWForm();
        data.AddField("opponent", player);
        data.AddField("mmdata", matchmakingData);
        data.AddField("playerdata", "playerdata");

        WwwRun wwwRunner = new WwwRun(call.Generate(data.data));

        // Init has to come before LoadMenu because the network screen reads these static settings
        // in Start.
        PerformNetworkScript.Init("Start Challenge", "Challenging " + player, wwwRunner, call, (script, wtext) =>
        {
            return "b:2";
        }, true);

        LoadMenu("PerformNetworkScreen");
    }
}
