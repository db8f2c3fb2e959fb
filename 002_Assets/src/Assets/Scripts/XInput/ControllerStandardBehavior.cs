using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using qualenia.Functional;

// Default behavior for the controller
public class ControllerStandardBehavior : ControllerBehavior
{
    // Description of the layout of the scrollers.
    public ControllerNavInfo navInfo;

    /// <summary>
    /// When set, this replaces the nav-info search for the first card.
    /// </summary>
    private Func<GameObject> mFindFirstFunc;
    /// <summary>
    /// Kept so Activate can restore the previous selection.
    /// </summary>
    private Option<GameObject> mLastSelected;

    // Information needed after figuring out what the current scroller is
    private class ObjInfo
    {
        public GameObject gameObject;
        public QualeniaBaseScroller scroller;
        public ScrollerNavigationItem nav;
        /// <summary>
        /// Index of gameObject within scroller.elements.
        /// </summary>
        public int objIdx;
    }

    // Get the scroller that holds the object
    private Option<QualeniaBaseScroller> GetScroller(GameObject cs)
    {
        var p = Option.Some<Transform> (cs.transform.parent);

        return p.SelectMany (p2 => Option.Some<QualeniaBaseScroller> (p2.gameObject.GetComponent<QualeniaBaseScroller> ()),
            (p2, s) => s);
    }

    // Return the selected object and the navigation structure
    private Option<ObjInfo> GetSelObjInfo()
    {
        // Each step short-circuits to None. That happens with no selection, a parent without a
        // scroller, a scroller absent from navInfo, or an object missing from elements.
        var o = Option.Some<GameObject> (EventSystem.current.currentSelectedGameObject);
        var oScroller = o.SelectMany (o2 => GetScroller (o2), (o2, scroller) => new { o=o2, scroller=scroller });
        var oNavInfo = oScroller.SelectMany (a => navInfo.GetNavItem (a.scroller), (a, ni) => new { a= a, ni=ni });

        return oNavInfo.SelectMany (a => GetIdx (a.a.scroller, a.a.o), 
            (a, idx) => new ObjInfo
            {
                gameObject = a.a.o, scroller = a.a.scroller, nav = a.ni, objIdx = idx
            }
        );
    }

    public void ResetSelection()
    {
        // Cleared so the next Activate falls back to FindFirstCard.
        mLastSelected = Option.None<GameObject>();
    }

    public void ResetSelection(Func<GameObject> f)
    {
        ResetSelection();
        mFindFirstFunc = f;
    }
    
    // Get the next scroller based on the direction
    private Option<QualeniaBaseScroller> GetNextScroller (QualeniaBaseScroller scr, ScrollerNavigationDirection dir)
    {
        var oNav = navInfo.GetNavItem (scr);
        var oScroller = oNav.SelectMany (nav => nav.GetScroller (dir), (nav, nx) => nx);
 
        // Empty scrollers are skipped by continuing in the same direction. E.g. going Top from A
        // when the scroller above is empty lands on the one above that.
        return oScroller.Bind (s => (s.elements.Count == 0) ? GetNextScroller (s, dir) : oScroller);
    }

    // Find the index of an object in a scorller or nothing
    private Option<int> GetIdx (QualeniaBaseScroller scroller, GameObject o)
    {
        // IndexOf compares references; -1 becomes None.
        var idx = scroller.elements.IndexOf(o);

        return idx < 0 ? Option<int>.None : Option.Some<int> (idx);
    }

    private Option<GameObject> GetObj (QualeniaBaseScroller scroller, int i)
    {
        // An index outside the range gives None, so callers can fall back to an adjacent scroller.
        return (i < 0 || i >= scroller.elements.Count) ? Option.None<GameObject>() : 
            Option.Some<GameObject> (scroller.elements[i]);
    }

    // Get the avaliable ahead of the current card in that direction
    private Option<GameObject> GetNextInScroller (QualeniaBaseScroller scroller, CardScript orig, int delta)
    {
        return
            GetIdx (scroller, orig.gameObject)
            .SelectMany (i => GetObj (scroller, i + delta), (i, o) => o);
    }

    private Option<CardScript> GetSelectedCardScript()
    {
        return Option.Some<CardScript> (CardScript.GetScript (EventSystem.current.currentSelectedGameObject));
    }

    // Set the given game object as the selected one
    private void SelectCard (GameObject cs)
    {
        // Remembered even with no EventSystem, so a later Activate can restore it.
        mLastSelected = Option.Some<GameObject> (cs);
        if (EventSystem.current != null)
        {
            EventSystem.current.SetSelectedGameObject (cs);
        }
    }

    public GameObject FindDefaultCardFromNavInfo()
    {
        var cardSystem = ControllerInputManager.Instance.cardSystem;

        // Returns the first element active in the hierarchy, in navInfo order, or null if there is
        // none.
        return navInfo.navInfo
            .SelectMany (ni => ni.scroller.elements, (ni, e) => new { ni = ni, e = e })
            .Where (a => a.e.activeInHierarchy)
            .Select (a => a.e)
            .FirstOrDefault();
    }

    // Find a card to select -- if this system doesn't have one, try to find the assigned
    // default
    public GameObject FindFirstCard()
    {
        return 
            (mFindFirstFunc == null)
                ? FindDefaultCardFromNavInfo()
                : mFindFirstFunc();
    }

