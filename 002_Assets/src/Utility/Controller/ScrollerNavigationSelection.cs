// which cards of a scroller the controller may select: any, or only the top one (a pile)
public enum ScrollerNavigationSelection
{
    Any,
    TopOnly
}
