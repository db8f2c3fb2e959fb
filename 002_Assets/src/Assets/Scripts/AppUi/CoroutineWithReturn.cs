/*
 * Wraps an enumerator in a Unity coroutine, started on the owner during construction, so callers
 * can yield on coroutine.
 */
using System.Collections;
using UnityEngine;

// Runs a coroutine and keeps the last value it yielded
public class CoroutineWithReturn
{
    public object result;
    private IEnumerator target;

    public Coroutine coroutine { get; private set; }

    public CoroutineWithReturn(MonoBehaviour owner, IEnumerator target)
    {
        this.target = target;
        coroutine = owner.StartCoroutine (Run ());
    }

    private IEnumerator Run()
    {
        // Each value is re-yielded, so waits still apply; result stays null if nothing is yielded.
        while (target.MoveNext ())
        {
            result = target.Current;
            yield return result;
        }
    }
}
