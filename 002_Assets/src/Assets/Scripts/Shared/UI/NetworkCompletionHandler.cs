// What a network screen does with the server's answer; it returns the next screen, if any.
public delegate string NetworkCompletionHandler(PerformNetworkScript script, string text);
