/*
 * Declares the JSON shape of a server reply, with a required result enum read by name and optional
 * data and message strings. It also declares an exception that carries a NetworkStatus along with
 * its error text.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using com.belvaro.rtnetwork;
using com.belvaro;
using qualenia.rtnet2;

namespace com.belvaro.rtnetwork
{
class NetworkEncryptedResult
{
    public NetworkEncryptedResult(){}

    /// <summary>
    /// Deserialization fails when result is absent, because Required.Always is set.
    /// </summary>
    [JsonProperty(Required = Required.Always, PropertyName = "result")]
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public NetworkEncryptedResultEnum result {
        get;
        set;
    }

    public string data {
        get;
        set;
    }

    public string message {
        get;
        set;
    }
}



public class NetworkException : Exception
{
    public NetworkStatus status;

    public NetworkException(string err, NetworkStatus status) : base(err)
    {
        this.status = status;
    }
}

}
