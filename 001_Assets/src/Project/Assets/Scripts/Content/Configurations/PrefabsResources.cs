using System;
using com.belvaro;
using UnityEngine;

public class PrefabsResources
{
    #region static

    private static PrefabsResources mInstance;

    /// <summary>
    /// Returns PrefabsResources singleton
    /// </summary>
    public static PrefabsResources Instance
    {
        get
        {
            // Created lazily on first access and kept for the lifetime of the process.
            mInstance = mInstance ?? new PrefabsResources();
            return mInstance;
        }
    }

    #endregion static

    private System.Collections.Generic.Dictionary<string, GameObject> _gameobjectsCache;
    private string _defaultPathInResources = "prefabs";

    private PrefabsResources()
    {
        _gameobjectsCache = new System.Collections.Generic.Dictionary<string, GameObject>();
    }

    /// <summary>
    /// Returns prefab by its full name - included path, e.g. "prefabs/MyPrefab"
    /// </summary>
    /// <param name="fullName"></param>
    /// <returns></returns>
    public GameObject GetPrefabByFullName(string fullName)
    {
        // Exactly one '/' is accepted. "prefabs/MyPrefab" gives path "prefabs" and name
        // "MyPrefab"; "MyPrefab" or "a/b/c" throw.
        var fullPathArray = fullName.Split('/');
        if (fullPathArray.Length != 2)
        {
            throw new Exception("[GetPrefabByFullName] error. Incorrect fullName format");
        }

        var name = fullPathArray[1];
        var path = fullPathArray[0];
        return GetPrefab(name, path);
    }

    /// <summary>
    /// Returns prefab by its name and path
    /// </summary>
    /// <param name="name">Name of a prefab</param>
    /// <param name="path">Path to a prefab</param>
    /// <returns></returns>
    public GameObject GetPrefab(string name, string path = "")
    {
        // A null or empty path falls back to "prefabs".
        if (string.IsNullOrEmpty(path))
        {
            path = _defaultPathInResources;
        }

        // The cache key is path and name joined with no separator, e.g. "prefabs" + "MyPrefab" =
        // "prefabsMyPrefab".
        var targetAsset = GetAssetFromCache(path + name);
        if (targetAsset != null)
        {
            return targetAsset;
        }

        // Misses are never cached, so each lookup of an absent prefab queries BundleManager again.
        targetAsset = ReadAssetFromResources(name, path);
        if (targetAsset != null)
        {
            QualeniaLogger.LogWarning("[PrefabsResources] [GetPrefab] is found '" + targetAsset.name + "'");
            // Add would throw on a duplicate key. It is only reached after a cache miss for the
            // same key.
            _gameobjectsCache.Add(path + name, targetAsset);
            return targetAsset;
        }

        QualeniaLogger.LogWarning("[PrefabsResources] [GetPrefab] cannot find asset by name '" + name + "' and path '" +
                             path + "'");
        return null;
    }

    /// <summary>
    /// Returns GameObject from cache by it name
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    private GameObject GetAssetFromCache(string name)
    {
        // Skips the lookup while nothing has been cached yet.
        if (_gameobjectsCache == null || _gameobjectsCache.Count == 0)
        {
            return null;
        }

        if (_gameobjectsCache.ContainsKey(name))
        {
            return _gameobjectsCache[name];
        }

        return null;
    }

    /// <summary>
    /// Tries to read a prefab from resources by its path
    /// </summary>
    /// <param name="name">Name of the prefab to read</param>
    /// <param name="path">Path to the prefab</param>
    /// <returns></returns>
    private GameObject ReadAssetFromResources(string name, string path)
    {
        var asset = BundleManager.Instance.LoadAsset<GameObject>(path, name);
        QualeniaLogger.Log("[PrefabsResources] [ReadAssetFromResources] asset '" + name + "' is loaded from assets");
        if (asset == null)
        {
            QualeniaLogger.LogError("[PrefabsResources] [ReadAssetFromResources] cannot get asset by name '" + name +
                               "' and path '" + path + "'");
            return null;
        }

        return asset;
    }
}
