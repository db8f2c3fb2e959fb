/*
 * Packs which of three achievement stars were earned into one int, and merges two such records.
 * Earning stars in order gives the plain counts 1, 2 or 3; any other mix sets bit 0, 2 or 3 for
 * stars one, two and three. The star1 to star3 tests accept either form, and MergeStarInts ORs
 * each star across both records before packing again.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using com.belvaro;

public class AchievementData
{
	public int star = 0;
	public string exp;
	public List<AchievementTracker> trackers = new List<AchievementTracker>();

	public static bool star1(int stars)
	{
        return (stars > 0 && stars <= 3) || stars.IsBitSet(0);
    }
    public static bool star2(int stars)
    {
        return (stars == 2 || stars == 3) || stars.IsBitSet(2);
    }
    public static bool star3(int stars)
    {
        return stars == 3 || stars.IsBitSet(3);
    }
    public static int GetStarIntFromBools(List<bool> stars)
    {
        if (stars.Count < 3)
        {
            QualeniaLogger.LogError("Improper number of achievement stars specified!");
            return 0;
        }
        return GetStarIntFromBools(stars[0], stars[1], stars[2]);
    }
    public static int GetStarIntFromBools(bool s1, bool s2, bool s3)
    {
        // Example: stars one and three without two give 1 with bit 3 set, 9; stars two and three
        // alone give 4 | 8 = 12, and 12 still fails star1 because bit 0 is clear.
        return (s1)
                ? ((s2) ? ((s3) ? 3 : 2) : 1.SetBit(3, s3))
                : (0.SetBit(2, s2)).SetBit(3, s3);
    }
    public static int MergeStarInts(int s1, int s2)
	{
	    return GetStarIntFromBools(
                star1(s1) || star1(s2),
                star2(s1) || star2(s2), 
                star3(s1) || star3(s2));
	}
}
