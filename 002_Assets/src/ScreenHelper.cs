/*
 * Serves as the base MonoBehaviour for menu screens. It reaches the navigation manager through a
 * NavManagerBridge component on the same GameObject, and pressing Escape calls the virtual GoBack,
 * which RaidWaitScreenUI overrides. It also parses text console commands that change tokens, level
 * completion, purchases and achievements, and runs the two-step campaign sync.
 */
using UnityEngine;

using System;
using System.Collections;

using com.belvaro;

public class ScreenHelper : MonoBehaviour
{
    public float fadeTime = 0.2f;
    /// <summary>
    /// While false, Update ignores the Escape key.
    /// </summary>
    public bool ControlEnabled = true;

    /// <summary>
    /// Matching ignores case; unknown or null names yield PackageNames.None instead of throwing.
    /// </summary>
    private PackageNames ParsePackage(string s)
    {
        try
        {
            return (PackageNames)Enum.Parse(typeof(PackageNames), s, true);
        }
        catch
        {
            return PackageNames.None;
        }
    }
    
	// Use this for initialization
	public virtual void Start()
    {
    }

    /// <summary>
    /// The first space-separated word picks the command, and arguments are read by position, so too
    /// few words throws IndexOutOfRangeException. Unknown commands do nothing.
    /// </summary>
    public void ConsoleInput(string s)
    {
        com.belvaro.QualeniaLogger.Log("Handling Input " + s);
        string[] parms = s.Split(' ');
        if (parms[0] == "token")
        {
            // Expects "token <name> <token>": the name comes before the token.
            OnlineInfoManager.Instance.Token = parms[2];
            OnlineInfoManager.Instance.PlayerName = parms[1];
        }
        else if (parms[0] == "completelevel")
        {
            LevelManager.Instance.MarkComplete(parms[1]);
        }
        else if (parms[0] == "uncompletelevel")
        {
            LevelManager.MarkIncomplete(parms[1]);
        }
        else if (parms[0] == "exp")
        {
            Registration.Instance.SetPurchased(
                ParsePackage(parms[1]), true);
        }
        else if (parms[0] == "allexp")
        {
            QualeniaLogger.Log("Unlocking allexp");
            foreach (var i in Enum.GetValues(typeof(PackageNames)))
            {
                Registration.Instance.SetPurchased((PackageNames)i, true);
            }
        }
        else if (parms[0] == "unallexp")
        {
            foreach (var i in Enum.GetValues(typeof(PackageNames)))
            {
                Registration.Instance.SetPurchased((PackageNames)i, false);
            }
        }
        else if (parms[0] == "earngambit")
        {
            // Takes the rest of the line, so card names may contain spaces, e.g. "earngambit Red
            // Queen" gives "Red Queen".
            var card = s.Substring("earngambit".Length).Trim();
            LevelManager.Instance.EarnGambit(card, 1);
        }
        else if (parms[0] == "unearngambit")
        {
            var card = s.Substring("unearngambit".Length).Trim();
            LevelManager.Instance.UnearnGambit(card);
        }
        else if (parms[0] == "setAchievement")
        {
            string key = parms[1];
            string val = parms[2];
            // The key gets an "_achievement" suffix and is saved at once.
            DataManager.Instance.SetData(key + "_achievement", val);
            DataManager.Instance.SaveData();
        }
        else if (parms[0] == "ClearSecondaryToken")
        {
            OnlineInfoManager.Instance.SecondaryToken = null;
        }
    }

    public void FadeOut()
    {
        GuiElementFader.FadeOutAndDestroy(gameObject, fadeTime);
    }

    public NavManagerBridge Bridge
    {
        // Looked up on every access, so it is null if the component is absent.
        get { return gameObject.GetComponent<NavManagerBridge>(); }
    }

    public void LoadMenu(string script)
    {
        SoundEffectsController.Instance.PlayEffect(SoundEffectName.Click, true);
        Bridge.navManager.PushScreen(script);
    }

    public void LoadGameboard()
    {
        SoundEffectsController.Instance.PlayEffect(SoundEffectName.Click, true);
        Bridge.navManager.PushScreen("gameboard2");
    }

    public void Pop(int count = 1)
    {
        Bridge.navManager.PopScreen(count);
    }

    public void PopAndPush(string level)
    {
        Bridge.navManager.PopAndPushScreen(level, new Hashtable(), 1);
    }

    public void OpenUrl(string arg)
    {
        Application.OpenURL(arg);
    }

    public void Quit()
    {
        SoundEffectsController.Instance.PlayEffect(SoundEffectName.Click, true);
        Application.Quit();
    }

    public void ReadRules()
    {
        Application.OpenURL("http://game-rules.example/learn-to-play/");        
    }

    public virtual void GoBack()
    {
        // On Android with no screens stacked, back quits the app instead of popping.
        if ((Application.platform == RuntimePlatform.Android) && Bridge.navManager.ScreensInStack == 0)
        {
            Quit();
            return;
        }
        SoundEffectsController.Instance.PlayEffect(SoundEffectName.Click, true);
        Bridge.navManager.PopScreen();
    }

    public virtual void Update()
    {
        if ( Input.GetKeyDown(KeyCode.Escape) && ControlEnabled )
        {
            GoBack();
        }
    }

    public void LoadTutorial(string tutorial)
    {
        // The tutorial is set up before the gameboard screen is pushed.
        AppUi.StartTutorial(tutorial);
        LoadGameboard();

    }

    public void OnSyncGameData()
    {
        if (!OnlineInfoManager.Instance.IsLoggedIn)
        {
            MsgBoxScript.Show("To Sync from your other devices, log in from Play Online.");
            return;
        }

        var www = OnlineInfoManager.Instance.IsLoggedIn ? OnlineInfoManager.Instance.FetchSyncData() : null;
        var message = OnlineInfoManager.Instance.IsLoggedIn
            ? string.Format("Syncing completion status for {0}", OnlineInfoManager.Instance.PlayerName)
            : "Please login";
        // The first handler merges the fetched data and replaces the static Www and
        // CompletionHandler with the push request and a second handler. That second handler stores
        // the merged data and sets campaign_synced in PlayerPrefs.
        PerformNetworkScript.Init("Online Sync",
                                  message, www,
                                  new NetworkCompletionHandler((script, txt) =>
                                  {
                                      var mergedData = DataManager.Instance.ProcessFetchedData(txt);
                                      WWW pushed = OnlineInfoManager.Instance.PushSyncedData(mergedData);
                                      PerformNetworkScript.Www = pushed;
                                      PerformNetworkScript.CompletionHandler = new NetworkCompletionHandler((
                                          script2, txt2) =>
                                      {
                                          PlayerPrefs.SetString("SyncedData", mergedData);
                                          PlayerPrefs.SetInt("campaign_synced", 1);
                                          return "b:1";
                                      });
                                      return string.Empty;
                                  }), false);

        LoadMenu("PerformNetworkScreen");


    }
}
