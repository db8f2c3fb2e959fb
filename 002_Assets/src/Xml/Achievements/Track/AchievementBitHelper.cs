/// <summary>
/// Extension methods that test, set or clear one bit of an int and return a new value, leaving the
/// input unchanged; pos 0 is the lowest bit.
/// </summary>
public static class AchievementBitHelper
{
    public static bool IsBitSet(this int v, int pos)
    {
        return (v & (1 << pos)) != 0;
    }
    public static int SetBit(this int v, int pos)
    {
        return v | (1 << pos);
    }
    public static int SetBit(this int v, int pos, bool set)
    {
        return set ? v.SetBit(pos) : v.ClearBit(pos);
    }
    public static int ClearBit(this int v, int pos)
    {
        return v & ~(1 << pos);
    }
}
