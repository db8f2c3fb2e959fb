// the side of a scroller the controller moves to
public enum ScrollerNavigationDirection
{
    Top,
    Bottom,
    Left,
    Right
}
