using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Preference base used by wrappers and managers for storing / retrieving preferences.
/// </summary>
public class PrefBase
{
    protected string key;

    /// <summary>Whether or not the preference is stored securely (key is encrypted).</summary>
    protected readonly bool secure;

    /// <summary>
    /// Preference base storing prefs in lower case for cross platform reasons.
    /// </summary>
    /// <param name="key"></param>
    public PrefBase(string key, bool secure = false)
    {
        if (key == null)
        {
            key = string.Empty;
        }

        // Keys are lower-cased invariantly, so "Sound" and "sound" map to the same stored entry. A
        // null key becomes the empty string.
        this.key = key.ToLowerInvariant();
        this.secure = secure;
    }

    /// <summary>
    /// The lower cased preference key.
    /// </summary>
    public virtual string Key
    {
        get { return key; }
    }

    /// <summary>
    /// Whether the preference key has been stored.
    /// </summary>
    public virtual bool Exists()
    {
        // Secure and plain prefs are read through different stores. The secure flag must match how
        // the value was written.
        return secure ? ObscuredPrefs.HasKey(Key) : PlayerPrefs.HasKey(Key);
    }

    /// <summary>
    /// Shortcut to deleting the preference key.
    /// </summary>
    public void Delete()
    {
        if (secure)
        {
            ObscuredPrefs.DeleteKey(Key);
        }
        else
        {
            PlayerPrefs.DeleteKey(Key);
        }
    }
}
