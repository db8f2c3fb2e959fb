/* SrClickHandler.cs
 * ClickHandler which can be paused with an InputMode.
 * If the card is in enemy Hand/Deck/Discard then shows lists of them.
 */

using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using com.belvaro;
using qualenia.cardsystem;

public class SrClickHandler : ClickHandler, IFlexClick, IFlexHandler
{
    // Variables
    public CardsListZoomer cardsListZoomer;

    public TargetEvent DiscardOpened;

    public bool allowSingleDiscardSelect;

    #region shows the card list
    public void OnDiscardOpened(PointerEventData eventData)
    {
        DiscardOpened.Invoke(eventData.pointerPress);
    }

    // If the clicked card is in a hand, discard pile or deck, shows the card list.
    public override void OnLeftClick(PointerEventData eventData)
    {
        // Anything not handled below falls through to the base click, including when the list is
        // already open or the object has no card.
        CardScript cs = eventData.pointerPress.GetComponent<CardScript>();
        GameCard card = cs == null ? null : cs.card;

        // If all checks passed, do the action inside.
        if (card != null &&
            cardsListZoomer != null &&
            cardsListZoomer.IsOpened == false)
        {
            // Show opponent's hand.
            if (card.loc == CardLoc.Hand &&
                card.owner != AppUi.Instance.LocalPlayer)
            {
                // A stealthy opponent's hand shows nothing, but the click is still consumed.
                if (card.owner.stealth == false)
                    cardsListZoomer.ShowOpponentsCardList();

                return;
            }

            // Show opponent's discard. Or self discard, even if 1 card
            if (card.loc == CardLoc.Discard)
            {
                string scrollerName = card.owner != AppUi.Instance.LocalPlayer ? "OppDiscardScroller" : "Player.Discard";
                QualeniaBaseScroller scroller = AppUi.Instance.cardSystem.GetScroller(scrollerName);

                // With allowSingleDiscardSelect, a discard pile of one card acts as a normal click
                // instead of opening the list.
                bool discardSelectable = scroller.elements.Count == 1 && allowSingleDiscardSelect;
                if (discardSelectable)
                {
                    base.OnLeftClick(eventData);
                    return;
                }

                // An empty pile falls through to the base click.
                if (scroller.elements.Count > 0)
                {
                    QualeniaLogger.Log("Showing Player.Discard n=" + scroller.elements.Count);
                    OnDiscardOpened(eventData);
                    cardsListZoomer.ShowCardList(scroller, true);
                    return;
                }
            }

            // Show deck if card.loc is Deck
            if (card.loc == CardLoc.Deck)
            {
                // Opponent's deck
                if (card.owner != AppUi.Instance.LocalPlayer)
                {
                    // Same stealth rule as the opponent's hand.
                    if (card.owner.stealth == false)
                        cardsListZoomer.ShowOpponentsCardList();
                    return;
                }

                QualeniaBaseScroller scroller = AppUi.Instance.cardSystem.GetScroller("DeckScroller");

                // An empty deck falls through to the base click.
                if (scroller.elements.Count > 0)
                {
                    QualeniaLogger.Log("Showing DeckScroller n=" + scroller.elements.Count);
                    cardsListZoomer.ShowCardListClones(scroller, true);
                    return;
                }
            }
        }

        QualeniaLogger.Log("SrClickhandler OnLeftClickAfter()");
        base.OnLeftClick(eventData);
    }
    #endregion
}
