/*
 * Bridges C# to the Java class com.belvaro.GcmManager through static calls for registration,
 * foreground state and the four notification switches. Nothing but the class handle is kept on the
 * C# side, so every property read or write is a call into Java.
 */
using com.belvaro;
using UnityEngine;

/// <summary>
/// Implianted to keep implimentations the same across Android / iPhone.
/// </summary>
public interface IGcmManager
{
    bool NotificationSound { get; set; }
    bool NotificationVibrate { get; set; }
    bool NotificationLight { get; set; }
    bool Notification { get; set; }
}

/// <summary>
/// Android GCM integration.
/// </summary>
public class GcmManager : MonoBehaviour, IGcmManager
{
    AndroidJavaClass gcmclass;
    public AndroidJavaClass Gcm
    {
        get
        {
            // Creates the class handle on first use and reuses it afterwards.
            return gcmclass ?? (gcmclass = new AndroidJavaClass("com.belvaro.GcmManager"));
        }
    }

    public void OnApplicationPause( bool pause ) {
        // Reports the foreground state to Java as the inverse of pause.
        Gcm.CallStatic("setInForeground",!pause);
    }

    /// <summary>
    /// Register to receive GCM messages in the given game object.
    /// </summary>
    public void Register( GameObject dest)
    {
        // Only the object's name is passed, not a reference to it.
        Gcm.CallStatic("register", dest.name);
    }

    public bool NotificationSound
    {
        get { return Gcm.CallStatic<bool>("isNotifySound"); }
        set { Gcm.CallStatic("setNotifySound", value); }
    }
    public bool NotificationVibrate
    {
        get { return Gcm.CallStatic<bool>("isNotifyVibrate"); }
        set { Gcm.CallStatic("setNotifyVibrate", value); }
    }
    public bool NotificationLight
    {
        get { return Gcm.CallStatic<bool>("isNotifyLight"); }
        set { Gcm.CallStatic("setNotifyLight", value); }
    }
    public bool Notification
    {
        get { return Gcm.CallStatic<bool>("isNotify"); }
        set { Gcm.CallStatic("setNotify", value); }
    }

}
