using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// Wrapper over PlayerPrefs handling boolean prefs and storing members if changed.
/// NOTE: PlayerPrefs are readable instanly, but not written except on save.
/// </summary>
public class PrefBool : PrefBase
{
    private bool defaultValue;

    public PrefBool(string key, bool secure = false, bool defaultValue = false)
        : base(key, secure)
    {
        this.defaultValue = defaultValue;
    }

    /// <summary>
    /// The passed in default value if there is no stored value.
    /// </summary>
    public bool Value
    {
        get
        {
            if (secure)
            {
                // Only a stored 1 reads as true; any other stored integer reads as false. The
                // default applies only when the key is absent.
                return ObscuredPrefs.HasKey(Key) ? ObscuredPrefs.GetInt(Key) == 1 : defaultValue;
            }
            else
            {
                return PlayerPrefs.HasKey(Key) ? PlayerPrefs.GetInt(Key) == 1 : defaultValue;
            }
        }
        set
        {
            if (secure)
            {
                ObscuredPrefs.SetInt(Key, value ? 1 : 0);
            }
            else
            {
                // Stored as 1 or 0. Nothing is flushed to disk here, unlike the plain setters of
                // PrefFloat and PrefString.
                PlayerPrefs.SetInt(Key, value ? 1 : 0);
            }
        }
    }
}
