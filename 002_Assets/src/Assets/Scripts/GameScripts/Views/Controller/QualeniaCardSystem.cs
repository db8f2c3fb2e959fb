using System;
using System.Collections.Generic;
using System.Linq;
using qualenia.gui;
using UnityEngine;

// The cards on the board, in the scrollers below this object, and the stack of input modes over them.
public class QualeniaCardSystem : MonoBehaviour
{
    public QualeniaAnimController animController;

    readonly InputModeManager mInputModes = new InputModeManager();

    // the mode the cards last took their states from
    QualeniaInputMode mActiveMode;

    IEnumerable<QualeniaBaseScroller> Scrollers
    {
        get { return GetComponentsInChildren<QualeniaBaseScroller>(true); }
    }

    public QualeniaBaseScroller GetScroller(string scrollerName)
    {
        return Scrollers.FirstOrDefault(s => s.name == scrollerName);
    }

    public IEnumerable<GameObject> AllGameObjects
    {
        get { return Scrollers.SelectMany(s => s.elements).ToList(); }
    }

    public void EachCard(Action<GameObject> act)
    {
        foreach (var go in AllGameObjects)
        {
            act(go);
        }
    }

    public void ApplyInputMode(QualeniaInputMode mode)
    {
        mActiveMode = mode;
        EachCard(mode.Apply);
    }

    // a card that comes into a scroller takes its state in the active mode
    public void ApplyInputMode(GameObject card)
    {
        if (mActiveMode != null)
        {
            mActiveMode.Apply(card);
        }
    }

    public void PushInputMode(Func<IDisposable> mode, string modeName)
    {
        mInputModes.Push(mode, modeName);
    }

    static Func<IDisposable> Activation(QualeniaInputMode mode)
    {
        return () =>
        {
            mode.Activate();
            return new EmptyDisposable(mode.Deactivate);
        };
    }

    public void PushInputMode(QualeniaInputMode mode)
    {
        PushInputMode(Activation(mode), mode.name);
    }

    public void PopInputMode()
    {
        mInputModes.Pop();
    }

    public void RefreshInputMode()
    {
        mInputModes.Refresh();
    }

    public void RefreshInputMode(Func<IDisposable> mode)
    {
        mInputModes.Refresh(mode);
    }

    // the mode alone on the stack
    public void ResetInputMode(QualeniaInputMode mode)
    {
        mInputModes.Reset(Activation(mode), mode.name);
    }
}
