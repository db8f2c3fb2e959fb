/// <summary>
/// Kind of message passed to IAppUi.ShowMessage; Normal is the default.
/// </summary>
public enum GameMessageType
{
    Normal,
    Popup
}
