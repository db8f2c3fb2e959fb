using System;
using qualenia.cardsystem;
using UnityEngine;

// A way the board takes input. Each card gets a state by name; the child object of the mode with that
// name says what the card does in it. The mode's object, with what it shows, is active while the mode is;
// disposing the mode deactivates it.
public class QualeniaInputMode : MonoBehaviour, IDisposable
{
    Func<GameObject, string> mState;

    public ConditionActiver activer;

    public virtual void Awake()
    {
    }

    public virtual void Activate()
    {
        Activate(AppUi.Instance.cardSystem, EvaluateState);
    }

    public void Activate(QualeniaCardSystem cardSystem, Func<GameObject, string> state)
    {
        gameObject.SetActive(true);
        mState = state;
        cardSystem.ApplyInputMode(this);
    }

    public virtual void Deactivate()
    {
        gameObject.SetActive(false);
    }

    public void Dispose()
    {
        Deactivate();
    }

    public virtual string EvaluateState(GameObject o)
    {
        return "NullInputAssignment";
    }

    // a card in no state, or in one the mode holds nothing for, takes no input
    public void Apply(GameObject card)
    {
        var state = mState(card);
        var holder = state == null ? null : transform.Find(state);
        var assignment = holder == null ? null : holder.GetComponent<QualeniaInputAssignment>();
        if (assignment != null)
        {
            assignment.target = card;
            assignment.Assign();
            return;
        }
        var trigger = card.GetComponent<FlexEventTrigger>();
        if (trigger != null)
        {
            trigger.SetHandlers(new IFlexHandler[0]);
        }
    }

    public void PushInputMode()
    {
        AppUi.Instance.cardSystem.PushInputMode(this);
    }

    public void PopInputMode()
    {
        AppUi.Instance.cardSystem.PopInputMode();
    }

    // activates the mode; disposing it runs the action
    protected IDisposable Disposable(Action onDispose)
    {
        Activate();
        return new EmptyDisposable(onDispose);
    }
}
