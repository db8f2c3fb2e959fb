/*
 * Tells whose card is meant, relative to a player: its own or its opponent's.
 */
namespace starrealms.ai
{
    public enum CardPlayer
    {
        Self,
        Opponent
    }
}
