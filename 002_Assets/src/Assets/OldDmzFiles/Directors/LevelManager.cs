/*
 * Tracks single-player progress in persistent game data. A level's completion flag is stored under
 * "levelcomplete." plus the level name, and an owned gambit count is stored under the card name
 * itself. Completing a level sets its flag, reads the level's XML resource for gambit rewards, and
 * grants the rewards the player has none of, then awards avatars and saves. InitArgs is a separate
 * static store of argument tables keyed by type, and a table can be read once and cleared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using com.belvaro;
using UnityEngine;
using Object = UnityEngine.Object;

public class InitArgs
{
    static Dictionary<Type, Hashtable> GlobalArgs = new Dictionary<Type, Hashtable>();

    public static void Set(Type typ, Hashtable args)
    {
        GlobalArgs [typ] = args;
    }

    public static Hashtable Get(Type typ)
    {
        return Get(typ, false, null);
    }

    /// <summary>
    /// Returns def when no table was set for typ. With reset true, a found table is removed after
    /// reading, so a second call returns def.
    /// </summary>
    public static Hashtable Get(Type typ, bool reset, Hashtable def)
    {
        if (GlobalArgs.ContainsKey (typ))
        {
            var r = GlobalArgs [typ];
            if (reset)
            {
                GlobalArgs.Remove (typ);
            }
            return r;
        }
        return def;
    }
}

public class Level
{
    public string Name{ get; set; }

    public string Script{ get; set; }
}

public class LevelReward
{
    public string RewardedCardName;
    public int count;
}

public class LevelManager
{
    private static LevelManager mGlobalInstance;
    public static LevelManager Instance
    {
        get
        {
            if (mGlobalInstance ==null) 
            {
                mGlobalInstance = new LevelManager();
            }
            return mGlobalInstance;
        }
    }

    public List<Level> Levels = new List<Level>();

    /// <summary>
    /// Get the owned gambits
    /// </summary>
    /// <returns>The owned gambits</returns>
    public int GetOwnedGambitCount(string gambitName)
    {
        int count = 0;
        count += DataManager.Instance.GetData (gambitName, 0);
        return count;
    }

    public void EarnGambit(string cardName, int addition)
    {
        // Adds to the stored count rather than replacing it, so owning 2 and earning 3 stores 5.
        var n = GetOwnedGambitCount (cardName) + addition;
        DataManager.Instance.SetData (cardName, n);
        QualeniaLogger.Log (cardName + " = " + n);
    }

    public void UnearnGambit(string cardName)
    {
        // Deleting the key makes GetOwnedGambitCount fall back to its default of 0.
        DataManager.Instance.RemoveData (cardName);
        QualeniaLogger.Log (cardName + " = 0");
    }

    public void RemoveGambits (List<string> gambits)
    {
        // Lowers each listed card by one, so a name listed twice is lowered twice.
        foreach (var k in gambits)
        {
            var v = DataManager.Instance.GetData<int> (k);
            DataManager.Instance.SetData (k, v - 1);
        }
    }

    private string GetXmlAttr (XmlNode node, string attr, string def)
    {
        if (node.Attributes [attr] != null)
        {
            return node.Attributes [attr].Value;
        }
        return def;
    }

    public LevelReward MarkComplete (string level)
    {
        LevelReward r = null;
        var key = "levelcomplete." + level;
        QualeniaLogger.Log ("Setting " + key + " = complete");
        DataManager.Instance.SetData (key, 1);

        //get rewards
        var rsrc = (TextAsset)Resources.Load (level);

        var doc = new XmlDocument ();
        // A null resolver stops the XML parser from fetching external entities or DTDs.
        doc.XmlResolver = null;
        doc.LoadXml (rsrc.text);
        doc.Normalize ();

        var rw = doc.SelectSingleNode ("level/rewards");
        if (rw != null)
        {
            var rwds = rw.SelectNodes ("reward");
            foreach (XmlNode n in rwds)
            {
                string type = Instance.GetXmlAttr (n, "type", string.Empty);
                if (type.Equals ("gambit"))
                {
                    var cardName = Instance.GetXmlAttr (n, "name", string.Empty);
                    // int.Parse throws on a non-numeric qty, which ends the call before SaveData
                    // runs.
                    var qty = int.Parse (Instance.GetXmlAttr (n, "qty", "0"));
                    // A reward is granted only when the player owns none of that card, so
                    // replaying a level gives nothing again. For example, qty="2" with 0 owned
                    // stores 2, and with 1 owned it is skipped. When several rewards qualify, r
                    // holds the last one.
                    if (GetOwnedGambitCount (cardName) == 0)
                    {
                        EarnGambit (cardName, qty);
                        r = new LevelReward (){ RewardedCardName = cardName, count = qty };
                    }
                }
            }
        }
        OnlineInfoManager.Instance.AwardAvatars ();
        DataManager.Instance.SaveData ();

        return r;
    }

    public static void MarkIncomplete (string level)
    {
        var key = "levelcomplete." + level;
        QualeniaLogger.Log ("Setting " + key + " = incomplete");
        // Unlike MarkComplete, this removes the flag without calling SaveData.
        DataManager.Instance.RemoveData (key);
    }

    public static bool IsLevelComplete (string level)
    {
        var val = DataManager.Instance.GetData ("levelcomplete." + level, 0);
        return val > 0;
    }
	
}
