/*
 * On activation, selects the first toActivate object that is active in the hierarchy, or clears
 * the selection if none is.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class ControllerGuiBehavior : ControllerBehavior {
    public GameObject[] toActivate;

    public override void Activate() {
        base.Activate();
        var a = toActivate.Where(go => go.activeInHierarchy).FirstOrDefault();
        EventSystem.current.SetSelectedGameObject(a);
    }
}
