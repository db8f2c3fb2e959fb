// The Steam build's flag: this is no Steam build.
public static class SteamInterface
{
    public static bool IsSteamBuild
    {
        get { return false; }
    }
}
