/*
 * Links the running Steam user to an existing account by posting the Steam ID with the username
 * and password from the form fields to Steam/Link; ConnectionComplete handles the reply. It also
 * opens the account-creation screen or the reset-password page.
 */
using UnityEngine;

public class SteamLinkScript : StartMenuScreen {

    public GuiTextField LoginField;
    public GuiPasswordField PasswordField;

	public void Start () {
		base.Start();
	}
	
    public void PerformLogin()
    {
        // Only the login name is saved to prefs; the password field is not.
        LoginField.SavePrefs();
        Login(LoginField.text, PasswordField.text);
    }

    public void Login(string login, string pwd)
    {
		var steamId = Steamworks.SteamUser.GetSteamID().ToString();

		string url = OnlineInfoManager.NEWSERV_CONNECT_STRING + "/Steam/Link";
		WWWForm form = new WWWForm();
		form.AddField("insteamid", steamId);
		form.AddField("username", LoginField.text);
		form.AddField("password", PasswordField.text);
		WWW www = new WWW(url, form);
		PerformNetworkScript.Init(
			"Link Steam Account",
			"Linking...",
			www,
			(script, wtext) =>
			{
				return ConnectionComplete(script, wtext);
			},
			false);
		LoadMenu("PerformNetworkScreen");
    }

    public void CreateAccount()
    {
        LoadMenu("CreateAccountScreen");
    }

    public void ForgotPassword()
    {
        UnityEngine.Application.OpenURL(OnlineInfoManager.Instance.GetResetPasswordUrl());
    }

}
