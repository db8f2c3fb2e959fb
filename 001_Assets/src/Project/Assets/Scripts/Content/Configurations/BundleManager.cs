using UnityEngine;

// Loads assets by bundle and name; the bundles are folders under Resources.
public class BundleManager
{
    static readonly BundleManager sInstance = new BundleManager();

    public static BundleManager Instance
    {
        get { return sInstance; }
    }

    public T LoadAsset<T>(string bundle, string name) where T : Object
    {
        return Resources.Load<T>(bundle + "/" + name);
    }
}
