/*
 * Shuffles a list in place Fisher–Yates style, swapping each position from the end with a random
 * index drawn from rng.
 */
using System;
using System.Collections.Generic;
using com.belvaro;

public static class CardUtils
{
    public static void Shuffle<T>(this IList<T> list, QualeniaRandom rng)
    {
        int n = list.Count;
        for (int i = n - 1; i >= 1; i --)
        {
            int j = rng.Range(i + 1);
            var value = list[j];
            list[j] = list[i];
            list[i] = value;
        }
    }
}
