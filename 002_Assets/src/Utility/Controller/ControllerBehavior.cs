/*
 * Base for a controller input mode. Enabling the component pushes it onto the
 * ControllerInputManager stack and disabling it pops it, and the manager calls Activate and
 * Deactivate as it becomes or stops being the top. HandleInputEvent turns a mapped event into a
 * UnityEvent fired on one ControllerInputHandler in the scene.
 */
using System;
using System.Linq;
using UnityEngine;

public class ControllerBehavior : MonoBehaviour {
    public virtual void Activate() {
    }

    public virtual void Deactivate() {
    }

    public void OnEnable() {
        var cim = ControllerInputManager.Instance;
        if (cim != null) {
            cim.Push(this);
        }
    }

    public void OnDisable() {
        var cim = ControllerInputManager.Instance;
        if (cim != null) {
            cim.Pop(this);
        }
    }

    public void FireInputEvent(Func<ControllerInputHandler, UnityEngine.Events.UnityEvent> f) {
        // Checks every handler in the scene, highest priority first, and fires only the first
        // whose chosen event has persistent (inspector) listeners. For example, with handlers of
        // priority 5 and 1 both wired for OnCancel, only the priority-5 one runs.
        var ev = UnityEngine.Object.FindObjectsOfType<ControllerInputHandler>()
            .OrderBy(h => -h.priority)
            .Select(f)
            .Where(e => e.GetPersistentEventCount() > 0)
            .FirstOrDefault();
        if (ev != null) {
            ev.Invoke();
        }
    }

    public virtual void HandleInputEvent(ControllerMapEventType et) {
        switch (et) {
            case ControllerMapEventType.Button2:
                FireInputEvent(h => h.OnCancel);
                break;
            case ControllerMapEventType.Button3:
                FireInputEvent(h => h.OnButton3);
                break;
            case ControllerMapEventType.Button4:
                FireInputEvent(h => h.OnButton4);
                break;
            case ControllerMapEventType.RightTrigger:
                FireInputEvent(h => h.OnRightTrigger);
                break;
            case ControllerMapEventType.Up:
            case ControllerMapEventType.Down:
            case ControllerMapEventType.Left:
            case ControllerMapEventType.Right:
                FireInputEvent(h => h.OnMove);
                break;
        }
    }
}
