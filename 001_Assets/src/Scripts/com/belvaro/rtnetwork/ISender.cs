using System.Collections;

namespace com.belvaro.rtnetwork
{
    // Sends one message; fills in the request.
    public interface ISender
    {
        IEnumerator Send(SendRequest request);
    }
}
