/*
 * Static flags telling the game which platform and kind of build it runs as. Each one reads
 * Unity's runtime platform, its debug-build flag, or another class, and the console simply follows
 * the debug flag.
 */
using UnityEngine;

// What the build is: dev features only in a debug build.
public static class PlatformSpecificObject
{
    public static bool IsDevBuild
    {
        get { return Debug.isDebugBuild; }
    }

    public static bool IsConsoleEnabled
    {
        get { return IsDevBuild; }
    }

    public static bool IsMobilePlatform
    {
        get { return AppUtils.IsMobile; }
    }

    public static bool IsAndroidPlatform
    {
        get { return Application.platform == RuntimePlatform.Android; }
    }

    public static bool IsIosPlatform
    {
        get { return Application.platform == RuntimePlatform.IPhonePlayer; }
    }

    public static bool IsSteamBuild
    {
        // Fixed when the game is compiled, through the STEAM define that SteamInterface checks.
        get { return SteamInterface.IsSteamBuild; }
    }
}
