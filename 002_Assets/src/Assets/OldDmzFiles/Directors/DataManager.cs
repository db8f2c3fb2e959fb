using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The player's progress: levels complete, stars, gambits earned and other flags, by key.
/// Kept as a JSON object in the data folder; the copy synced from the server merges into it.
/// </summary>
public class DataManager
{
    private static DataManager mGlobalInstance;
    public static DataManager Instance
    {
        get
        {
            if (mGlobalInstance == null)
            {
                mGlobalInstance = new DataManager();
            }
            return mGlobalInstance;
        }
    }

    private Dictionary<string, object> mData;

    private static string Filename
    {
        get { return Path.Combine(Application.persistentDataPath, "gamedata.json"); }
    }

    private DataManager()
    {
        mData = File.Exists(Filename) ? Read(File.ReadAllText(Filename)) : new Dictionary<string, object>();
    }

    private static Dictionary<string, object> Read(string json)
    {
        return JsonConvert.DeserializeObject<Dictionary<string, object>>(json) ?? new Dictionary<string, object>();
    }

    public bool HasData(string key)
    {
        return mData.ContainsKey(key);
    }

    public T GetData<T>(string key)
    {
        return GetData(key, default(T));
    }

    public T GetData<T>(string key, T def)
    {
        object v;
        if (!mData.TryGetValue(key, out v) || v == null)
        {
            return def;
        }
        return (T)Convert.ChangeType(v, typeof(T));
    }

    public void SetData(string key, object value)
    {
        mData[key] = value;
    }

    public void RemoveData(string key)
    {
        mData.Remove(key);
    }

    public void SaveData()
    {
        File.WriteAllText(Filename, JsonConvert.SerializeObject(mData));
    }

    /// <summary>
    /// Merges the data fetched from the server into this device's: what either has is kept, a level's
    /// stars are joined, and of two counts the higher stays. Saves and returns the merged data.
    /// </summary>
    public string ProcessFetchedData(string fetched)
    {
        var remote = string.IsNullOrEmpty(fetched) ? new Dictionary<string, object>() : Read(fetched);
        foreach (var kv in remote)
        {
            object local;
            if (!mData.TryGetValue(kv.Key, out local) || local == null)
            {
                mData[kv.Key] = kv.Value;
            }
            else if (IsNumber(local) && IsNumber(kv.Value))
            {
                int a = Convert.ToInt32(local);
                int b = Convert.ToInt32(kv.Value);
                mData[kv.Key] = kv.Key.EndsWith("_achievement") ? AchievementData.MergeStarInts(a, b) : Math.Max(a, b);
            }
        }
        SaveData();
        return JsonConvert.SerializeObject(mData);
    }

    private static bool IsNumber(object v)
    {
        int n;
        return v is long || v is int || (v is string && int.TryParse((string)v, out n));
    }
}
