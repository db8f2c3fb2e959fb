using System;

namespace com.belvaro {
    // Seeded random numbers: one seed gives one sequence, so a game replays from its seed.
    public class QualeniaRandom {
        static readonly Random SeedSource = new Random();
        readonly Random mRandom;

        public QualeniaRandom() : this(GenerateRandomSeed()) {
        }

        public QualeniaRandom(int seed) {
            Seed = seed;
            mRandom = new Random(seed);
        }

        public int Seed { get; private set; }

        public static int GenerateRandomSeed() {
            lock (SeedSource) {
                return SeedSource.Next();
            }
        }

        // 0 .. max-1
        public int Range(int max) {
            return mRandom.Next(max);
        }

        // 0 .. 1
        public float Rangef() {
            return (float)mRandom.NextDouble();
        }
    }
}
