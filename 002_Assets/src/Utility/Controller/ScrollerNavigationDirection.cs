// the side of a scroller the controller moves the selection to
public enum ScrollerNavigationDirection
{
    Top,
    Bottom,
    Left,
    Right
}
