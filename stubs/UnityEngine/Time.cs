// Stand-in for UnityEngine.Time: game time advances by the frame loop's fixed step.
using System.Diagnostics;

namespace UnityEngine {
    public static class Time {
        static readonly Stopwatch clock = Stopwatch.StartNew();

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }
        // how fast game time runs against the frames: 1 is normal
        public static float timeScale { get; set; } = 1f;

        public static float realtimeSinceStartup {
            get { return (float)clock.Elapsed.TotalSeconds; }
        }

        internal static void Advance(float step) {
            deltaTime = step * timeScale;
            time += deltaTime;
            frameCount++;
        }

        internal static void Reset() {
            time = 0f;
            deltaTime = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}
