/*
 * Exception that carries a NetworkStatus value beside its message.
 */
using System;
using com.belvaro.rtnetwork;

class RtNetworkException : Exception
{
    public NetworkStatus status;

    public RtNetworkException(string err, NetworkStatus status) : base(err)
    {
        this.status = status;
    }
}
