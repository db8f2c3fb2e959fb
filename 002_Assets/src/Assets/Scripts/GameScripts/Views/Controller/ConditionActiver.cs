using UnityEngine;

// What an input mode shows under a condition: each child is named after its condition, and only the
// condition activated last shows.
public class ConditionActiver : MonoBehaviour
{
    public void ActivateCondition(string condition, bool active)
    {
        foreach (Transform child in transform)
        {
            if (child.name == condition)
            {
                child.gameObject.SetActive(active);
            }
            else if (active)
            {
                child.gameObject.SetActive(false);
            }
        }
    }
}
