/*
 * Abstract base for input modes that let the player pick among an ability's options, reporting the
 * pick through selectionDelegate and a cancel through cancelDelegate. Both show methods store the
 * card and trigger, clear the delegate list and call Init. They then queue the processing hook on
 * the animation controller, push the input mode, and queue ShowUi. Subclasses supply the four
 * abstract hooks and fill _delegates if they use OnButtonClick.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using com.belvaro;

public abstract class ChoiceHandlerBase : QualeniaInputMode
{
    [HideInInspector]
    public Action<int> selectionDelegate;

    [HideInInspector]
    public Action cancelDelegate;

    protected GameCard card = null;
    protected CardAbilityTrigger trigger = CardAbilityTrigger.None;

    protected List<Action<int>> _delegates = new List<Action<int>>();

    /// <summary>
    /// Missions carry no trigger and always take the choice path, even when the effect has a single
    /// option.
    /// </summary>
    public void ShowMission(GameCard gameCard, CardAbility effect) {
        card = gameCard;
        trigger = CardAbilityTrigger.None;
        _delegates.Clear();
        
        Init();
        AppUi.Instance.animController.Add(() => ProcessChoiceAbility(gameCard, effect));
        PushInputMode(); //only push for choices outside this input mode, which by default by definition are buttons
        AppUi.Instance.animController.Add(ShowUi);
    }

    public void Show(GameCard gameCard, CardAbilityHolder holder)
    {
        card = gameCard;
        trigger = holder.trigger;
        _delegates.Clear();
        
        Init();

        // A plain ability goes to ProcessSingleAbility with the whole holder, so the subclass can
        // read both its trigger and its effect.
        if (holder.effect is ChoiceAbility)
        {
            AppUi.Instance.animController.Add(() => ProcessChoiceAbility(gameCard, holder.effect));
        }
        else
        {
            AppUi.Instance.animController.Add(() => ProcessSingleAbility(gameCard, holder));
        }
        
        PushInputMode(); //only push for choices outside this input mode, which by default by definition are buttons
        AppUi.Instance.animController.Add(ShowUi);
    }
    
    /// <summary>
    /// i indexes into _delegates as filled by the subclass and is also passed to the delegate; an
    /// index with no entry throws ArgumentOutOfRangeException.
    /// </summary>
    public void OnButtonClick(int i)
    {
        QualeniaLogger.Log("[OnButtonClick] i = " + i + " | this._delegates = " + this._delegates.Count);
        _delegates[i](i);
    }

    protected abstract void Init();

    protected abstract void ShowUi();

    protected abstract void ProcessSingleAbility(GameCard gameCard, CardAbilityHolder holder);

    protected abstract void ProcessChoiceAbility(GameCard gameCard, CardAbility ability);
}
