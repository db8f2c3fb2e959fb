using Newtonsoft.Json.Linq;

// What a network screen does with the server's JSON answer; it returns the next screen, if any.
public delegate string NetworkJsonCompletionHandler(PerformNetworkScript script, JObject json);
