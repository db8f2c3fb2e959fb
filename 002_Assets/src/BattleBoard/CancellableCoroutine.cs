/*
 * Wraps a Unity coroutine so it can be stopped early, and lets the running routine poll whether it
 * should quit. The static Start helpers cancel any previous wrapper before launching a new one, so
 * a caller can keep one field and simply restart it. Cancel(existing) returns null so that same
 * field can be cleared in one assignment.
 */
using System;
using System.Collections;
using UnityEngine;

public class CancellableCoroutine {
    MonoBehaviour owner;
    Coroutine mRoutine;

    bool mCancelled;

    /// <summary>
    /// Also reports cancelled once the owner's GameObject is inactive in the hierarchy, even if
    /// Cancel was never called.
    /// </summary>
    public bool IsCancelled => !owner.gameObject.activeInHierarchy || mCancelled;

    public void Cancel() {
        mCancelled = true;
        if (mRoutine != null) {
            owner.StopCoroutine(mRoutine);
            mRoutine = null;
        }
    }

    public void StartCoroutine(MonoBehaviour o, Func<CancellableCoroutine, IEnumerator> f) {
        owner = o;
        // f receives this wrapper so the routine can check IsCancelled between yields.
        mRoutine = o.StartCoroutine(f(this));
    }

    public void StartCoroutine<T>(MonoBehaviour o, T arg, Func<CancellableCoroutine, T, IEnumerator> f) {
        owner = o;
        mRoutine = o.StartCoroutine(f(this, arg));
    }

    public static CancellableCoroutine Start(CancellableCoroutine existing, MonoBehaviour o, Func<CancellableCoroutine, IEnumerator> f) {
        if (existing != null) {
            existing.Cancel();
        }
        var r = new CancellableCoroutine();
        r.StartCoroutine(o, f);
        return r;
    }

    public static CancellableCoroutine Start<T>(CancellableCoroutine existing, MonoBehaviour o, T arg, Func<CancellableCoroutine, T, IEnumerator> f) {
        if (existing != null) {
            existing.Cancel();
        }
        var r = new CancellableCoroutine();
        r.StartCoroutine(o, arg, f);
        return r;
    }

    public static CancellableCoroutine Cancel(CancellableCoroutine existing) {
        if (existing != null) {
            existing.Cancel();
        }
        return null;
    }
}
