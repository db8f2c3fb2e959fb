// Stand-in for CodeStage Anti-Cheat's ObscuredPrefs: kept in PlayerPrefs under keys of their own, not obscured.
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes {
    public static class ObscuredPrefs {
        static string Obscured(string key) {
            return "obscured." + key;
        }

        public static bool HasKey(string key) { return PlayerPrefs.HasKey(Obscured(key)); }
        public static void DeleteKey(string key) { PlayerPrefs.DeleteKey(Obscured(key)); }
        public static int GetInt(string key) { return PlayerPrefs.GetInt(Obscured(key)); }
        public static void SetInt(string key, int value) { PlayerPrefs.SetInt(Obscured(key), value); }
        public static float GetFloat(string key) { return PlayerPrefs.GetFloat(Obscured(key)); }
        public static void SetFloat(string key, float value) { PlayerPrefs.SetFloat(Obscured(key), value); }
        public static string GetString(string key) { return PlayerPrefs.GetString(Obscured(key)); }
        public static void SetString(string key, string value) { PlayerPrefs.SetString(Obscured(key), value); }
    }
}
