// a game in real time, or one turn a day
public enum SrNetworkTimingEnum
{
    rt,
    async
}
