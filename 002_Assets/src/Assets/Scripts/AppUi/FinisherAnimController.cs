/*
 * Fires the win ("start") or opponent ("start_opp") animator trigger and forwards end
 * notifications to the matching trigger object.
 */
using UnityEngine;

public class FinisherAnimController : MonoBehaviour
{
	public Animator animator;
    public QualeniaEventTriggerAnim anim;
    public QualeniaEventTriggerAnim animLoss;

    public void StartAnimation()
    {
        animator.SetTrigger("start");
    }

    public void StartLossAnimation()
    {
        animator.SetTrigger("start_opp");
    }

    public void TriggerEnded()
    {
        anim.TriggerEnded();
    }

    public void TriggerLossEnded()
    {
        animLoss.TriggerEnded();
    }
}
