// Stand-in for UnityEngine.PlayerPrefs: kept in a JSON file in Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine {
    public static class PlayerPrefs {
        const string FileName = "playerprefs.json";
        static Dictionary<string, object> values;
        static string loadedFrom;

        static Dictionary<string, object> Values {
            get {
                var path = Path.Combine(Application.persistentDataPath, FileName);
                if (values == null || loadedFrom != path) {
                    loadedFrom = path;
                    values = File.Exists(path)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path)) ?? new Dictionary<string, object>()
                        : new Dictionary<string, object>();
                }
                return values;
            }
        }

        /// <summary>
        /// Each change writes the whole file at once, where Unity keeps changes in memory until
        /// Save is called or the player quits.
        /// </summary>
        static void Set(string key, object value) {
            Values[key] = value;
            Save();
        }

        public static bool HasKey(string key) {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key) {
            if (Values.Remove(key)) { Save(); }
        }

        public static void DeleteAll() {
            Values.Clear();
            Save();
        }

        public static void Save() {
            File.WriteAllText(Path.Combine(Application.persistentDataPath, FileName), JsonConvert.SerializeObject(Values));
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }

        public static int GetInt(string key, int defaultValue = 0) {
            object v;
            return Values.TryGetValue(key, out v) && (v is long || v is int) ? System.Convert.ToInt32(v) : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f) {
            object v;
            return Values.TryGetValue(key, out v) && (v is double || v is float) ? System.Convert.ToSingle(v) : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "") {
            object v;
            return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }
    }
}
