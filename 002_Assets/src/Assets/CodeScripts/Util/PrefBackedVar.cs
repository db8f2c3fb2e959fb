/*
 * Wraps Unity PlayerPrefs keys as string, bool and int properties. Setters write and save at once,
 * and the plain getters read the key on every access, using the default when the key is missing.
 * The secure bool variant stores an encrypted string and caches its value after the first read.
 */
using UnityEngine;

public class PrefBackedVar
{
    private string mPrefName;
    private string mDef;
    public PrefBackedVar(string pref)
    {
        mPrefName = pref;
    }

    /// <summary>
    /// mDef is returned when the key is missing; the one-argument constructor leaves it null.
    /// </summary>
    public PrefBackedVar(string pref, string def)
    {
        mPrefName = pref;
        mDef = def;
    }

    public string Value
    {
        set
        {
            PlayerPrefs.SetString(mPrefName, value);
            PlayerPrefs.Save();
        }
        get
        {
            return PlayerPrefs.GetString(mPrefName, mDef);
        }
    }
}

public class BoolPrefBackedVar
{
    public bool mValue;
    public string mPrefName;
    private bool mDefaultValue;
    public BoolPrefBackedVar(string pref, bool def)
    {
        mPrefName = pref;
        mDefaultValue = def;
    }

    public bool Value
    {
        set
        {
            mValue = value;
            PlayerPrefs.SetInt(mPrefName, value ? 1 : 0);
            PlayerPrefs.Save();
        }
        get
        {
            // Stored as 1 or 0; any positive int reads as true.
            return PlayerPrefs.GetInt(mPrefName, mDefaultValue ? 1 : 0) > 0;
        }
    }
}

public class IntPrefBackedVar
{
    public int mValue;
    public string mPrefName;
    private int mDefaultValue;
    public IntPrefBackedVar(string pref, int def)
    {
        mPrefName = pref;
        mDefaultValue = def;
    }

    public int Value
    {
        set
        {
            mValue = value;
            PlayerPrefs.SetInt(mPrefName, value);
            PlayerPrefs.Save();
        }
        get
        {
            return PlayerPrefs.GetInt(mPrefName, mDefaultValue);
        }
    }
}

public class SecureBoolPrefBackedVar
{
    public bool mValue;
    public string mPrefName;
    private bool mInitialized;
    private bool mDefaultValue;
    public SecureBoolPrefBackedVar(string pref, bool def)
    {
        mPrefName = pref;
        mDefaultValue = def;
    }

    /// <summary>
    /// The plaintext embeds the pref name, as a prefix for true and a suffix for false, so
    /// ciphertext stored under a different key name does not decrypt to this key's strings.
    /// </summary>
    private string truestr
    {
        get
        {
            return "true" + mPrefName;
        }
    }

    private string falsestr
    {
        get
        {
            return mPrefName + "false";
        }
    }

    public bool Value
    {
        set
        {
            mValue = value;
            PlayerPrefs.SetString(mPrefName, SecurityUtils.Encrypt(value ? truestr : falsestr));
            PlayerPrefs.Save();
        }
        get
        {
            // Only the first read touches PlayerPrefs. The setter updates mValue, so the cached
            // value follows later writes.
            if (!mInitialized)
            {
                // A null default tells a missing key apart from a stored one.
                string dataStr = PlayerPrefs.GetString(mPrefName, null);
                if (dataStr == null)
                {
                    mValue = mDefaultValue;
                }
                else
                {
                    try
                    {
                        string tmpstr = SecurityUtils.Decrypt(dataStr);
                        if (tmpstr == truestr)
                        {
                            mValue = true;
                        }
                        else if (tmpstr == falsestr)
                        {
                            mValue = false;
                        }
                        else
                        {
                            mValue = mDefaultValue;
                        }
                    }
                    catch
                    {
                        mValue = mDefaultValue;
                    }
                }
            }
            mInitialized = true;
            return mValue;
        }
    }
}
