/*
 * Shows a full-screen grid of cards taken from another scroller and optionally sorts them by
 * faction, then trade cost, then name. ShowCardList puts the source scroller's own GameObjects
 * into the grid. ShowCardListClones and ShowOpponentsCardList put fresh clones into the grid
 * instead. Each Show method hides the screen buttons, switches the timer panel to list mode and
 * activates this object. CloseClick reverses those steps, using _listedScroller and
 * _instantiatedCards, set by the last Show call, to decide what to restore or destroy.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CardsListZoomer : MonoBehaviour
{
    /// <summary>
    /// Open state is the active flag of this object, which the Show methods set and CloseClick
    /// clears.
    /// </summary>
    public bool IsOpened { get { return gameObject.activeSelf;} }
    public QualeniaBaseScroller gridScroller;
    /// <summary>
    /// Set only when the grid holds the source's original objects, so CloseClick knows to lay that
    /// scroller out again; null for clone views.
    /// </summary>
    private QualeniaBaseScroller _listedScroller;
    /// <summary>
    /// Clones owned by this component; CloseClick destroys each one.
    /// </summary>
    private List<GameObject> _instantiatedCards;
    public GameObject clonePrefab;

    /// <summary>
    /// Only the first faction counts. No faction or any unlisted faction gives 0, so unaligned
    /// cards sort first, then Trade Federation 1, Blob 2, Machine Cult 3, Star Empire 4.
    /// </summary>
    private int GetFactionInt(GameCardDef def)
    {
        if (def.factions.Length == 0) { return 0; }
        var factionName = def.factions[0];
        if (factionName == StarRealmsFaction.Trade_Federation) { return 1; }
        if (factionName == StarRealmsFaction.Blob) { return 2; }
        if (factionName == StarRealmsFaction.Machine_Cult) { return 3; }
        if (factionName == StarRealmsFaction.Star_Empire) { return 4; }
        return 0;
    }

    private List<GameObject> SortCards(List<GameObject> tosort)
    {
        // Returns a new list. For example, a Blob card of cost 2 lands after every Trade
        // Federation card, and two cost-2 Blob cards are ordered by name.
        return tosort.OrderBy(x => GetFactionInt(x.GetComponent<CardScript>().card.def)).ThenBy(x => x.GetComponent<CardScript>().card.def.tradeCost).ThenBy(x => x.GetComponent<CardScript>().card.def.name).ToList();
    }

    private GameObject CloneCard(GameObject e)
    {
        // The clone shares the source's card data and material, and is placed at the origin so the
        // grid scroller decides its position.
        var nobj = UnityEngine.Object.Instantiate(clonePrefab);
        var script = nobj.GetComponent<CardScript>();
        script.card = e.GetComponent<CardScript>().card;
        script.cardRenderer.material = e.GetComponent<CardScript>().cardRenderer.material;
        nobj.transform.localPosition = Vector3.zero;
        return nobj;
    }

    public void ShowCardList(QualeniaBaseScroller scroller, bool sort)
    {
        BattleboardUIController.Instance.panels.screenButtons.SetActive(false);
        BattleboardUIController.Instance.panels.TimerCardsListMode(true);
        _listedScroller = scroller;
        // The list is copied so reordering the grid leaves the source's list unchanged, but the
        // GameObjects are the originals.
        gridScroller.elements = new List<GameObject>(this._listedScroller.elements);
        if (sort)
            gridScroller.elements = SortCards(gridScroller.elements);
        gameObject.SetActive(true);
        gridScroller.Refresh();
    }
    public void ShowCardListClones(QualeniaBaseScroller scroller, bool sort)
    {
        BattleboardUIController.Instance.panels.screenButtons.SetActive(false);
        BattleboardUIController.Instance.panels.TimerCardsListMode(true);
        this._instantiatedCards = scroller.elements.Select(e => {
            return this.CloneCard(e);
        }).ToList();
        gridScroller.elements = new List<GameObject>(_instantiatedCards);
        if (sort) {
            gridScroller.elements = SortCards(gridScroller.elements);
        }
        // Clones are not the source's objects, so CloseClick must not refresh any source scroller.
        this._listedScroller = null;
        gameObject.SetActive(true);
        gridScroller.Refresh();
    }

    public void ShowOpponentsCardList()
    {
        BattleboardUIController.Instance.panels.screenButtons.SetActive(false);
        BattleboardUIController.Instance.panels.TimerCardsListMode(true);        
        this._instantiatedCards = new List<GameObject>();
        // Clones of the opponent's hand come first, then the deck is appended; this view is always
        // sorted.
        var tmpScroller = AppUi.Instance.cardSystem.GetScroller("OppHandScroller");
        this._instantiatedCards = tmpScroller.elements.Select(e => {
            return this.CloneCard(e);
        }).ToList();
        tmpScroller = AppUi.Instance.cardSystem.GetScroller("OppDeckScroller");
        this._instantiatedCards.AddRange(tmpScroller.elements.Select(e => {
            return this.CloneCard(e);
        }));
        gridScroller.elements = new List<GameObject>(_instantiatedCards);
        gridScroller.elements = SortCards(gridScroller.elements);
        this._listedScroller = null;
        gameObject.SetActive(true);
        gridScroller.Refresh();        
    }

    public void CloseClick()
    {
        if (!IsOpened) { return; }
        if (this._listedScroller != null) {
            // The source scroller is refreshed with a 0.1 scrollTime so its original cards are
            // laid out again quickly, then its own scrollTime is restored.
            var tmpT = this._listedScroller.scrollTime;
            this._listedScroller.scrollTime = 0.1f;
            this._listedScroller.Refresh();
            this._listedScroller.scrollTime = tmpT;
        }
        if (this._instantiatedCards != null && this._instantiatedCards.Count > 0) {
            foreach (GameObject card in this._instantiatedCards) {
                Destroy(card);
            }            
        }
        gameObject.SetActive(false);
        BattleboardUIController.Instance.panels.screenButtons.SetActive(true);
        BattleboardUIController.Instance.panels.TimerCardsListMode(false);
    }

    public void ScrollUp()
    {
        this.gridScroller.ScrollBy(1);        
    }

    public void ScrollDown()
    {
        this.gridScroller.ScrollBy(-1);        
    }
}
