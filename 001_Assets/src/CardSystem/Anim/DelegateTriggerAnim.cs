/// <summary>
/// An animation that ends when a caller-supplied predicate says so: IsEnded runs the stored
/// function on every read.
/// </summary>
public class DelegateTriggerAnim : DelegateAnim
{
    public System.Func<bool> isEnded;

    public DelegateTriggerAnim(PerformDelegate p, System.Func<bool> endedFunc) : base(p)
    {
        isEnded = endedFunc;
    }

    public DelegateTriggerAnim(PerformDelegate p, string desc, System.Func<bool> endedFunc) : base(p, desc)
    {
        isEnded = endedFunc;
    }

    public override bool IsEnded { get { return isEnded(); } }
}
