/*
 * A challenge screen for the TextMeshPro UI. It shows an incoming challenge and lets the player
 * accept or reject it. Start reads the MenuGameItem passed through InitArgs for this type, then
 * shows the challenger name and the challenge's expansions. Each button plays a click, posts the
 * challenge id through its configured call using PerformNetworkScript and switches to
 * PerformNetworkScreen. Both handlers ignore the response and return "b:2".
 */
using UnityEngine;
using com.belvaro;
using Newtonsoft.Json.Linq;
using System.Collections;
using TMPro;

public class OnlineAcceptChallengeScreenUI : ScreenHelper {

	public TextMeshProUGUI challengerLabel;

	MenuGameItem mChallengeGame;

	public WwwCall acceptCall;

	public WwwCall rejectCall;

	public SelectedExpansionsScriptUI expansions;

	// Use this for initialization
	void Start ()
	{
		base.Start ();
		// "game" must hold a MenuGameItem. With any other value the cast gives null and the label
		// assignment throws.
		Hashtable args = InitArgs.Get (typeof(OnlineAcceptChallengeScreenUI));
		this.mChallengeGame = args ["game"] as MenuGameItem;
		this.challengerLabel.text = this.mChallengeGame.p1;

		this.expansions.ShowSelected (this.mChallengeGame.Expansions);
	}	

	public void AcceptChallenge()
	{
		SoundEffectsController.Instance.PlayEffect (SoundEffectName.Click, true);

		WwwCall call = this.acceptCall;

		WWWForm form = new WWWForm ();
		form.AddField ("challengeid", this.mChallengeGame.GameId);
		form.AddField ("playerdata", "playerdata");

		// Generate builds the request from the form's encoded bytes, so the challenge id must be
		// added before this line.
		WwwRun run = new WwwRun (call.Generate (form.data, null));

		PerformNetworkScript.Init ("Accept Challenge", "Accepting....", run, call, delegate(PerformNetworkScript script, Newtonsoft.Json.Linq.JObject wtext) {
			return "b:2";
		});

		this.LoadMenu ("PerformNetworkScreen");
	}

	public void RejectChallenge()
	{
		SoundEffectsController.Instance.PlayEffect (SoundEffectName.Click, true);

		WwwCall call = this.rejectCall;

		WWWForm form = new WWWForm ();
		form.AddField ("challengeid", this.mChallengeGame.GameId);
		form.AddField ("playerdata", "playerdata");

		WwwRun run = new WwwRun (call.Generate (form.data, null));

		// The handler is prepared before LoadMenu, so PerformNetworkScreen opens with the request
		// already set up.
		PerformNetworkScript.Init ("Reject Challenge", "Rejecting...", run, call, delegate(PerformNetworkScript script, Newtonsoft.Json.Linq.JObject wtext) {
			return "b:2";
		});

		this.LoadMenu ("PerformNetworkScreen");
	}

}
