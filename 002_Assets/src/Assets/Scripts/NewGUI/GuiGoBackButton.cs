/*
 * A button that, when no target is set, looks upward through its ancestors for a StartMenuScreen
 * and calls its GoBack. If there is a target, or no screen is found, it falls back to the normal
 * message send in GuiButton.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GuiGoBackButton : GuiButton {

    /// <summary>
    /// Searches recursively, checking the given object first and then each parent in turn. It
    /// returns null when it reaches the root without a match.
    /// </summary>
    private StartMenuScreen findScreen(GameObject gobj) {
        StartMenuScreen ss = gobj.GetComponent<StartMenuScreen>();
        if (ss != null)
            return ss;
        if (gobj.transform.parent == null)
            return null;
        return findScreen(gobj.transform.parent.gameObject);
    }
    override protected void HandleButtonClick() {
        if (target == null) {
            // The search starts at the button's parent, so the button's own object is not checked,
            // and the button needs a parent transform.
            StartMenuScreen ss = findScreen(transform.parent.gameObject);
            if (ss != null) {
                ss.GoBack();
                return;
            }
        }

        base.HandleButtonClick();
    }
}
