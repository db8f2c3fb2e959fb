/*
 * Keeps a stack of ControllerBehaviors in which only the top one is active and receives input
 * events. Push deactivates the old top before activating the new one. Popping the top reactivates
 * the entry beneath it, while popping a lower entry just removes it without any activation change.
 */
using System.Collections.Generic;
using System.Linq;
using com.belvaro;
using qualenia.Functional;
using UnityEngine;

public class ControllerInputManager : MonoBehaviour {
    QualeniaLog mLog = QualeniaLogger.GetLog("ControllerInputManager");

    List<ControllerBehavior> mStack = new List<ControllerBehavior>();

    Option<ControllerBehavior> StackTop => mStack.Count == 0 ? Option.None<ControllerBehavior>() : Option.Some(mStack[mStack.Count - 1]);

    /// <summary>
    /// Found with FindObjectOfType on every access; it is null when no manager is in the scene.
    /// </summary>
    public static ControllerInputManager Instance { get => FindObjectOfType<ControllerInputManager>(); }

    public QualeniaCardSystem cardSystem;

    void dumpStack(string prefix) {
        mLog.Log("{1} stack:[{0}]", string.Join(",", mStack.Select(b => b.name).ToArray()), prefix);
    }

    public void Push(ControllerBehavior newBehavior) {
        StackTop.MatchAction(b => b.Deactivate());
        mStack.Add(newBehavior);
        newBehavior.Activate();
        dumpStack("Push " + newBehavior.name);
    }

    public void Pop(ControllerBehavior todel) {
        StackTop.MatchAction(top => {
            if (top == todel) {
                mStack.RemoveAt(mStack.Count - 1);
                todel.Deactivate();
                StackTop.MatchAction(b2 => b2.Activate());
            } else {
                mStack.Remove(todel);
            }
        });
        dumpStack("Pop " + todel.name);
    }

    public void HandleInputEvent(ControllerMapEventType et) {
        StackTop.MatchAction(top => top.HandleInputEvent(et));
    }
}
