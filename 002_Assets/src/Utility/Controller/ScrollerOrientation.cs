// the way a scroller's cards run
public enum ScrollerOrientation
{
    Horizontal,
    Vertical
}
