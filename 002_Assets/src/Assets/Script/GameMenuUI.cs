/*
 * Runs the in-game menu overlay. ShowMenu opens it only when the app UI has an event handler,
 * filling the turn and main labels and the expansion list from that handler's BattleInfo. In
 * online games it also shows opponent details. Each time the menu opens it starts a web request
 * keyed by the current game id, unless one is still running, and shows the last received text or a
 * placeholder meanwhile. SetMenuButtons controls which action buttons appear; leave, log and close
 * each play a click sound.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System;
using com.belvaro;

public class GameMenuUI : MonoBehaviour
{
	public AppUi Ui;
	public Text TurnLabel;
	public Text MainLabel;
	public Text OnlineLabel;
	public SelectedExpansionsScriptUI expansions;
	public GameObject LeaveButton;
	public GameObject LogButton;
	public GameObject ConcedeButton;
	public GameObject ui;
	public WwwCall getProfileCall;
	private WwwRun getProfile;
	private bool mHasFetched;
	private string mOppInfo;

	public GameLogScript LogScript;

	/// <summary>
	/// Returns the first active GameMenuUI in the scene, or null if there is none.
	/// </summary>
	public static GameMenuUI Find() {
		return (GameMenuUI) FindObjectOfType(typeof(GameMenuUI));
	}

	public void SetMenuButtons(bool leaveButton, bool logButton, bool concedeButton)
	{
		this.LeaveButton.SetActive (leaveButton);
		this.LogButton.SetActive (logButton);
		this.ConcedeButton.SetActive (concedeButton);
	}

	public void LeaveGame ()
	{
		SoundEffectsController.Instance.PlayEffect(SoundEffectName.Click, true);
		this.Ui.BackToMainMenu ();
	}

	public void ShowGameLog()
	{
		SoundEffectsController.Instance.PlayEffect(SoundEffectName.Click, true);
		LogScript.Show();
		CloseMenu ();
	}

	public void CloseMenu ()
	{
		SoundEffectsController.Instance.PlayEffect(SoundEffectName.Click, true);
		this.ui.SetActive (false);
	}

	public void ShowMenu ()
	{
		if (this.Ui.mEventHandler == null) {
			return;
		}

		SoundEffectsController.Instance.PlayEffect(SoundEffectName.Click, true);
		this.ui.SetActive (true);
		BattleInfo battle = this.Ui.mEventHandler.GetBattleInfo (this.Ui);
		this.TurnLabel.text = battle.TurnLabel;
		this.MainLabel.text = battle.MainLabel;
		// The expansion list is hidden for missions and for battles that carry no expansions.
		if (battle.Expansions != null && !battle.isMission) {
			expansions.ShowSelected (battle.Expansions);
			expansions.gameObject.SetActive(true);
		} else {
			expansions.gameObject.SetActive(false);
		}
		// The online label is hidden first; GetUserInfo turns it back on only for online games.
		this.OnlineLabel.gameObject.SetActive (false);
		GetUserInfo ();
	}

	void GetUserInfo()
	{
		if (this.Ui.IsOnline) {
			this.OnlineLabel.gameObject.SetActive (true);
			// The cached opponent text from an earlier response is shown at once, and the
			// placeholder only before any success.
			if (mOppInfo != null) {
				this.OnlineLabel.text = mOppInfo;
			} else {
				this.OnlineLabel.text = "Fetching Details...";
			}

			// A non-null getProfile means a request is still in flight, so no second one is
			// started.
			if (getProfile != null)
				return;

			mHasFetched = true;

			Dictionary<string, string> parameters = new Dictionary<string, string> ();
			parameters.Add ("gameid", NetworkBattleBoard.Instance.GetGameId().ToString());
			this.getProfile = new WwwRun (this.getProfileCall.Generate (parameters, null));
			StartCoroutine (DoGetProfile ());
		}
	}

	/// <summary>
	/// Waits for the web call, then expects JSON whose "result" is "ok" with an "opponentdetails"
	/// value, or "err" with a "message". Every path ends with getProfile cleared, so the next
	/// ShowMenu can request again.
	/// </summary>
	IEnumerator DoGetProfile() {
		yield return this.getProfileCall.RunWww (this.getProfile);

		string errorMessage = "Error: ";

		if (this.getProfile.IsGood) {
			JObject jsonResult = null;
			// Malformed JSON is logged and leaves jsonResult null, which skips straight to
			// clearing the request.
			try {
				jsonResult = JsonConvert.DeserializeObject<JObject> (this.getProfile.Text);
			} catch (JsonException ex) {
				QualeniaLogger.Log (string.Format ("[Fetch profile] {0}", errorMessage + ex.Message));
			}
			Debug.Log (jsonResult);
			if (jsonResult != null && jsonResult ["result"] != null) {
				// ToLower makes the match case-insensitive, so "OK" and "ok" are both accepted.
				if (jsonResult ["result"].ToString ().ToLower () == "ok") {
					try {
						// A missing "opponentdetails" key gives a null token, whose ToString
						// throws; the catch below logs it and keeps the old text.
						mOppInfo = jsonResult ["opponentdetails"].ToString ();
						this.OnlineLabel.text = mOppInfo;
					} catch (Exception ex) {
						QualeniaLogger.LogError (string.Format (
							"Exception: {0}, {1}", ex.Message, ex.StackTrace));
						QualeniaLogger.LogError (string.Format (
							"Error parsing server response: {0}", jsonResult));
					}
					mHasFetched = true;
					getProfile = null;
					// Leaves early because the request state was already cleared just above.
					yield break;
				} else if (jsonResult ["result"].ToString ().ToLower () == "err") {
					errorMessage += jsonResult ["message"];
					QualeniaLogger.Log (string.Format ("[Fetch profile] {0}", errorMessage));
				}
			}
		} else {
			QualeniaLogger.Log (string.Format ("[Fetch profile] {0}", errorMessage + this.getProfile.TextOrError));
		}
		getProfile = null;
	}
	
}
