// The stand-in game server's JSON helpers: reading request bodies and writing replies.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StubServer {
    public static class Json {
        public static readonly JsonSerializerOptions Options = new JsonSerializerOptions {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        public static string Text(JsonNode node) {
            return node == null ? "null" : node.ToJsonString(Options);
        }

        public static JsonNode Parse(string text) {
            try {
                return JsonNode.Parse(text);
            } catch (JsonException) {
                return null;
            }
        }

        public static JsonObject Object(string text) {
            return Parse(text) as JsonObject;
        }

        // A property by name, ignoring case.
        public static JsonNode Get(JsonObject o, string name) {
            if (o == null) {
                return null;
            }
            if (o.TryGetPropertyValue(name, out var v)) {
                return v;
            }
            foreach (var kv in o) {
                if (string.Equals(kv.Key, name, StringComparison.OrdinalIgnoreCase)) {
                    return kv.Value;
                }
            }
            return null;
        }

        // A value as text: a string as it is, anything else as its JSON.
        public static string AsString(JsonNode n) {
            if (n == null) {
                return null;
            }
            if (n is JsonValue v && v.TryGetValue<string>(out var s)) {
                return s;
            }
            return Text(n);
        }

        public static int AsInt(JsonNode n, int fallback) {
            var s = AsString(n);
            return int.TryParse(s, out var i) ? i : fallback;
        }

        public static JsonArray Array(IEnumerable<string> items) {
            return new JsonArray(items.Select(i => (JsonNode)JsonValue.Create(i)).ToArray());
        }

        public static JsonArray Array(IEnumerable<JsonNode> items) {
            return new JsonArray(items.ToArray());
        }

        public static string StringDictionary(IDictionary<string, string> d) {
            var o = new JsonObject();
            foreach (var kv in d) {
                o[kv.Key] = kv.Value;
            }
            return Text(o);
        }

        // The .NET type name, without namespace or assembly, of a move serialized with TypeNameHandling.Objects.
        public static string MoveTypeName(JsonNode move) {
            var t = AsString(Get(move as JsonObject, "$type"));
            if (string.IsNullOrEmpty(t)) {
                return string.Empty;
            }
            var comma = t.IndexOf(',');
            if (comma >= 0) {
                t = t.Substring(0, comma);
            }
            t = t.Trim();
            var cut = Math.Max(t.LastIndexOf('.'), t.LastIndexOf('+'));
            return cut >= 0 ? t.Substring(cut + 1) : t;
        }
    }
}
