/*
 * Checks the registration form and posts it to the server's Steam/CreateAccount endpoint. Checks
 * run in order: name length, password, email, then email match, and the first failure shows a
 * message and stops. Only a form that passes saves its fields and goes to the network screen,
 * whose response ConnectionComplete handles.
 */
using UnityEngine;

public class CreateAccountScript : StartMenuScreen {

    public GuiTextField EmailField;
    public GuiTextField ConfirmEmailField;

    public GuiPasswordField PasswordField;

    public GuiTextField NameField;

    public void PerformRegister()
    {
        string email = EmailField.text.Trim();
        string emailConfirm = ConfirmEmailField.text.Trim();

        string ign = NameField.text.Trim();
        // Length is taken after trimming, so "  ab " counts as 2 and is rejected; 3 to 12
        // characters pass.
        if(ign.Length<3)
        {
            MsgBoxScript.Show("In-game Name must be at least 3 characters.");
            return;
        }
        else if (ign.Length > 12)
        {
            MsgBoxScript.Show("In-game Name must be no more than 12 characters.");
            return;
        }

        // The password is not trimmed, so a password made only of spaces passes.
        string pw = PasswordField.text;
        if(pw.Length == 0)
        {
            MsgBoxScript.Show("Password is required.");
            return;
        }

        if(email.Trim().Length == 0)
        {
            MsgBoxScript.Show("Email is required");
            return;
        }

        // Compared exactly after trimming, so a difference in letter case fails.
        if(email!=emailConfirm)
        {
            MsgBoxScript.Show("Email addresses do not match.");
            return;
        }

        EmailField.SavePrefs();
        ConfirmEmailField.SavePrefs();
        NameField.SavePrefs();
        PasswordField.SavePrefs();

        string url = OnlineInfoManager.NEWSERV_CONNECT_STRING + "/Steam/CreateAccount";
        WWWForm form = new WWWForm();
        form.AddField("Username", ign);
        form.AddField("Password", pw);
        form.AddField("Email", email);

        
        WWW req = new WWW(url,form);

        PerformNetworkScript.Init(
            "Create Account",
            "Creating Account...",
            req,
            (script, wtext) =>
            {
                return ConnectionComplete(script, wtext);
            },
            true);
        LoadMenu("PerformNetworkScreen");
    }
}
