/*
 * Immutable linear congruential random generator: each draw computes the next 64-bit seed from the
 * current one, hands the derived integer to a callback, and returns a new instance holding that
 * seed. The caller must pass the returned instance into the next draw to move the sequence on,
 * because the old instance repeats the same value.
 */
using System;

namespace qualenia.cardsystem {
    public class ImmutableRandom {

        public ImmutableRandom(Int64 seed) {
            this.Seed = seed;
        }

        public ImmutableRandom() {
            this.Seed = System.DateTime.Now.Ticks;
        }

        public Int64 Seed { get; private set; }


        public static Int64 NextSeed(Int64 seed) {
            return seed * 2862933555777941757L + 3037000493L;
        }

        static int toint(Int64 s) {
            return Math.Abs(Convert.ToInt32(s >> 32));
        }

        public ImmutableRandom NextInt(Action<Int32> f) {
            var n = NextSeed(Seed);
            f(toint(n));
            return new ImmutableRandom(n);
        }

        public ImmutableRandom NextInt(int max, Action<Int32> f) {
            if (max <= 0) { throw new ArgumentException("max=" + max); }
            // With max 1 the only possible result is 0, so no seed is consumed and the same
            // instance is returned.
            if (max == 1) { f(0); return this; }
            var n = NextSeed(Seed);
            f(toint(n) % max);
            return new ImmutableRandom(n);
        }

        public ImmutableRandom NextInt(int min, int max, Action<Int32> f) {
            var diff = max - min;
            if (diff <= 0) { throw new ArgumentException(string.Format("Min={0} Max={1}", min, max)); }
            return NextInt(diff, rv => f(min + rv));
        }
    }
}
