using UnityEngine;

// A text that rises from a card for a while, such as "+2 Trade".
public class CardTextAnimation : MonoBehaviour
{
    public float duration = 1f;
}
