using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// A row of cards: its elements are its child objects, laid out one beside the other.
public class QualeniaBaseScroller : MonoBehaviour
{
    public List<GameObject> elements = new List<GameObject>();
    public float scrollTime = 0.25f;
    public Vector3 spacing = new Vector3(1.2f, 0f, 0f);

    // the first element shown, when the elements are more than the scroller shows
    int mFirst;

    public void ResetElements(GameObject[] objects)
    {
        elements = objects.ToList();
        mFirst = 0;
        Refresh();
    }

    public void ScrollBy(int delta)
    {
        mFirst = Mathf.Clamp(mFirst + delta, 0, Mathf.Max(0, elements.Count - 1));
        Refresh();
    }

    public void Refresh()
    {
        for (int i = 0; i < elements.Count; i++)
        {
            var t = elements[i].transform;
            if (t.parent != transform)
            {
                t.SetParent(transform, true);
            }
            t.localPosition = spacing * (i - mFirst);
            t.localRotation = Quaternion.identity;
        }
    }
}
