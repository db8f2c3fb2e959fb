/*
 * Holds the logged-in session and builds the account and purchase requests sent to the configured
 * server. ReadLogin reads a login reply, either when called directly or from WatchLogin, which the
 * login requests start. A successful login fills the name and the two tokens and fires OnLogin;
 * Logout clears them and fires OnLogout. Most request methods post a form and return the WWW for
 * the caller to wait on, while a few post and ignore the reply. The instance is found in the scene
 * or created, and it survives scene loads.
 */
using System.Collections;
using System.Collections.Generic;
using com.belvaro;
using Newtonsoft.Json.Linq;
using qualenia.Functional;
using UnityEngine;
using UnityEngine.Events;

// The player's online account: the session the server hands out at login, and the calls made with it.
public class OnlineInfoManager : MonoBehaviour
{
    static OnlineInfoManager sInstance;

    // the server as the player picked it in the debug menu
    public static Option<string> ServerOverride;

    public WwwCallSettings settings;

    public string PlayerName;
    public string Token;
    public string SecondaryToken;
    public UserProfile PlayerProfile;
    public PrefBackedVar PlayerAvatar = new PrefBackedVar("online.avatar", "Scout");

    public UnityEvent OnLogin = new UnityEvent();
    public UnityEvent OnLogout = new UnityEvent();

    public static OnlineInfoManager Instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = FindObjectOfType<OnlineInfoManager>();
            }
            // The loaded scenes are searched first; only when no instance exists is a new object
            // made, and its Awake keeps it across scene loads.
            if (sInstance == null)
            {
                var go = new GameObject("OnlineInfoManager");
                sInstance = go.AddComponent<OnlineInfoManager>();
            }
            return sInstance;
        }
    }

    public static string NEWSERV_CONNECT_STRING
    {
        // Goes through Instance, so reading it creates the manager if none exists yet.
        get { return Instance.settings.GetServerUrl(); }
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public bool IsLoggedIn
    {
        // Being logged in is judged by token2 alone; Token and PlayerName are not checked.
        get { return !string.IsNullOrEmpty(SecondaryToken); }
    }

    // the login reply: {"PlayerLogin":"ok","name","token1","token2"}; false when refused
    public bool ReadLogin(string text)
    {
        JObject obj;
        try
        {
            obj = JObject.Parse(text);
        }
        catch
        {
            // Any parse failure counts as a refusal, and the current session is left as it was.
            return false;
        }
        // The login key must be present and equal "ok"; no session field changes before this
        // passes.
        if (obj["PlayerLogin"] == null || obj["PlayerLogin"].Value<string>() != "ok")
        {
            return false;
        }
        PlayerName = obj.Value<string>("name");
        Token = obj.Value<string>("token1");
        SecondaryToken = obj.Value<string>("token2");
        PlayerProfile = new UserProfile(null);
        // OnLogin fires only after every session field is set, so listeners can read them.
        OnLogin.Invoke();
        return true;
    }

    IEnumerator WatchLogin(WWW www)
    {
        yield return www;
        // Only a transport error is skipped; a refused login is still read, and the false it
        // returns is ignored here.
        if (string.IsNullOrEmpty(www.error))
        {
            ReadLogin(www.text);
        }
    }

    public void Logout()
    {
        if (IsLoggedIn)
        {
            // Posted only while token2 is held, and before the fields are cleared; local state is
            // cleared and OnLogout fires either way.
            Post("/account/logout");
        }
        PlayerName = null;
        Token = null;
        SecondaryToken = null;
        PlayerProfile = null;
        OnLogout.Invoke();
    }

    WWW Post(string endpoint, params KeyValuePair<string, string>[] fields)
    {
        // The server URL is read on every call, so a changed server applies to the next request.
        return settings.Post(settings.GetServerUrl() + endpoint, fields);
    }

    static KeyValuePair<string, string> F(string key, string value)
    {
        // A null value is sent as an empty string, so every field built here is present in the
        // form.
        return new KeyValuePair<string, string>(key, value ?? string.Empty);
    }

    public WWW getLoginWww(string login, string pwd)
    {
        var www = Post("/account/login", F("name", login), F("password", pwd));
        // The caller gets the same WWW to wait on, while the coroutine reads the reply into the
        // session on its own.
        StartCoroutine(WatchLogin(www));
        return www;
    }

    public WWW getLoginAndRedeemWww(string login, string pwd, string purchase, RegisterMethod method, string receipt)
    {
        var www = Post("/account/login", F("name", login), F("password", pwd), F("purchase", purchase), F("method", method.ToString()), F("receipt", receipt));
        StartCoroutine(WatchLogin(www));
        return www;
    }

    public WWW getRegisterWww(string name, string pwd, string email, RegisterMethod method, string receipt)
    {
        // Registering does not start WatchLogin, so its reply is not read into the session here.
        return Post("/account/register", F("name", name), F("password", pwd), F("email", email), F("method", method.ToString()), F("receipt", receipt));
    }

    public WWW getRegisterPurchaseWww(string purchase, RegisterMethod method, string receipt)
    {
        return Post("/purchase/register", F("purchase", purchase), F("method", method.ToString()), F("receipt", receipt));
    }

    public WWW getCodeValidationWww(string code, string purchase)
    {
        return Post("/purchase/validatecode", F("code", code), F("purchase", purchase));
    }

    public WWW getChangePasswordWww(string newPassword)
    {
        return Post("/account/changepassword", F("newpassword", newPassword));
    }

    public WWW getActivateDeviceWww()
    {
        return Post("/purchase/activatedevice", F("deviceinfo", AppUtils.DeviceInfo));
    }

    public WWW getSubmitTermsWww(bool news)
    {
        // The news choice is sent as "1" or "0".
        return Post("/account/acceptterms", F("news", news ? "1" : "0"));
    }

    public WWW GetSteamSyncDlc()
    {
        // Reads the Steam ID from Steamworks at call time and sends it as a decimal string.
        return Post("/Steam/SyncDlc", F("insteamid", Steamworks.SteamUser.GetSteamID().ToString()));
    }

    public WWW FetchSyncData()
    {
        return Post("/account/syncdata");
    }

    public WWW PushSyncedData(string data)
    {
        return Post("/account/syncdata/push", F("data", data));
    }

    public string GetResetPasswordUrl()
    {
        // Only builds a URL for the caller to open; nothing is posted.
        return settings.GetServerUrl() + "/account/resetpassword";
    }

    public string getManageAccountUrl()
    {
        return settings.GetServerUrl() + "/account/manage";
    }

    // the server awards the avatars the player's record has earned
    public void AwardAvatars()
    {
        if (IsLoggedIn)
        {
            // The reply is discarded, and nothing here waits for it.
            Post("/account/awardavatars");
        }
    }

    public void UnacquireAvatar(string avatar)
    {
        if (IsLoggedIn)
        {
            Post("/account/unacquireavatar", F("avatarname", avatar));
        }
    }

    /// <summary>
    /// Starts empty, so GetCosmetics never returns null before anything is cached.
    /// </summary>
    SpecialEffect[] mCosmetics = new SpecialEffect[0];

    // the cosmetics the player owns, as the last online game listed them: none before
    public SpecialEffect[] GetCosmetics()
    {
        return mCosmetics;
    }

    public void CacheCosmetics(SpecialEffect[] cosmetics)
    {
        // A null argument becomes an empty array, which keeps that rule.
        mCosmetics = cosmetics ?? new SpecialEffect[0];
    }
}
