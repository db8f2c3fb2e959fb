/*
 * A message whose NetworkMessageType can be both read and set.
 */
namespace com.belvaro.rtnetwork
{
    public interface INetworkMessage
    {
        NetworkMessageType NetworkMessageType { get; set; }
    }
}
