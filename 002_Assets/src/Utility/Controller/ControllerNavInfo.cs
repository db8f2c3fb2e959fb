/*
 * Describes, for each scroller, which scroller lies on each side of it, for controller navigation
 * between scrollers. GetScroller maps a direction to the matching neighbor field and throws
 * ArgumentException for any other direction value. GetNavItem looks up the entry configured for a
 * given scroller.
 */
using System;
using System.Linq;
using UnityEngine;
using qualenia.Functional;

[Serializable]
public class ScrollerNavigationItem {
    public QualeniaBaseScroller scroller;
    public ScrollerNavigationSelection selection;
    public ScrollerOrientation orientation;

    public QualeniaBaseScroller topScroller;
    public QualeniaBaseScroller bottomScroller;
    public QualeniaBaseScroller rightScroller;
    public QualeniaBaseScroller leftScroller;

    public Option<QualeniaBaseScroller> GetScroller(ScrollerNavigationDirection dir) {
        switch (dir) {
            case ScrollerNavigationDirection.Bottom:
                return Option.Some(bottomScroller);
            case ScrollerNavigationDirection.Top:
                return Option.Some(topScroller);
            case ScrollerNavigationDirection.Right:
                return Option.Some(rightScroller);
            case ScrollerNavigationDirection.Left:
                return Option.Some(leftScroller);
            default:
                throw new ArgumentException(dir.ToString());
        }
    }
}

public class ControllerNavInfo : MonoBehaviour {
    public ScrollerNavigationItem[] navInfo;

    public Option<ScrollerNavigationItem> GetNavItem(QualeniaBaseScroller s) {
        // Matches by the configured scroller; if several entries share a scroller, the earliest in
        // the array is used.
        return Option.Some(navInfo.Where(n => n.scroller == s).FirstOrDefault());
    }
}
