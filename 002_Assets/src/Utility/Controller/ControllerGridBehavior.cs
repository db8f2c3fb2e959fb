/*
 * Moves the UI selection across the cards in a GridScroller's element list with directional input,
 * treating the flat list as rows of gridWidth. Left and right step by one; up and down step by one
 * row. The lookups are chained through Option values, so a step that leaves the list, or starts
 * from a selection that is not a listed card, changes nothing. The chosen card is remembered and
 * restored on Activate.
 */
using qualenia.Functional;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class ControllerGridBehavior : ControllerBehavior {
    public GridScroller scroller;

    Option<CardScript> mLastSelected;

    Option<CardScript> GetSelectedCardScript() {
        return Option.Some(CardScript.GetScript(EventSystem.current.currentSelectedGameObject));
    }

    Option<int> GetIdx(CardScript cs) {
        var idx = scroller.elements.IndexOf(cs.gameObject);
        return idx < 0 ? Option<int>.None : Option.Some(idx);
    }

    Option<GameObject> GetObj(int i) {
        if (i < 0 || i >= scroller.elements.Count) {
            return Option.None<GameObject>();
        }
        return Option.Some(scroller.elements[i]);
    }

    void SelectCard(CardScript cs) {
        mLastSelected = Option.Some(cs);
        EventSystem.current.SetSelectedGameObject(mLastSelected.Match(acs => acs.gameObject, () => (GameObject) null));
    }

    public override void Activate() {
        base.Activate();
        // Deactivate clears mLastSelected, so after any deactivation this falls back to the first
        // element.
        SelectCard(mLastSelected.MatchNone(() => CardScript.GetScript(scroller.elements.FirstOrDefault())));
    }

    public override void Deactivate() {
        base.Deactivate();
        mLastSelected = Option.None<CardScript>();
    }

    public void SelectCard(int diff) {
        var selected = GetSelectedCardScript();
        var selectedIdx = selected.SelectMany(cs => GetIdx(cs), (cs, idx) => new { cs, idx });
        // Index arithmetic on the flat list: with gridWidth 4, Down from index 2 targets 6, while
        // Up from 2 targets -2, which GetObj rejects, so the selection stays.
        var nextObj = selectedIdx.SelectMany(a => GetObj(a.idx + diff), (a, next) => new { a, next });
        var result = nextObj.SelectMany(a => Option.Some(CardScript.GetScript(a.next)), (a, nextcs) => nextcs);
        result.MatchAction(cs => SelectCard(cs));
    }

    public override void HandleInputEvent(ControllerMapEventType et) {
        switch (et) {
            case ControllerMapEventType.Left:
                SelectCard(-1);
                break;
            case ControllerMapEventType.Right:
                SelectCard(1);
                break;
            case ControllerMapEventType.Up:
                SelectCard(-scroller.gridWidth);
                break;
            case ControllerMapEventType.Down:
                SelectCard(scroller.gridWidth);
                break;
            default:
                base.HandleInputEvent(et);
                break;
        }
    }
}
