// Stand-in for UnityEngine.QualitySettings: the levels of a new Unity project; the chosen one is held.
namespace UnityEngine {
    public static class QualitySettings {
        static readonly string[] levels = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        const int DefaultLevel = 3;
        static int current = DefaultLevel;

        public static string[] names {
            get { return (string[])levels.Clone(); }
        }

        public static int GetQualityLevel() {
            return current;
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges) {
            current = Mathf.Clamp(index, 0, levels.Length - 1);
        }

        internal static void Reset() {
            current = DefaultLevel;
        }
    }
}
