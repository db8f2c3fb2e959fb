public enum ListActivityTiming
{
    rt,
    async
}
