/*
 * Fisher–Yates shuffle driven by ImmutableRandom: it copies the list, swaps each position i with a
 * random index in [i, Count), passes the shuffled copy to the callback and returns the advanced
 * generator, leaving the input list unchanged.
 */
using System;
using System.Collections.Generic;

namespace qualenia.cardsystem {
    public static class ImmutableRandomExtensions {
        public static ImmutableRandom Shuffle<T>(this ImmutableRandom random, IList<T> list, Action<IEnumerable<T>> act) {
            if (list.Count <= 1) { act(list); return random; }
            var ret = new List<T>(list); // copy
            var r = random;

            for (int i = 0; i < list.Count - 1; i++) {
                r = r.NextInt(i, list.Count, j => {
                var t = ret[i]; // current
                ret[i] = ret[j];
                ret[j] = t;
                });
            }
            act(ret);
            return r;
        }
    }
}
