/*
 * Changes the account password once the two fields match and are not empty, then runs the request
 * through PerformNetworkScript and opens its screen.
 */
using com.belvaro;
using UnityEngine;

public class OnlineChangePasswordScript : StartMenuScreen { 
	
	public GuiPasswordField newPasswordField;
	public GuiPasswordField confirmField;

	public void DoChangePassword()
	{
		if (newPasswordField.text != confirmField.text)
		{
			MsgBoxScript.Show("Passwords do not match.");
			return;
		}

		// The match check runs first, so two empty fields pass it and get here. The method then
		// returns without any message.
		if (newPasswordField.text.Length == 0)
		{
			return;
		}

		WWW www = OnlineInfoManager.Instance.getChangePasswordWww(newPasswordField.text);
		PerformNetworkScript.Init ("Change Password", "Changing Password...", www, delegate(PerformNetworkScript script, string txt) {
			return "m:Password Changed.";
		});
		LoadMenu("PerformNetworkScreen");
	}

}
