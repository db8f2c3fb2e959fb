/*
 * Shows an incoming challenge and lets the player accept or reject it. Start reads the challenge
 * game passed through InitArgs for this type, then shows the challenger name and the challenge's
 * expansions. Accept and reject each post the challenge id through their own configured call, run
 * it with PerformNetworkScript and switch to the PerformNetworkScreen. Both response handlers
 * ignore the response and return "b:2".
 */
using UnityEngine;
using System.Collections;
using com.belvaro;
using Newtonsoft.Json.Linq;

public class OnlineAcceptChallengeScript : StartMenuScreen {

	public GuiLabel challengerLabel;

	MenuGameItem mChallengeGame;

	public WwwCall acceptCall;

	public WwwCall rejectCall;

	public SelectedExpansionsScript2 expansions;
	
	// Use this for initialization
	void Start () {
		base.Start ();
		// The args must hold a MenuGameItem under "game": with any other value the cast gives null
		// and the next line throws.
		Hashtable args = InitArgs.Get (typeof(OnlineAcceptChallengeScript));
		this.mChallengeGame = args ["game"] as MenuGameItem;
		this.challengerLabel.text = this.mChallengeGame.p1;

		this.expansions.ShowSelected (this.mChallengeGame.Expansions);
	}	

	public void AcceptChallenge()
	{
		WwwCall call = this.acceptCall;

		WWWForm form = new WWWForm ();
		form.AddField ("challengeid", this.mChallengeGame.GameId);
		form.AddField ("playerdata", "playerdata");

		WwwRun run = new WwwRun (call.Generate (form.data, null));

		// PerformNetworkScript is prepared before the screen switch, so the request and its
		// handler are set up before PerformNetworkScreen loads.
		PerformNetworkScript.Init ("Accept Challenge", "Accepting....", run, call, delegate(PerformNetworkScript script, Newtonsoft.Json.Linq.JObject wtext) {
			return "b:2";
		});

		this.LoadMenu ("PerformNetworkScreen");
	}

	public void RejectChallenge()
	{
		WwwCall call = this.rejectCall;

		WWWForm form = new WWWForm ();
		form.AddField ("challengeid", this.mChallengeGame.GameId);
		form.AddField ("playerdata", "playerdata");

		WwwRun run = new WwwRun (call.Generate (form.data, null));

		PerformNetworkScript.Init ("Reject Challenge", "Rejecting...", run, call, delegate(PerformNetworkScript script, Newtonsoft.Json.Linq.JObject wtext) {
			return "b:2";
		});

		this.LoadMenu ("PerformNetworkScreen");
	}
}
