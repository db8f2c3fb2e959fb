namespace com.belvaro.rtnetwork
{
    // Where a network call stands. The Sr* classes say Ready, NotReady and Fatal for Done, InProgress and FatalError.
    public enum NetworkStatus
    {
        InProgress,
        Done,
        RetryRequred,
        OutOfSync,
        FatalError,
        NotReady = InProgress,
        Ready = Done,
        Fatal = FatalError
    }
}
