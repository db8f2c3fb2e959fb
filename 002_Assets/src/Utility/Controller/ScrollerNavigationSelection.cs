// which cards of a scroller the controller selects: any, or only the top one (a pile)
public enum ScrollerNavigationSelection
{
    Any,
    TopOnly
}
