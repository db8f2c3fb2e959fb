/*
 * Base class for menu screens. It wraps navigation through the attached bridge and sends Escape to
 * GoBack. It also holds a text console of debug commands, the login reply handler and the sync
 * flow.
 */
using System;
using System.Collections;
using UnityEngine;
using Newtonsoft.Json.Linq;
using com.belvaro;

public class StartMenuScreen : GuiElement {

	public float fadeTime = 0.2f;

	/// <summary>
	/// Matches case-insensitively; an unknown or empty name gives PackageNames.None instead of
	/// throwing.
	/// </summary>
	PackageNames ParsePackage(string s) {
		try {
			return (PackageNames)Enum.Parse(typeof(PackageNames), s, true);
		} catch {
			return PackageNames.None;
		}
	}

	public void Start() {	
	}

	public void ConsoleInput(string s) {
		QualeniaLogger.Log("Handling Input " + s);
		
		// Splits on single spaces, so commands need exactly one space between words, and a missing
		// argument throws an index error. For example, "token p1 t1" sets player name p1 and token
		// t1.
		string[] tokens = s.Split(new char[] {' '});
		if(tokens[0] == "token") {
			OnlineInfoManager.Instance.Token = tokens[2];
			OnlineInfoManager.Instance.PlayerName = tokens[1];
		}
		else if(tokens[0] == "completelevel") {
			LevelManager.Instance.MarkComplete(tokens[1]);
		}
		else if(tokens[0] == "uncompletelevel") {
			LevelManager.MarkIncomplete(tokens[1]);
		}
		else if(tokens[0] == "exp") {
			Registration.Instance.SetPurchased(ParsePackage(tokens[1]), true);
		}
		else if(tokens[0] == "allexp") {
            QualeniaLogger.Log("Unlocking allexp");
            foreach (var f in Enum.GetValues(typeof(PackageNames))) {
				Registration.Instance.SetPurchased((PackageNames)f, true);
			}
		}
		else if(tokens[0] == "unallexp") {
			foreach (var f in Enum.GetValues(typeof(PackageNames))) {
				Registration.Instance.SetPurchased((PackageNames)f, false);
			}
		}
		else if(tokens[0] == "earngambit") {
			// Skips the 10 characters of "earngambit" and trims, so gambit names may contain
			// spaces; "earngambit Big Win" gives "Big Win".
			string name = s.Substring(10).Trim();
			LevelManager.Instance.EarnGambit(name, 1);
		}
		else if(tokens[0] == "unearngambit") {
			// Skips the 12 characters of "unearngambit", the same way as earngambit.
			string name = s.Substring(12).Trim();
			LevelManager.Instance.UnearnGambit(name);
		} else if(tokens[0] == "setAchievement") {
			string gambit = tokens[1];
			string val = tokens[2];
			DataManager.Instance.SetData(gambit + "_achievement", val);
			DataManager.Instance.SaveData();
		} else if(tokens[0] == "ClearSecondaryToken") {
			OnlineInfoManager.Instance.SecondaryToken = null;
		}
	}

	// a login reply from the account server: keep the session and go on to the screen asked for; a Steam
	// user whose Steam account is linked to none goes to link one
	public string ConnectionComplete(PerformNetworkScript script, string wtext) {
		// The linking case is found by a raw text match on "linked":false; any other failed login
		// gets the not-accepted message.
		if (!OnlineInfoManager.Instance.ReadLogin(wtext)) {
			return wtext.Contains("\"linked\":false") ? "p:SteamLinkScreen" : "m:Login information was not accepted...";
		}
		return "pall:" + SteamLoginScript.pushScreen;
	}

	public void FadeOut() {
		GuiElementFader.FadeOutAndDestroy(this.gameObject, fadeTime);
	}
	
	// Helper functions

	public NavManagerBridge Bridge {
		// Looked up on every access, so the bridge must sit on this same GameObject.
		get {
			return gameObject.GetComponent<NavManagerBridge>();
		}
	}

	public void LoadMenu(string script) {
		Bridge.navManager.PushScreen(script);	
	}

	public void LoadGameboard() {
		Bridge.navManager.PushScreen("gameboard2");
	}

	public void Pop(int count = 1) {
		Bridge.navManager.PopScreen(count);
	}

	public void PopAndPush(string level, int count = 1) {
		Bridge.navManager.PopAndPushScreen(level, new System.Collections.Hashtable(), count);
	}

	public void OpenUrl(string arg) {
		Application.OpenURL(arg);
	}

	public void Quit() {
		Application.Quit();
	}

	public void ReadRules() {
		Application.OpenURL("http://game.example/learn-to-play/");
	}

	public virtual void GoBack() {
		SoundEffectsController.Instance.PlayEffect(SoundEffectName.Click,true);
		Bridge.navManager.PopScreen();	
	}

	public void Update() {
		// Goes back only while controls are enabled; subclasses can override GoBack.
		if(Input.GetKeyDown(KeyCode.Escape) && ControlEnabled) {	
			GoBack();			
		}
	}

	public void LoadTutorial(string tutorial) {
		AppUi.StartTutorial(tutorial);
		LoadGameboard();
	}

	public void OnSyncGameData() {
		if(!OnlineInfoManager.Instance.IsLoggedIn) {
			MsgBoxScript.Show("To Sync from your other devices, log in from Play Online.");
			return;
		}		
		WWW call = OnlineInfoManager.Instance.IsLoggedIn ? OnlineInfoManager.Instance.FetchSyncData() : null;		
		string title =  OnlineInfoManager.Instance.IsLoggedIn ? string.Format("Syncing completion status for {0}", OnlineInfoManager.Instance.PlayerName) : "Please login";
		// This handler merges the fetched text, then replaces the script's call and completion
		// handler with the upload call and a second handler. Only that second handler saves the
		// merged data and marks the campaign synced.
		PerformNetworkScript.Init("Online Sync", title, call, (script, txt) => {
			
			string mergedData = DataManager.Instance.ProcessFetchedData(txt);
			
			PerformNetworkScript.Www = OnlineInfoManager.Instance.PushSyncedData(mergedData);
			PerformNetworkScript.CompletionHandler = (script2, txt2) => {				
				PlayerPrefs.SetString("SyncedData", mergedData);
				PlayerPrefs.SetInt("campaign_synced", 1);
				return "b:1";
			};
					
			return string.Empty;
		}, false);
		LoadMenu("PerformNetworkScreen");
	}
}
