using UnityEngine;

// Performs its delegate when it starts and ends at once (subclasses may end later).
public class DelegateAnim : IQualeniaAnim
{
    public delegate void PerformDelegate();

    PerformDelegate mPerform;
    string mDesc;
    bool mStarted;

    public DelegateAnim(PerformDelegate p) : this(p, null)
    {
    }

    public DelegateAnim(PerformDelegate p, string desc)
    {
        mPerform = p;
        mDesc = desc;
    }

    public void Start()
    {
        mStarted = true;
        mPerform();
    }

    public void Tick()
    {
    }

    public void End()
    {
    }

    public void CreateDebug(GameObject o)
    {
        o.name = mDesc ?? GetType().Name;
    }

    public virtual bool IsEnded { get { return mStarted; } }
}
