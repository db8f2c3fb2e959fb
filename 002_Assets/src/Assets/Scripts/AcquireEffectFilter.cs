/// <summary>
/// Four filter values; Any has value zero and so is the default.
/// </summary>
public enum AcquireEffectFilter
{
    Any,
    Ship,
    Base,
    ShipOrBase
}
