// The Steam build's flag, as the build's scripting define STEAM sets it (the build property SteamBuild=true).
public static class SteamInterface
{
    public static bool IsSteamBuild
    {
#if STEAM
        get { return true; }
#else
        get { return false; }
#endif
    }
}
