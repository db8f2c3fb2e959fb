namespace com.belvaro.rtnetwork
{
    // The messages the server pushed since the last call.
    public interface IReceiver
    {
        NetworkResponse[] Receive();
        NetworkStatus Status { get; }
    }
}
