/*
 * Shows a countdown that glides toward the real time left instead of jumping. Each frame it
 * compares the seconds until mExpiryTime with the displayed value and closes any gap larger than
 * one second a fraction at a time. When time runs out it fires onTimeOverAction once and pins the
 * display at zero. The last-ten-seconds effects switch on or off from the whole displayed second.
 * SetTimer only moves the deadline.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BattleboardClock : MonoBehaviour
{
    public Text text;
    public float moveSpeed = 0.02f;

    public float mDisplaySecs;
    public float mExpiryTime;
    public Action onTimeOverAction;
    public GameObject fxForLastSeconds1;
    public GameObject fxForLastSeconds2;

    public void Update()
    {
        // Measured on the real-time clock, so changes to Time.timeScale do not stretch or pause
        // the countdown.
        float actualSecsLeft = mExpiryTime - Time.realtimeSinceStartup;

        float secDelta = actualSecsLeft - mDisplaySecs;

        if (actualSecsLeft <= 0)
        {
            if (onTimeOverAction != null)
            {
                onTimeOverAction();
                // Cleared after firing so the callback runs once per expiry; a new SetTimer does
                // not re-arm it unless a new action is assigned.
                onTimeOverAction = null;
            }

            if (fxForLastSeconds1 != null)
            {
                UpdateFXStatus(false);
            }

            mDisplaySecs = 0;
        }
        else if (Mathf.Abs(secDelta) <= 1)
        {
            // Within one second of the real value the display snaps to it, so normal ticking is
            // not smoothed.
            mDisplaySecs = actualSecsLeft;
        }
        else
        {
            // Eases by moveSpeed of the gap per frame; e.g. display 60, actual 30, gap -30 at 0.02
            // moves it to 59.4, so the rate depends on frame rate.
            mDisplaySecs += secDelta * moveSpeed;
        }

        // Truncates toward zero, so 9.9 seconds shows as 9.
        int displaySecs = (int)mDisplaySecs;

        // Effects run while the display reads 1 to 10; at 0 neither branch runs and the effects
        // keep their state, which the expiry branch has switched off.
        if (displaySecs <= 10 && displaySecs != 0 && fxForLastSeconds1 != null)
        {
            UpdateFXStatus(true);
        }
        else if (displaySecs > 10 && fxForLastSeconds1 != null)
        {
            UpdateFXStatus(false);
        }

        text.text = displaySecs.ToString();
    }

    private void OnDisable()
    {
        if (fxForLastSeconds1 != null)
        {
            UpdateFXStatus(false);
        }
    }

    /// <summary>
    /// Acts only when the first object's activeInHierarchy differs from the request, so per-frame
    /// calls do nothing once settled; the second object just follows the first and needs
    /// fxForLastSeconds1 to be non-null.
    /// </summary>
    private void UpdateFXStatus(bool status)
    {
        if (status && !fxForLastSeconds1.activeInHierarchy)
        {
            fxForLastSeconds1.SetActive(status);
            if (fxForLastSeconds2 != null )
            {
                fxForLastSeconds2.SetActive(status);
            }
        }

        if (!status && fxForLastSeconds1.activeInHierarchy)
        {
            fxForLastSeconds1.SetActive(status);
            if (fxForLastSeconds2 != null)
            {
                fxForLastSeconds2.SetActive(status);
            }
        }
    }

    public void SetTimer(float secs)
    {
        // mDisplaySecs is left alone, so the display eases from its current number toward the new
        // deadline.
        mExpiryTime = Time.realtimeSinceStartup + secs;
    }
}
