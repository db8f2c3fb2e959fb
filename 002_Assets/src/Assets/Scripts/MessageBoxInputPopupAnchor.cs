/// <summary>
/// Which anchor a MessageBoxInputPopup records; InitUI defaults to CenterAnchor.
/// </summary>
public enum MessageBoxInputPopupAnchor
{
    CenterAnchor,
    RightAnchor
}
