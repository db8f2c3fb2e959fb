using System;
using UnityEngine;

// A way the board takes input. Each card gets a state by name; the child object of the mode with that
// name says what the card does in it.
public abstract class QualeniaInputMode : MonoBehaviour
{
    Func<GameObject, string> mState;

    public virtual void Awake()
    {
    }

    public virtual void Activate()
    {
        Activate(AppUi.Instance.cardSystem, EvaluateState);
    }

    public void Activate(QualeniaCardSystem cardSystem, Func<GameObject, string> state)
    {
        mState = state;
        cardSystem.EachCard(Apply);
    }

    public virtual void Deactivate()
    {
    }

    public virtual string EvaluateState(GameObject o)
    {
        return "NullInputAssignment";
    }

    public void Apply(GameObject card)
    {
        var holder = transform.Find(mState(card));
        var assignment = holder == null ? null : holder.GetComponent<QualeniaInputAssignment>();
        if (assignment != null)
        {
            assignment.target = card;
            assignment.Assign();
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