    // Given an object, figure out which of hte ones in the scroller is closest to it
    private GameObject FindClosest (GameObject src, QualeniaBaseScroller scroller )
    {
        var selection = navInfo.GetNavItem(scroller)
            .Match(
                n => n.selection,
                () => ScrollerNavigationSelection.Any);

        // For top scroller where only one thing is shown, stay with it
        if (selection == ScrollerNavigationSelection.TopOnly)
        {
            // In a TopOnly scroller the last element is treated as the visible top one.
            return scroller.elements[scroller.elements.Count - 1];
        }

        // Only elements with activeSelf compete; with none, the result is null.
        var activeElements = scroller.elements.Where(o => o.activeSelf).ToList();

        // The seed distance is float.MaxValue, so the first element always wins initially. The
        // strict < then keeps the earliest element on ties.
        var closest = 
            activeElements.Aggregate(
                new { distance=float.MaxValue, o=activeElements.FirstOrDefault() },
                (acc, o) => { 
                                var distance = (o.transform.position - src.transform.position).magnitude;

                                return (distance < acc.distance) ?
                                    new { distance=distance, o=o } : acc;
                            }
            );

        return closest.o;
    }

    // Find the closest card in an adjacent scroller -- the structure of the game tends to
    // put them at the same height.
    private Option<GameObject> FindClosest(ObjInfo oi, ScrollerNavigationDirection dir)
    {
        return GetNextScroller (oi.scroller, dir).Select (next => FindClosest (oi.gameObject, next));
    }
    
    // Scroll left or right -- if the card is a top element, move to closest
    private void ScrollUpDown (ObjInfo oi, int dir, ScrollerNavigationDirection scrollDir)
    {
        // TopOnly scrollers always move to the adjacent scroller. Otherwise the neighbour at
        // objIdx + dir is tried first; e.g. objIdx 0 with dir -1 gives None and falls through to
        // FindClosest.
        var o = 
            (oi.nav.selection == ScrollerNavigationSelection.TopOnly) ? 
                FindClosest(oi, scrollDir) :
                GetObj (oi.scroller, oi.objIdx + dir)
                .BindNone (() => FindClosest (oi, scrollDir));
        
        o.MatchAction (go => SelectCard(go));
    }
    
    // Select the next scroller over in that direction, as long as the next one has elements
    private void SelectNextScroller (ObjInfo oi, ScrollerNavigationDirection dir)
    {
        FindClosest(oi, dir).MatchAction (go => SelectCard(go));
    }

    public override void Activate ()
    {
        base.Activate ();

        // Restores the last selection, or picks the first card if there is none.
        SelectCard (mLastSelected.MatchNone (() => FindFirstCard ()));
    }

    public override void Deactivate ()
    {
        base.Deactivate();
    }
    
    // Generalized scroll forcasting
    private void Scroll (ControllerMapEventType et)
    {
        // If nothing usable is selected, any direction selects the first card.
        GetSelObjInfo().MatchAction (
            oi => {
                switch (et)
                {
                    case ControllerMapEventType.Left:
                        // In a horizontal scroller, left/right move within it and up/down change
                        // scroller; a vertical scroller does the reverse.
                        if (oi.nav.orientation == ScrollerOrientation.Horizontal)
                        {
                            ScrollUpDown(oi, -1, ScrollerNavigationDirection.Left);
                        }
                        else
                        {
                            SelectNextScroller (oi, ScrollerNavigationDirection.Left);
                        }
                    break;

                    case ControllerMapEventType.Right:
                        if (oi.nav.orientation == ScrollerOrientation.Horizontal)
                        {
                            ScrollUpDown(oi, 1, ScrollerNavigationDirection.Right);
                        }
                        else
                        {
                            SelectNextScroller (oi, ScrollerNavigationDirection.Right);
                        }
                    break;

                    case ControllerMapEventType.Up:
                        if (oi.nav.orientation == ScrollerOrientation.Horizontal)
                        {
                            SelectNextScroller (oi, ScrollerNavigationDirection.Top);
                        }
                        else
                        {
                            ScrollUpDown(oi, -1, ScrollerNavigationDirection.Top);
                        }
                    break;
                    
                    case ControllerMapEventType.Down:
                        if (oi.nav.orientation == ScrollerOrientation.Horizontal)
                        {
                            SelectNextScroller(oi, ScrollerNavigationDirection.Bottom);
                        }
                        else
                        {
                            ScrollUpDown(oi, 1, ScrollerNavigationDirection.Bottom);
                        }
                    break;
                }
            },
            () => {
                SelectCard(FindFirstCard());
            }
        );
    }

    // Handle a particular event - scroll left/right/up/down -- anything else call the parent
    override public void HandleInputEvent(ControllerMapEventType et)
    {
        switch (et)
        {
            case ControllerMapEventType.Up:
            case ControllerMapEventType.Down:
            case ControllerMapEventType.Left:
            case ControllerMapEventType.Right:
                Scroll (et);
            break;

            default:
                // Events other than the four directions go to the base behaviour.
                base.HandleInputEvent(et);
            break;
        }
    }
}
