/*
 * Collects account details, validates them locally, then hands the registration request to
 * PerformNetworkScript and opens its screen. The static Init must run before this screen is used,
 * because it supplies the method, receipt and completion callback that PerformRegister, Register
 * and Login read. A player who is already logged in gets a purchase registration instead of a new
 * account. On success the main package is marked as purchased, an analytics transaction is
 * recorded, and the callback runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using com.belvaro;

public class OnlineRegisterScript : StartMenuScreen {
    public GuiTextField EmailField;
    public GuiTextField ConfirmEmailField;
    public GuiPasswordField PasswordField;
    public GuiTextField NameField;

    /// <summary>
    /// These are static so the values set by Init are still available when the screen instance is
    /// created. Every instance shares them.
    /// </summary>
    static RegisterMethod RegistrationMethod;
    static string RegistrationReceipt;
    static System.Action RegCompleteDelegate;

    

    public static void Init(RegisterMethod method, string receipt, System.Action dlg)
    {
        RegistrationMethod = method;
        RegistrationReceipt = receipt;
        RegCompleteDelegate = dlg;
    }

    /// <summary>
    /// Checks run in order: trimmed name length from 3 to 12, a non-empty password (not trimmed),
    /// then matching emails. For example, "  ab " trims to length 2 and is rejected. An empty email
    /// is sent as null.
    /// </summary>
    public void PerformRegister()
    {
        var email = EmailField.text.Trim();
        var confirmemail = ConfirmEmailField.text.Trim();
        var playername = NameField.text.Trim();

        if (playername.Length < 3)
        {
            MsgBoxScript.Show("In-game Name must be at least 3 characters.");
            return;
        }
        if (playername.Length > 12)
        {
            MsgBoxScript.Show("In-game Name must be no more than 12 characters.");
            return;
        }
        var password = PasswordField.text;
        if (password.Length == 0)
        {
            MsgBoxScript.Show("Password is required.");
            return;
        }
        if (email != confirmemail)
        {
            MsgBoxScript.Show("Email addresses do not match.");
            return;
        }
        if (email.Length == 0)
        {
            email = null;
        }
        // Field values are saved to preferences only after every check has passed.
        EmailField.SavePrefs();
        ConfirmEmailField.SavePrefs();
        NameField.SavePrefs();
        PasswordField.SavePrefs();
        Register(playername, password, email, RegistrationMethod, RegistrationReceipt);
    }
    
    /// <summary>
    /// The completion handler returns initReturn, which defaults to "b:3".
    /// </summary>
    public void Register(string name, string pwd, string email, RegisterMethod method, string receipt, string initReturn = "b:3")
    {
        var devInfo = AppUtils.DeviceInfo;
        QualeniaLogger.Log(devInfo);
        // A logged-in player gets the purchase request, which ignores name, pwd and email.
        UnityEngine.WWW result = OnlineInfoManager.Instance.IsLoggedIn ? OnlineInfoManager.Instance.getRegisterPurchaseWww("expansion", method, receipt) : OnlineInfoManager.Instance.getRegisterWww(name, pwd, email, method, receipt) ;

        PerformNetworkScript.Init("Registration", "Registering...", result, new NetworkCompletionHandler((script, wtext) =>
        {
            Registration.Instance.SetPurchased(PackageNames.MainPackage, true);
            Analytics.Transaction("mainexpansion", 4.99m, "USD");
            if (RegCompleteDelegate != null)
            {
                RegCompleteDelegate();
            }
            return initReturn;
        }), true);
        // In Unity a destroyed component compares equal to null. In that case the method falls
        // back to any ScreenHelper in the scene, then to any StartMenuScreen. If neither exists,
        // no screen is loaded.
        if (this != null)
        {
            LoadMenu("PerformNetworkScreen");
        }
        else
        {
            var screenHelper = (ScreenHelper)FindObjectOfType(typeof(ScreenHelper));
            if (screenHelper != null)
            {
                screenHelper.LoadMenu("PerformNetworkScreen");
            }
            else
            {
                var startMenuScreen = (StartMenuScreen)FindObjectOfType(typeof(StartMenuScreen));
                if (startMenuScreen != null)
                {
                    startMenuScreen.LoadMenu("PerformNetworkScreen");
                }
            }
        }
    }

    /// <summary>
    /// After the message box is dismissed, two screens are popped.
    /// </summary>
    public void Later()
    {
        MsgBoxScript.Show("You will need to create an account to play online and make other purchases. To resume, go to Play Online and press Get An Account.", delegate() {
            Bridge.navManager.PopScreen(2);
        });
    }

    /// <summary>
    /// Passes the stored method and receipt so the login screen can complete registration after the
    /// player logs in.
    /// </summary>
    public void Login()
    {
        OnlineLoginScript.registerOnLogin = true;
        OnlineLoginScript.method = RegistrationMethod;
        OnlineLoginScript.receipt = RegistrationReceipt;
        Bridge.navManager.PushScreen("OnlineLoginScreen");

    }

    /// <summary>
    /// The empty override makes the back action do nothing on this screen.
    /// </summary>
    public override void GoBack()
    {
        
    }
}
