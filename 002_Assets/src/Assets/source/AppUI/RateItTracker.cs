/*
 * Keeps a lazily created singleton that counts launches toward a rate-it popup. The counter and
 * threshold live in PlayerPrefs, but the last-increment time is held only in memory. The first
 * access to `Instance` loads the threshold and counts once unless the popup is disabled.
 * `SetNewThreshold` steps the threshold from 3 to 9 to 30.
 */
using System;
using UnityEngine;

public class RateItTracker
{
    private static RateItTracker _Instance;

    /// <summary>
    /// Replaced by the stored `rateit.threshold` value in `Init`. A negative value disables both
    /// counting on creation and `ThresholdReached`.
    /// </summary>
    public int popupThreshold = 3; // -1 means do not show

    /// <summary>
    /// Static and not persisted, so it stays `DateTime.MinValue` until the first increment or reset
    /// in this process.
    /// </summary>
    static DateTime lastIncrementedTime { get; set; }

    public static RateItTracker Instance
    {
        get
        {
            if (_Instance == null)
            {
                Init();
            }

            return _Instance;
        }
    }

    private static void Init()
    {
        _Instance = new RateItTracker();
        _Instance.popupThreshold = PlayerPrefs.GetInt("rateit.threshold", _Instance.popupThreshold);

        // Creating the instance counts as one increment. For example, a stored threshold of 3 and
        // a counter of 2 give a counter of 3 right after first access.
        if (_Instance.popupThreshold >= 0)
        {
            _Instance.IncrementCounter();
        }
    }

    public int GetCounterValue()
    {
        return PlayerPrefs.GetInt("rateit.counter", 0);
    }

    public void IncrementCounter()
    {
        // Dev builds neither count nor update `lastIncrementedTime`.
        if (PlatformSpecificObject.IsDevBuild)
        {
            return;
        }

        PlayerPrefs.SetInt("rateit.counter", GetCounterValue() + 1);
        PlayerPrefs.Save();
        lastIncrementedTime = DateTime.Now;
    }

    public void ResetCounter()
    {
        PlayerPrefs.SetInt("rateit.counter", 0);
        PlayerPrefs.Save();
        lastIncrementedTime = DateTime.Now;
    }

    public void SetThreshold(int newValue)
    {
        popupThreshold = newValue;
        PlayerPrefs.SetInt("rateit.threshold", newValue);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Only 3 and 9 advance. Any other value, such as 30 or -1, is left as it is.
    /// </summary>
    public void SetNewThreshold()
    {
        switch (popupThreshold)
        {
            case 3:
                SetThreshold(9);
                break;
            case 9:
                SetThreshold(30);
                break;
        }
    }

    /// <summary>
    /// Reached when the count meets the threshold. With a threshold of 9, a counter of 9 returns
    /// true and a counter of 8 returns false.
    /// </summary>
    public bool ThresholdReached()
    {
        if ((popupThreshold < 0) || PlatformSpecificObject.IsDevBuild)
            return false;

        return (GetCounterValue() >= popupThreshold);
    }

    public DateTime GetLastIncrementedTime()
    {
        // Falls back to the current time when nothing was recorded, so a caller that adds a day
        // sees that day as not yet elapsed.
        return (lastIncrementedTime == DateTime.MinValue) ? DateTime.Now : lastIncrementedTime;
    }
}
