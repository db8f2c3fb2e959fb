using System;
using UnityEngine;

// Makes its animation only when it starts, so it sees the board as it is then.
public class ExecAnim : IQualeniaAnim
{
    Func<IQualeniaAnim> mMake;
    IQualeniaAnim mAnim;

    public ExecAnim(Func<IQualeniaAnim> make)
    {
        mMake = make;
    }

    public void Start()
    {
        mAnim = mMake();
        mAnim.Start();
    }

    public void Tick()
    {
        mAnim.Tick();
    }

    public void End()
    {
        mAnim.End();
    }

    public void CreateDebug(GameObject o)
    {
    }

    public bool IsEnded { get { return mAnim != null && mAnim.IsEnded; } }
}
