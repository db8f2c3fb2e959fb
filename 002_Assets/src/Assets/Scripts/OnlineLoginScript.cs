/*
 * Logs in with a name and password, and can redeem a purchase in the same request. The static
 * registerOnLogin, method and receipt fields choose which request Login builds and which way
 * BuyNow goes. Because they are static, they stay set across instances of the screen. The response
 * handler parses JSON and checks the PlayerLogin and RailsGamePurchase values, then shows a
 * message or returns "b:2". The screen can also open the password reset page or the store, and can
 * read the password from the touch keyboard.
 */
using System;
using com.belvaro;
using UnityEngine;
using System.Collections;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

public class OnlineLoginScript : StartMenuScreen 
{
	public GuiTextField LoginField;
	public GuiPasswordField PasswordField;
	public GuiButton passwordButton;
	public GuiButton getAcctBtn;

	private TouchScreenKeyboard keyboard;

	/// <summary>
	/// When true, Login sends the login-and-redeem request using method and receipt, and BuyNow
	/// goes back instead of opening the store.
	/// </summary>
	public static bool registerOnLogin = false;
	public static Action<string, string, string> registrationFunc;
	public static string loginText; //Login name if registering
	public static string passwordText; //Password (if registering)
	public static RegisterMethod method; //Method of registration
	public static string receipt; //receipt (if registering a game purchase)

	public EULAPopupGUIManager eula;

	// Use this for initialization
	public void Start ()
	{
		base.Start ();
	}

	public void PerformLogin()
	{
		LoginField.SavePrefs();
		Login(LoginField.text, PasswordField.text);
	}
	
	public void Login(string login, string pwd)
	{
		// Redeeming uses the fixed "expansion" type together with the static method and receipt.
		WWW www = registerOnLogin ?
			OnlineInfoManager.Instance.getLoginAndRedeemWww (login, pwd, "expansion", method, receipt) :
			OnlineInfoManager.Instance.getLoginWww (login, pwd);

		string title = registerOnLogin ? "Login And Register" : "Login";
		string txt = registerOnLogin ? "Logging In And Registering..." : "Logging In...";

		PerformNetworkScript.Init (title, txt, www, delegate(PerformNetworkScript script, string wtext) {
			JObject response = JObject.Parse(wtext);
			// A missing key skips the check. A response with neither key ends with "b:2".
			if (response ["PlayerLogin"] != null)
			{
				string data = response ["PlayerLogin"].Value<string>();
				// Any PlayerLogin value that starts with "error: " rejects the login. Otherwise
				// the login name is stored as CalamariRules.deviceId.
				if (data.StartsWith("error: "))
				{
					return "m:Login information was not accepted...";
				}
				else
				{
					CalamariRules.deviceId = login;
				}
			}
			if (response ["RailsGamePurchase"] != null)
			{
				if (response ["RailsGamePurchase"].Value<string>().StartsWith ("error:"))
				{
					// Substring(7) drops the 7 characters of "error: ". For "error:
					// {\"message\":\"Bad code\"}" the handler parses the JSON and returns "m:Bad
					// code".
					JObject error = JsonConvert.DeserializeObject<JObject>(response ["RailsGamePurchase"].Value<string>().Substring(7));
					string msg = error.Property("message").Value.Value<string>();
					return "m:" + msg;
				}
			}
			return "b:2";
		}, false);
		LoadMenu("PerformNetworkScreen");
	}

	public void ForgotPassword()
	{
		Application.OpenURL (OnlineInfoManager.Instance.GetResetPasswordUrl ());
	}
	
	public void BuyNow()
	{
		if (OnlineLoginScript.registerOnLogin)
		{
			GoBack();
		}
		else
		{
			// Records this screen and the main package so the store can return here.
			StoreScreenUI.prevScreen = "login";
			StoreScreenUI.RecordPrevScreen(PackageNames.MainPackage, false);
			LoadMenu ("BuyMainPackageScreen");
		}
	}

	public void OpenKeyboard()
	{
		keyboard = TouchScreenKeyboard.Open ("", TouchScreenKeyboardType.Default, false);
		StartCoroutine (CheckKeyboardInput ());
	}

	/// <summary>
	/// Checks once per frame until the keyboard reports done, then copies its text into the
	/// password field and stops.
	/// </summary>
	IEnumerator CheckKeyboardInput()
	{
		while (true)
		{
			if (keyboard.done)
			{
				PasswordField.text = keyboard.text;
				yield break;
			}
			yield return null;
		}
	}
}
