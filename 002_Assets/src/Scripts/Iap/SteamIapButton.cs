/*
 * Defines the JSON shapes of the init and finalize server replies that the Steam purchase
 * coroutine parses. `Result` is read from its enum name string.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

class SteamInitTxnServerResponse
{
    public string OrderId { get; set; }
    public string FinalizeTxnUrl { get; set; }
}

class SteamFinalizeTxnServerResponse
{
    [JsonConverter(typeof(StringEnumConverter))]
    public ServerResponseStatus Result { set; get; }
    public string SteamError { get; set; }
}
