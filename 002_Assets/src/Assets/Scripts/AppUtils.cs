using UnityEngine;

public static class AppUtils
{
    public static bool IsMobile
    {
        get { return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer; }
    }

    public static string DeviceInfo
    {
        get { return SystemInfo.deviceModel + ";" + SystemInfo.operatingSystem + ";" + SystemInfo.deviceUniqueIdentifier; }
    }

    // a text resource such as "levels/..." with its extension: loaded from Resources
    public static string LoadTextResource(string name, string ext)
    {
        var asset = Resources.Load<TextAsset>(name);
        if (asset == null)
        {
            throw new System.IO.FileNotFoundException("Missing resource " + name + "." + ext);
        }
        return asset.text;
    }

    // goes to another scene; the fade is the screen's and shows nothing here
    public static void LoadLevelFade(string level)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(level);
    }
}
