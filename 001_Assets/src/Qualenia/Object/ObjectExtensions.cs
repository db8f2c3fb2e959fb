/*
 * Resolves types from name strings, either creating an instance or only reporting whether the type
 * exists, and wraps Newtonsoft.Json serialization, pretty-printing, deserialization and
 * case-insensitive enum parsing as extension methods. Both type lookups try Type.GetType first,
 * then scan the loaded assemblies of the current domain.
 */
using System;
using System.IO.Compression;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Qualenia.Object {
    public static class ObjectExtensions {

        public static object CreateFromString(string typename) {
            Type t = Type.GetType(typename);
            if (t == null) {
                // Type.GetType with a non-assembly-qualified name only searches the calling
                // assembly and mscorlib, so each loaded assembly is tried; the first match wins.
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies()) {
                    t = a.GetType(typename);
                    if (t != null) { break; }
                }
            }
            if (t == null) { throw new ArgumentException("Unable to find type " + typename); }
            // Activator.CreateInstance needs a parameterless constructor, otherwise it throws.
            return Activator.CreateInstance(t);
        }

        public static bool TypeExists(string typename) {
            Type t = Type.GetType(typename);
            if (t == null) {
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies()) {
                    t = a.GetType(typename);
                    if (t != null) { break; }
                }
            }
            if (t == null) {
                return false;
            }
            return true;
        }


        public static T CreateFromString<T>(this string typename) {
            return (T)CreateFromString(typename);
        }


        public static string SerializeJson(this object source) {
            return JsonConvert.SerializeObject(source);
        }

        public static string ToPrettyJson(this object source) {
            // Re-parsing the compact JSON into a JToken and calling ToString produces indented
            // output.
            var s = Newtonsoft.Json.JsonConvert.SerializeObject(source);
            var parsed = JToken.Parse(s);
            return parsed.ToString();
        }

        /// <summary>
        /// Matching ignores case, so "red" parses to Red; unknown names throw.
        /// </summary>
        public static T ToEnum<T>(this String value) { return (T)Enum.Parse(typeof(T), value, true); }

        public static T DeSerializeJson<T>(this string source) {
            return JsonConvert.DeserializeObject<T>(source);
        }


        public static string TypeSearchAssemblies = null;
    }
}
