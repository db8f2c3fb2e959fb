// Stand-in for UnityEngine.QualitySettings: the levels of a new Unity project; the chosen one is held and, as
// Unity's player, kept in the player prefs for the next start.
namespace UnityEngine {
    public static class QualitySettings {
        static readonly string[] levels = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        const int DefaultLevel = 3;
        const string LevelKey = "UnityGraphicsQuality";
        static int current = PlayerPrefs.GetInt(LevelKey, DefaultLevel);

        public static string[] names {
            get { return (string[])levels.Clone(); }
        }

        public static int GetQualityLevel() {
            return current;
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges) {
            current = Mathf.Clamp(index, 0, levels.Length - 1);
            PlayerPrefs.SetInt(LevelKey, current);
        }

        internal static void Reset() {
            current = PlayerPrefs.GetInt(LevelKey, DefaultLevel);
        }
    }
}
