/*
 * Holds the data of one sequenced network message and of one poll call. A PollRequest is created
 * with the sequence number to poll from, and the poller fills in status, response and
 * errorMessage.
 */
namespace com.belvaro.rtnetwork
{
    public class NetworkResponse
    {
        public string eTag;
        public int sequenceNum;
        public INetworkMessage message;

        public NetworkResponse(int seq, string etag, INetworkMessage msg)
        {
            eTag = etag;
            sequenceNum = seq;
            message = msg;
        }

    }

    public class PollRequest
    {
        public int sequenceNum;

        // Outputs
        public NetworkStatus status;
        public NetworkResponse[] response;
        public string errorMessage;

        public PollRequest(int sequenceNum)
        {
            this.sequenceNum = sequenceNum;
        }
    }
}
