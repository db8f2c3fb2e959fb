using System.Collections;

namespace com.belvaro.rtnetwork
{
    // Asks the server for the moves from a sequence number on; fills in the request.
    public interface IPoller
    {
        IEnumerator Poll(PollRequest request);
    }
}
