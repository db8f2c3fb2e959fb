/// <summary>
/// Fixed network settings: the game timing constant is async, not rt.
/// </summary>
public static class SrNetworkConstants
{
    public const SrNetworkTimingEnum GAME_TIMING_ASYNC = SrNetworkTimingEnum.async;
}
