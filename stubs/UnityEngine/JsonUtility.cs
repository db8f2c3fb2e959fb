// Stand-in for UnityEngine.JsonUtility, through Json.NET.
using Newtonsoft.Json;

namespace UnityEngine {
    public static class JsonUtility {
        public static T FromJson<T>(string json) {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
