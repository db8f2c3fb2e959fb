/* StandardInputMode.cs
 */

using System.Linq;
using UnityEngine;
using DG.Tweening;
using qualenia.Functional;

/// <summary>
/// The default play-phase input mode. Activate sets which action buttons are visible, Deactivate
/// hides them all, and EvaluateState gives each card a state string from the actions the game
/// allows for it.
/// </summary>
public class StandardInputMode : QualeniaInputMode
{
    // Variables
    public AppUi board;
    public GameObject playAllBtn;
    public GameObject endTurnBtn;
    public GameObject attackOpponent;

    public void Awake()
    {
        // Calls the base Awake first. The board is looked up in the scene only when no reference
        // has been assigned.
        base.Awake();

        if (board == null)
        {
            board = FindObjectOfType<AppUi>();
        }
    }
    /// <summary>
    /// Every button is null-checked, so any of them may be left unassigned.
    /// </summary>
    public override void Deactivate()
    {
        base.Deactivate();
        if (attackOpponent)
        {
            attackOpponent.SetActive(false);
        }
        if (playAllBtn)
        {
            playAllBtn.SetActive(false);
        }
        if (endTurnBtn)
        {
            endTurnBtn.SetActive(false);
        }
    }
    /// <summary>
    /// Returns the CardScript of the scroller's first element, or None when the scroller is empty.
    /// </summary>
    private Option<CardScript> FirstNonEmpty(QualeniaBaseScroller scroller)
    {
        if (scroller.elements.Count > 0)
            return Option.Some(CardScript.GetScript(scroller.elements[0]));
        else
            return Option.None<CardScript>();
    }

    public override void Activate()
    {
        base.Activate();

        // Exactly one of play-all and end-turn is shown. A hand of 3 shows play-all, and an empty
        // hand shows end-turn. A campaign override replaces the hand-count rule completely.
        bool emptyHand = board.game.CurrentPlayer.hand.Count == 0;
        bool allBtnsShow = !emptyHand;
        if (board.game.Campaign.PlayAllBtnOverridden)
            allBtnsShow = board.game.Campaign.PlayAllBtnOverride(board.game);
        if (playAllBtn)
        {
            playAllBtn.SetActive(allBtnsShow);
        }
        if (endTurnBtn)
        {
            endTurnBtn.SetActive(!allBtnsShow);
        }

        // show attack opponent field button
        bool fieldIsAttackable;
        // Only the out flag is used here: it decides whether the attack-opponent button appears.
        AttackCardLogic.GetAttackables(board.game, board.RemotePlayer, board.LocalPlayer.combat, out fieldIsAttackable);
        if (attackOpponent)
        {
            attackOpponent.SetActive(fieldIsAttackable);
        }
    }

    /// <summary>
    /// Action types are checked by priority: Attack, then Ability, then Play, then Acquire. A card
    /// that can both attack and be played is therefore Attackable.
    /// </summary>
    public override string EvaluateState(GameObject o)
    {
        CardScript cs = o.GetComponent<CardScript>();
        if (cs == null)
            return "NotViewable";

        GameCard gc = cs.card;

        GameCardAction[] actions = AppUi.Instance.game.GetCardActions(cs.card);
        CardLoc loc = cs.card.loc;
        if (actions.Length > 0)
        {
            if (actions.Any(a => a.actionType == GameCardActionType.Attack))
            {
                return "Attackable";
            }
            else if (actions.Any(a => a.actionType == GameCardActionType.Ability))
            {
                // The scrap state depends on the trigger of actions[0], whichever action type that
                // entry is.
                if (actions[0].AbilityHolder.trigger == CardAbilityTrigger.Scrap)
                {
                    return "Actions.Scrap";
                }
                else
                {
                    return "Actions";
                }
            }
            else if (actions.Any(a => a.actionType == GameCardActionType.Play))
            {
                // Bases and heroes get a ".Base" suffix, for example "HandScroller.Actions.Base".
                return "HandScroller.Actions" + (cs.card.def.IsBase || cs.card.def.cardType == CardType.Hero ? ".Base" : string.Empty);
            }
            else if (actions.Any(a => a.actionType == GameCardActionType.Acquire))
            {
                // Special applies when the acquired card goes to hand as an ally, or when any
                // active acquire effect's filter matches this card.
                if (gc.game.IsAcquireToHandAlly(gc) ||
                    gc.game.acquireEffects.Any(a => AcquireEffectLogic.IsApplicable(a.Filter, gc)))
                {
                    return "CenterRow.Actions.Special";
                }
                else
                {
                    return "CenterRow.Actions";
                }
            }
        }
        // Cards with no actions, or only action types not listed above, are just viewable.
        return "Viewable";
    }
}
