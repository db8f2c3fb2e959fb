// the way a scroller lays out its cards
public enum ScrollerOrientation
{
    Horizontal,
    Vertical
}
