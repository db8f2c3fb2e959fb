/*
 * Base for the platform push clients. Start calls the subclass DeviceStart. LogIn runs
 * SubmitToken, which waits for a token, posts the last submitted token, the new one and the
 * platform name to registerDeviceCall, and remembers the new token on success. LogOut runs
 * UnregisterDevice, which on mobile platforms only posts the remembered token with an empty new
 * token.
 */
using com.belvaro;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base interface to create and authenticate push clients.
/// </summary>
public abstract class PushClient : MonoBehaviour
{
    public WwwCall registerDeviceCall;

    public abstract string submitPlatform { get; }
    public abstract string DeviceToken { get; }
    public abstract void DeviceStart();
    /// <summary>
    /// Stored in non-secure PlayerPrefs under the lower-cased key, so it survives restarts.
    /// </summary>
    private PrefString OldDeviceTokenPref = new PrefString("PushClient.OldDeviceToken");

    public virtual System.Collections.IEnumerator SubmitToken()
    {
        // Polls once per second; a subclass whose token never becomes non-empty keeps this
        // coroutine waiting.
        while (string.IsNullOrEmpty(DeviceToken))
        {
            yield return new WaitForSeconds(1.0F);
        }

        QualeniaLogger.Log("[SubmitToken] OldDeviceToken = " + OldDeviceTokenPref.StringValue + " | NewDeviceToken = " + DeviceToken + " | Platform = " + submitPlatform);
        // On the first submit no token is stored yet, so an empty old token is sent.
        string oldToken = OldDeviceTokenPref.StringValue == null ? string.Empty : OldDeviceTokenPref.StringValue;
        WWWForm formData = new WWWForm();
        formData.AddField("olddevicetoken", oldToken);
        formData.AddField("newdevicetoken", DeviceToken);
        formData.AddField("deviceplatform", submitPlatform);

        WwwRun wwwRun = new WwwRun(registerDeviceCall.Generate(formData.data));
        yield return registerDeviceCall.RunWww(wwwRun);
        if (wwwRun.IsGood)
        {
            QualeniaLogger.Log("[SubmitToken] Result is " + wwwRun.Text);
            // Saved only on success, so a failed submit resends the same old token next time.
            OldDeviceTokenPref.StringValue = DeviceToken;
            PlayerPrefs.Save();
        }
    }

    public void Start()
    {
        DeviceStart();
    }

    public virtual void LogOut()
    {
        StartCoroutine(UnregisterDevice());
    }

    public virtual void LogIn()
    {
        QualeniaLogger.LogWarning("[OnLoginChange]");
        StartCoroutine(SubmitToken());
    }

    System.Collections.IEnumerator UnregisterDevice()
    { 
        if (PlatformSpecificObject.IsMobilePlatform)
        {
            WWWForm formData = new WWWForm();
            // The remembered token is sent but not cleared here.
            formData.AddField("olddevicetoken", OldDeviceTokenPref.StringValue ?? string.Empty);
            formData.AddField("newdevicetoken", string.Empty);
            formData.AddField("deviceplatform", submitPlatform);

            WwwRun wwwRun = new WwwRun(registerDeviceCall.Generate(formData.data));
            yield return registerDeviceCall.RunWww(wwwRun);
            if (wwwRun.IsGood)
            {
                QualeniaLogger.Log("Logged out call done");
            }
            else
            {
                QualeniaLogger.LogWarning("LogOut call : " + wwwRun.TextOrError);
            }
        }   
    }
}
