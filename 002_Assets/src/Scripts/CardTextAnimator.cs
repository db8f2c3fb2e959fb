using qualenia.cardsystem;
using UnityEngine;

// Shows card texts over their cards.
public class CardTextAnimator : MonoBehaviour
{
    public Vector3 offset = new Vector3(0f, 0.5f, 0f);

    // the text stands over the target for its duration, then goes
    public IQualeniaAnim StartAnim(GameObject target, CardTextAnimation cta)
    {
        var t = cta.transform;
        t.SetParent(transform, false);
        t.position = target.transform.position + offset;
        return AnimationExtensions.Sequential(
            AnimationExtensions.Animate(cta.duration, f => t.position = target.transform.position + offset * (1f + f)),
            AnimationExtensions.Action(() => Destroy(cta.gameObject)));
    }
}
