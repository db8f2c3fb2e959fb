/// <summary>
/// Value condition that tests the game tracker's last hit damage against its bounds.
/// </summary>
public class MaxHitTracker : ValueTracker
{
    public override int GetTrackedValue(GameState game)
    {
        return game.Tracker.LastHitDamage;
    }
}
