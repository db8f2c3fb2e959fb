/* MissionIntroAnimator.cs
 * Plays the mission intro animation.
 */

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives the mission intro. StartAnimation fires the animator, shows the dismiss backdrop and
/// loads the mission card textures. Dismiss, or DismissAfterWait, fires the closing trigger.
/// </summary>
public class MissionIntroAnimator : MonoBehaviour
{
    // Variables
    public MissionStarsHandler starIcons;
    public List<Renderer> cardRenderers;
    public GameObject dismissCanvas;
    public Animator animator;
    public float dismissWaitTime;
    public QualeniaEventTriggerAnim anim;

    public void HideBackdrop()
    {
        dismissCanvas.SetActive(false);
    }

    public void FlashStar(int idx)
    {
        // idx must be a valid index into starIcons.stars.
        starIcons.stars[idx].PlayFlashAnim();
    }

    public void StartAnimation()
    {
        animator.SetTrigger("start");

        dismissCanvas.SetActive(true);

        // cardRenderers and mMissions need at least MissionsDealtToEachPlayer entries. Null
        // entries in either list are skipped, leaving that renderer's texture unchanged.
        for (int i = 0; i < GameState.MissionsDealtToEachPlayer; i++)
        {
            if (starIcons.mMissions[i] != null && cardRenderers[i] != null)
                cardRenderers[i].materials[0].mainTexture = CardScript.LoadCardTexture(starIcons.mMissions[i].def.name);
        }
    }

    public void Dismiss()
    {
        animator.SetTrigger("dismiss");
    }

    public void DismissAfterWait()
    {
        // Runs as a coroutine, so the dismiss happens dismissWaitTime seconds later. It does not
        // happen if this GameObject is disabled first, because Unity stops the coroutine.
        StartCoroutine(DismissAfterSeconds(dismissWaitTime));
    }

    private IEnumerator DismissAfterSeconds(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        Dismiss();
    }

    public void TriggerEnded()
    {
        // Forwards the end of the animation to the event-trigger component.
        anim.TriggerEnded();
    }
}
