/*
 * Shows the rate-it popup on start once `RateItTracker` reports its threshold reached. The three
 * buttons all close the popup and reset the counter. "No thanks" and "Rate now" disable future
 * popups, and "Maybe later" raises the threshold. "Rate now" also opens the store page for the
 * current platform.
 */
using System;
using com.belvaro;
using UnityEngine;

public class RateItPopupController : MonoBehaviour
{
    public GameObject popup;

    public void Start()
    {
        TryIncrementCounter();

        if (RateItTracker.Instance.ThresholdReached())
        {
            ShowPopup();
        }
    }

    public void ShowPopup()
    {
        popup.SetActive(true);
    }

    public void ClosePopup()
    {
        popup.SetActive(false);
    }

    public void NoThanksClick()
    {
        ClosePopup();
        // A threshold of -1 makes `ThresholdReached` false and stops `Init` from counting on later
        // launches.
        RateItTracker.Instance.SetThreshold(-1);
        RateItTracker.Instance.ResetCounter();
    }

    public void MaybeLaterClick()
    {
        ClosePopup();
        // Moves the threshold from 3 to 9 or from 9 to 30 and restarts the count at 0. With 9, the
        // popup returns after nine more counted launches.
        RateItTracker.Instance.SetNewThreshold();
        RateItTracker.Instance.ResetCounter();
    }

    public void RateItNowClick()
    {
        ClosePopup();
        RateItTracker.Instance.SetThreshold(-1);
        RateItTracker.Instance.ResetCounter();

        OpenRateItUrl();
    }

    /// <summary>
    /// Android and iOS get their store pages, and any other platform gets the Steam page.
    /// </summary>
    private void OpenRateItUrl()
    {
        if (PlatformSpecificObject.IsAndroidPlatform)
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=ANDROID_APP_ID");
        }
        else if (PlatformSpecificObject.IsIosPlatform)
        {
            Application.OpenURL("https://itunes.apple.com/us/app/star-realms/idIOS_APP_ID?mt=8");
        }
        else
        {
            Application.OpenURL("https://store.steampowered.com/app/STEAM_APP_ID/Star_Realms/");
        }
    }

    /// <summary>
    /// Touching `Instance` first runs `Init`, which (outside dev builds, with the popup enabled)
    /// increments and stamps the current time. The check below therefore fails on the first call in
    /// a process and adds a count only when this runs again at least a day after the last
    /// increment.
    /// </summary>
    public void TryIncrementCounter()
    {
        if (RateItTracker.Instance.GetLastIncrementedTime().AddDays(1) <= DateTime.Now)
        {
            RateItTracker.Instance.IncrementCounter();
        }
    }

    public void ShowCounterCurrent()
    {
        QualeniaLogger.Log("Rate It Counter currently at: " + RateItTracker.Instance.GetCounterValue());
    }

    public void ShowCounterThreshold()
    {
        QualeniaLogger.Log("Rate It Counter threshold set to: " + RateItTracker.Instance.popupThreshold);
    }
}
