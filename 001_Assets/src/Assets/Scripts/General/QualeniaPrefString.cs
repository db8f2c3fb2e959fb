using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// Wrapper over PlayerPrefs handling string prefs and storing members if changed.
/// NOTE: PlayerPrefs are readable instanly, but not written except on save.
/// </summary>
public class PrefString : PrefBase
{
    public PrefString(string key, bool secure = false) :
        base(key, secure)
    {
    }

    /// <summary>
    /// Checks if this key has been stored.
    /// </summary>
    public bool HasKey
    {
        get { return secure ? ObscuredPrefs.HasKey(Key) : PlayerPrefs.HasKey(Key); }
    }

    /// <summary>
    /// The playerpref string or null if there has been no stored value.
    /// </summary>
    public string StringValue
    {
        get
        {
            if (secure)
            {
                // Null means never stored, which differs from a stored empty string.
                return ObscuredPrefs.HasKey(Key) ? ObscuredPrefs.GetString(Key) : null;
            }
            else
            {
                return PlayerPrefs.HasKey(Key) ? PlayerPrefs.GetString(Key) : null;
            }
        }
        set
        {
            // Assigning null deletes the key, so StringValue reads null again and HasKey becomes
            // false.
            if (value != null)
            {
                if (secure)
                {
                    ObscuredPrefs.SetString(Key, value);
                }
                else
                {
                    // Plain writes and deletes are saved immediately. Secure ones wait for a later
                    // save.
                    PlayerPrefs.SetString(Key, value);
                    PlayerPrefs.Save();
                }
            }
            else 
            {
                if (secure)
                {
                    ObscuredPrefs.DeleteKey(Key);
                }
                else
                {
                    PlayerPrefs.DeleteKey(Key);
                    PlayerPrefs.Save();
                }
            }
        }
    }
}
