using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using qualenia.cardsystem;

// The board's animation queue: one animation at a time, in the order they were added.
public class QualeniaAnimController : MonoBehaviour
{
    readonly Queue<IQualeniaAnim> mQueue = new Queue<IQualeniaAnim>();
    IQualeniaAnim mCurrent;

    public bool IsAnimating
    {
        get { return mCurrent != null || mQueue.Count > 0; }
    }

    public void Add(IQualeniaAnim anim)
    {
        mQueue.Enqueue(anim);
    }

    public void Add(Action act)
    {
        Add(new DelegateAnim(() => act()));
    }

    // runs the coroutine on owner; the queue goes on when it has finished, or at once when wait is false
    public void Add(MonoBehaviour owner, IEnumerator routine, bool wait = true)
    {
        var done = false;
        Add(new ExecAnim(() =>
        {
            owner.StartCoroutine(Run(routine, () => done = true));
            return AnimationExtensions.Animate(() => !wait || done);
        }));
    }

    static IEnumerator Run(IEnumerator routine, Action onDone)
    {
        yield return routine;
        onDone();
    }

    public void Clear()
    {
        mQueue.Clear();
        mCurrent = null;
    }

    void Update()
    {
        while (true)
        {
            if (mCurrent == null)
            {
                if (mQueue.Count == 0)
                    return;
                mCurrent = mQueue.Dequeue();
                mCurrent.Start();
            }
            else
            {
                mCurrent.Tick();
            }
            if (!mCurrent.IsEnded)
                return;
            mCurrent.End();
            mCurrent = null;
        }
    }
}
