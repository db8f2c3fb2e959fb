using UnityEngine;

// Moves a panel to the top or the bottom of the screen, out of the way of the cards the player picks.
public class AnchorScript : MonoBehaviour
{
    public void SetAnchors(string side)
    {
        var y = side == "top" ? 1f : 0f;
        var rt = (RectTransform)transform;
        rt.anchorMin = new Vector2(rt.anchorMin.x, y);
        rt.anchorMax = new Vector2(rt.anchorMax.x, y);
        rt.pivot = new Vector2(rt.pivot.x, y);
    }
}
