// Stand-in for TexturePacker's MiniJSON: JSON text to dictionaries, lists, strings, numbers and bools, read by Newtonsoft.Json.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TPMiniJSON {
    public static class Json {
        public static object Deserialize(string json) {
            if (json == null) {
                return null;
            }
            try {
                return ToObject(JToken.Parse(json));
            } catch (Newtonsoft.Json.JsonReaderException) {
                return null;
            }
        }

        static object ToObject(JToken token) {
            switch (token.Type) {
                case JTokenType.Object:
                    return ((JObject)token).Properties().ToDictionary(p => p.Name, p => ToObject(p.Value));
                case JTokenType.Array:
                    return token.Select(ToObject).ToList();
                case JTokenType.Integer:
                    return token.Value<long>();
                case JTokenType.Float:
                    return token.Value<double>();
                case JTokenType.Null:
                    return null;
                // A string in date form comes back here as a DateTime, since Newtonsoft reads
                // dates by default, where MiniJSON gives the string.
                default:
                    return ((JValue)token).Value;
            }
        }
    }
}
