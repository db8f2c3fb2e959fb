public enum ListActivityEndReason
{
    progress,
    defeat,
    timeout,
    concede
}
