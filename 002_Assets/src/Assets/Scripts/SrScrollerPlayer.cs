// whose place a scroller shows: the player at this device, the other one, or nobody's (the trade row)
public enum SrScrollerPlayer
{
    Any,
    Local,
    Remote
}
