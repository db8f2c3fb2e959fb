/* NullInputMode.cs
 * Input mode that lets you view the card lists (deck and discard piles).
 */

using UnityEngine;

/// <summary>
/// A view-only input mode. EvaluateState maps a card to a state according to the name of its parent
/// scroller, and the Show methods open or close the zoomed card list for that pile.
/// </summary>
public class NullInputMode : QualeniaInputMode
{
    // Variables
    public CardsListZoomer zoomer;

    /// <summary>
    /// Checks run in order. A missing CardScript or a missing parent gives NotViewable. Opponent
    /// hand and opponent deck both map to ShowOppDeck. Any other parent gives Viewable.
    /// </summary>
    public override string EvaluateState(GameObject o)
    {
        CardScript cs = o.GetComponent<CardScript>();
        if (cs == null)
            return "NotViewable";

        if (o.transform.parent == null)
            return "NotViewable";

        string parentName = o.transform.parent.gameObject.name;

        if (parentName == "OppHandScroller" ||
            parentName == "OppDeckScroller")
        {
            return "ShowOppDeck";
        }

        if (parentName == "Player.Discard")
        {
            return "ShowMyDiscardPile";
        }

        if (parentName == "OppDiscardScroller")
        {
            return "ShowOppDiscardPile";
        }

        if (parentName == "DeckScroller")
        {
            return "ShowMyDeck";
        }

        return "Viewable";
    }

    /// <summary>
    /// Acts as a toggle: if any list is already open, the click closes it instead of opening this
    /// pile. Discard piles pass false to ShowCardListClones, while the local deck passes true.
    /// </summary>
    public void ShowMyDiscardPile()
    {
        if (zoomer.IsOpened)
            zoomer.CloseClick();
        else
            zoomer.ShowCardListClones(AppUi.Instance.cardSystem.GetScroller("Player.Discard"), false);
    }

    public void ShowOppDiscardPile()
    {
        if (zoomer.IsOpened)
            zoomer.CloseClick();
        else
            zoomer.ShowCardListClones(AppUi.Instance.cardSystem.GetScroller("OppDiscardScroller"), false);
    }

    public void ShowMyDeck()
    {
        if (zoomer.IsOpened)
            zoomer.CloseClick();
        else
            zoomer.ShowCardListClones(AppUi.Instance.cardSystem.GetScroller("DeckScroller"), true);
    }

    /// <summary>
    /// The opponent's pile is shown through ShowOpponentsCardList rather than through a named
    /// scroller.
    /// </summary>
    public void ShowOppDeck()
    {
        if (zoomer.IsOpened)
            zoomer.CloseClick();
        else
            zoomer.ShowOpponentsCardList();
    }
}
