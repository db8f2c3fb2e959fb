using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// Wrapper over PlayerPrefs handling float prefs and storing members if changed.
/// NOTE: PlayerPrefs are readable instanly, but not written except on save.
/// </summary>
public class PrefFloat : PrefBase
{
    float defValue;

    public PrefFloat(string key, bool secure = false, float defaultValue = 0.0f) :
        base(key, secure)
    {
        defValue = defaultValue;
    }

    /// <summary>
    /// The passed in default value if there is no stored value.
    /// </summary>
    public float Value
    {
        get
        {
            if (secure)
            {
                return ObscuredPrefs.HasKey(Key) ? ObscuredPrefs.GetFloat(Key) : defValue;
            }
            else
            {
                // The default applies only when the key is missing, so a stored 0 is returned as
                // 0.
                return PlayerPrefs.HasKey(Key) ? PlayerPrefs.GetFloat(Key) : defValue;
            }
        }
        set
        {
            if (secure)
            {
                ObscuredPrefs.SetFloat(key, value);
            }
            else
            {
                PlayerPrefs.SetFloat(Key, value);
                // Plain writes are flushed at once with Save. Secure writes are not saved here.
                PlayerPrefs.Save();
            }
        }
    }
}
