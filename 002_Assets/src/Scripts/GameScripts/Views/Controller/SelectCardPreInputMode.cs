/* SelectCardPreInputMode.cs
 */

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using com.belvaro;

/// <summary>
/// Lets the player pick cards for an ability. PushInput stores the selection rules and callbacks
/// and pushes this mode. SelectCard and DeselectCard change the picks and refresh the mode.
/// SelectionIsDone or Cancel pops the mode and reports the result.
/// </summary>
public class SelectCardPreInputMode : QualeniaInputMode
{
    [HideInInspector]
    private TargetedCardSelection selectCardTcs;

    public SelectCardPreInputPopup popup;

    public CardsListZoomer discardZoomer;

    public ControllerStandardBehavior controllerInput;

    /// <summary>
    /// Kept in selection order, so when the maximum is reached the oldest pick is evicted first.
    /// </summary>
    private readonly List<GameObject> selectedObjects = new List<GameObject>();
    private Action<CardAbilityInput[]> mCallback;
    private Action mCancelCallback;

    /// <summary>
    /// Clears the picks left from any earlier selection. The controller's focus resets to the first
    /// valid target's object, or null if there is none. The pushed mode's disposable calls
    /// Deactivate when it is popped.
    /// </summary>
    public void PushInput(TargetedCardSelection tcs, Action<CardAbilityInput[]> onSelect, Action onCancel = null)
    {
        if (tcs == null)
            throw new NullReferenceException("TargetedCardSelection is null");

        selectedObjects.Clear();
        mCallback = onSelect;
        mCancelCallback = onCancel;

        selectCardTcs = tcs;

        controllerInput.ResetSelection(() => tcs.ValidTargets.Select(c => c.gameObject).FirstOrDefault());

        AppUi.Instance.cardSystem.PushInputMode(() =>
        {
            return Disposable(() => { Deactivate(); });
        }, "SelectCardpreInputMode");
    }

    /// <summary>
    /// The first matching rule wins, and anchors stay as they were if none matches. For example,
    /// targets owned by both players, all in the center row, fall through to the last rule and give
    /// "bottom".
    /// </summary>
    public void SetAnchors(bool discardOpened = false)
    {
        if (discardOpened || discardZoomer.IsOpened)
            popup.anchorScript.SetAnchors("bottom");
        else if (selectCardTcs.ValidTargets.Count == 0)
            popup.anchorScript.SetAnchors("top");
        else if (selectCardTcs.ValidTargets.TrueForAll(c => c.owner == AppUi.Instance.RemotePlayer || c.loc == CardLoc.Missions))
            popup.anchorScript.SetAnchors("bottom");
        else if (selectCardTcs.ValidTargets.TrueForAll(c => c.owner == AppUi.Instance.LocalPlayer))
            popup.anchorScript.SetAnchors("top");
        else if (selectCardTcs.ValidTargets.TrueForAll(c => c.loc == CardLoc.Played))
            popup.anchorScript.SetAnchors("top");
        else if (selectCardTcs.ValidTargets.TrueForAll(c => c.loc == CardLoc.CenterRow || c.loc == CardLoc.ExplorerRow))
            popup.anchorScript.SetAnchors("bottom");
    }

    public override void Activate()
    {
        base.Activate();
        // Detecting a mission selection depends on the message text equalling the mission
        // ability's description.
        if (selectCardTcs.Message == SelectMissionAbility.description)
            AppUi.Instance.ShowLocalMissionCards(false);
        popup.description.text = selectCardTcs.Message;
        // For example, MinCount 2 with 1 picked hides OK and shows "Selected 1/2". MinCount 0 with
        // nothing picked offers "Select None". The final else is reached only when MinCount is
        // negative and nothing is picked.
        if (selectCardTcs.MinCount == 0 && selectedObjects.Count == 0)
        {
            popup.okButton.SetActive(true);
            popup.okButtonText.text = "Select None";
        }
        else if (selectedObjects.Count < selectCardTcs.MinCount)
        {
            popup.okButton.SetActive(false);
            popup.okButtonText.text = string.Format("Selected {0}/{1}", selectedObjects.Count, selectCardTcs.MinCount);
        }
        else if (selectedObjects.Count >= selectCardTcs.MinCount && selectedObjects.Count > 0)
        {
            popup.okButton.SetActive(true);
            GameCard gameCard = selectedObjects[0].GetComponent<CardScript>().card;
            // A single pick shows that card's colored name, preferring origDef when it is set.
            // Several picks show a count.
            popup.okButtonText.text = selectedObjects.Count == 1 ? "Select " + GameLogScript.ColorCardString(gameCard.origDef ?? gameCard.def) : "Select " + selectedObjects.Count;
        }
        else
            popup.okButton.SetActive(false);
    }

    public override string EvaluateState(GameObject o)
    {
        GameCard card = o.GetGameCard();

        // Returns null for cards that are neither picked nor valid targets.
        return selectedObjects.Contains(o) ? "Selected" : selectCardTcs.ValidTargets.Contains(card) ? "Selectable" : null;
    }

    public void SelectionIsDone()
    {
        // The mode is popped before the callback runs with the picked cards.
        PopInputMode();
        mCallback(GetSelectedTargets());
    }

    /// <summary>
    /// Without a cancel callback the call is ignored and the mode stays active.
    /// </summary>
    public void Cancel()
    {
        if (mCancelCallback == null)
            return; // a pick the game requires stays
        PopInputMode();
        mCancelCallback();
    }

    /// <summary>
    /// Clicking a picked card unpicks it. For example, with MaxCount 2 and picks [A, B], clicking C
    /// evicts A, leaving [B, C].
    /// </summary>
    public void SelectCard(GameObject o)
    {
        if (selectedObjects.Contains(o))
        {
            DeselectCard(o);
        }
        else
        {
            // When the max count is reached, remove the earliest selected card first.
            while (selectedObjects.Count >= selectCardTcs.MaxCount)
                DeselectCard(selectedObjects[0]);
            selectedObjects.Add(o);
        }
        UpdateStatus();
    }

    /// <summary>
    /// Refreshes after each removal, so an eviction during SelectCard refreshes more than once.
    /// </summary>
    public void DeselectCard(GameObject o)
    {
        QualeniaLogger.Log("#inputs# [SelectCardPreInputMode] <<<");
        if (selectedObjects.Contains(o))
            selectedObjects.Remove(o);
        UpdateStatus();
    }

    private void UpdateStatus()
    {
        // Asks the card system to re-run the active input mode, so card states pick up the new
        // selection.
        AppUi.Instance.cardSystem.RefreshInputMode();
    }

    private CardAbilityInput[] GetSelectedTargets()
    {
        QualeniaLogger.Log("#inputs# [SelectTargetForEffectInput] <<<");

        List<CardAbilityInput> selected = new List<CardAbilityInput>();
        // Keeps selection order. Objects without a CardScript are skipped, so the array can be
        // shorter than the selection.
        for (int i = 0; i < selectedObjects.Count; i++)
        {
            GameObject o = selectedObjects[i];
            CardScript cs = o.GetComponent<CardScript>();
            if (cs != null)
            {
                selected.Add(new CardAbilityInput(cs.card));
                QualeniaLogger.Log("#inputs# [SelectTargetForEffectInput] card " + cs.card + " is added");
            }
        }
        return selected.ToArray();
    }
}
