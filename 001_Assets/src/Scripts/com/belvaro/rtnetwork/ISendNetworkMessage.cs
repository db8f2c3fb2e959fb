/*
 * A settable sequence number and an action that receives the message.
 */
using System;

namespace com.belvaro.rtnetwork
{
    public interface ISendNetworkMessage
    {
        int MessageSequenceNum { get; set; }
        Action<ISendNetworkMessage> OnSentAction { get; set; }
    }
}
