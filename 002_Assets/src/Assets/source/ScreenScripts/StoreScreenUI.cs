/*
 * Runs the store screen. Buying credits is disabled until the main package is owned and requires
 * being logged in. Restoring purchases runs a network call through `PerformNetworkScript` when
 * logged in, and shows instructions otherwise. The static `prevScreen` is set by the screens that
 * send users to buy pages.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoreScreenUI : ScreenHelper
{
    public MessageBoxInputPopup messagePopup;
    public WwwCall getPurchasesCall;
    /// <summary>
    /// Static so that other screens can set the source before calling `RecordPrevScreen`, which
    /// reads it.
    /// </summary>
    public static string prevScreen;
    
    public GameObject creditsLockDescription;
    public Button buyCreditsButton;
    public GameObject loginPrompt;

    public void Start()
    {
        base.Start();

        // Without the main package, the lock description shows and the credits button is disabled.
        // The two are driven by the same check.
        creditsLockDescription.SetActive(!Registration.Instance.IsPurchase(PackageNames.MainPackage));
        buyCreditsButton.interactable = Registration.Instance.IsPurchase(PackageNames.MainPackage);
    }

    public void GoToCreditsScreen()
    {
        if (OnlineInfoManager.Instance.IsLoggedIn)
        {
            Bridge.navManager.PushScreen("BuyCreditsScreen");
        }
        else
        {
            ShowLoginPrompt();
        }
    }

    public void ShowLoginPrompt()
    {
        loginPrompt.SetActive(true);
    }

    public void HideLoginPrompt()
    {
        loginPrompt.SetActive(false);
    }

    /// <summary>
    /// Reads the static `prevScreen`, so callers assign it first, as the store buttons and chapter
    /// screen do.
    /// </summary>
    public static void RecordPrevScreen(PackageNames expansion, bool madePurchase)
    {
        var attributes = new Dictionary<string, string>();
        attributes.Add("expansion", expansion.ToString());
        attributes.Add("source", prevScreen);
        var metrics = new Dictionary<string, float>();
        metrics.Add("click", 1);
    }

    public void RestorePurchases()
    {
        if (OnlineInfoManager.Instance.IsLoggedIn)
        {
            var restoreRun = new WwwRun(getPurchasesCall.Generate());
            // The result callback returns `b:2` whatever the response text is, matching the online
            // start screen.
            PerformNetworkScript.Init("User profile", "Restoring purchases...", restoreRun, getPurchasesCall,
                (script, wtext) => "b:2");

            LoadMenu("PerformNetworkScreen");
        }
        else
        {
            MsgBoxScript.Show("To restore purchases from your other devices, log in from Play Online, then select User Profile and then Restore Purchases.");
        }
    }
}
