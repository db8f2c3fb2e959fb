/// <summary>
/// Two outcomes a server response can carry: Ok, or SteamError.
/// </summary>
public enum ServerResponseStatus
{
    Ok,
    SteamError
}
