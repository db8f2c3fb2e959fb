/*
 * Input mode for waiting on the network: the player can inspect cards but take no game actions.
 * EvaluateState gives a clicked object a state name by checking, in order, for a CardScript, for a
 * parent, for the pile and row names of that parent, and finally for opponent ownership. The pile
 * states share their names with the toggle methods below, which open or close the card list
 * zoomer. The mission methods show one mission scroller together with the hide control, and
 * HideMissions turns all three off.
 */
using UnityEngine;

public class NetworkWaitInputMode : QualeniaInputMode
{
    public AppUi ui;

    public CardsListZoomer zoomer;

    public QualeniaBaseScroller localMissionScroller;
    public QualeniaBaseScroller remoteMissionScroller;
    public GameObject hideMissions;

    public override string EvaluateState(GameObject o)
    {
        var cs = o.GetComponent<CardScript>();
        if (cs == null)
        {
            return "NotViewable";
        }

        var parent = o.transform.parent;

        if (parent == null)
        {
            return "NotViewable";
        }

        var parentName = parent.gameObject.name;

        // The opponent's hand and deck both map to the same state.
        if (parentName == "OppHandScroller" || parentName == "OppDeckScroller")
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

        // Cards in the center and explorer rows are viewable whoever owns them.
        if (parentName == "CenterRow" || parentName == "ExplorerRow")
        {
            return "Viewable";
        }

        // Only an opponent-owned card whose first ability is still unused is hidden. A card with
        // no owner, owned by the local player, with no abilities or with a used first ability is
        // viewable.
        if (CardScriptGameObject.GetGameCard(o).owner != null && CardScriptGameObject.GetGameCard(o).owner != ui.GetLocalPlayer() && CardScriptGameObject.GetGameCard(o).Abilities.Length > 0 && !CardScriptGameObject.GetGameCard(o).Abilities[0].IsUsed)
        {
            return "NotViewable";
        }

        return "Viewable";
    }

    public void ShowMyDiscardPile()
    {
        // If the zoomer is open, the click closes it even when it shows a different pile, so a
        // second click is needed to open this one.
        if (this.zoomer.IsOpened) { this.zoomer.CloseClick(); }
        else {
            this.zoomer.ShowCardListClones(AppUi.Instance.cardSystem.GetScroller("Player.Discard"), false);            
        }
    }

    public void ShowOppDiscardPile()
    {
        if (this.zoomer.IsOpened) { this.zoomer.CloseClick(); }
        else {
            this.zoomer.ShowCardListClones(AppUi.Instance.cardSystem.GetScroller("OppDiscardScroller"), false);
        }
    }

    public void ShowMyDeck()
    {
        if (this.zoomer.IsOpened) { this.zoomer.CloseClick(); }
        else {
            this.zoomer.ShowCardListClones(AppUi.Instance.cardSystem.GetScroller("DeckScroller"), true);
        }
    }
    
    public void ShowOppDeck()
    {
        if (this.zoomer.IsOpened) { this.zoomer.CloseClick(); }
        else { this.zoomer.ShowOpponentsCardList(); }
    }

    public void ShowMyMissions()
    {
        localMissionScroller.gameObject.SetActive(true);
        hideMissions.SetActive(true);
    }

    public void ShowOppMissions()
    {
        remoteMissionScroller.gameObject.SetActive(true);
        hideMissions.SetActive(true);
    }

    /// <summary>
    /// Both scrollers are hidden whichever one was shown.
    /// </summary>
    public void HideMissions()
    {
        localMissionScroller.gameObject.SetActive(false);
        remoteMissionScroller.gameObject.SetActive(false);
        hideMissions.SetActive(false);
    }
}
