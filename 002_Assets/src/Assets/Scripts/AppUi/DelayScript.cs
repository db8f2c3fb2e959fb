/*
 * When InvokeAfterDelay is called, waits delay seconds and then invokes action, keeping the
 * routine handle so that it can be passed back on the next call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Exploder;
       
public class DelayScript : MonoBehaviour
{
    public UnityEvent action;
    public float delay;

    private CancellableCoroutine mRoutine;

    public void InvokeAfterDelay()
    {
        mRoutine = CancellableCoroutine.Start (mRoutine, this, InvokeAfterDelayCoroutine);
    }

    public IEnumerator InvokeAfterDelayCoroutine(CancellableCoroutine c)
    {
        yield return new WaitForSeconds (delay);

        // A cancel during the wait skips the action.
        if (c.IsCancelled) { yield break; }

        action.Invoke();
    }
}
