/*
 * Turns parsed JSON into an instance of a requested runtime type by walking the token tree
 * recursively. The type-driven DeserializeObject dispatches on token kind. Scalar values are
 * matched against a small set of primitive target types, objects go to DeserializeJObject and
 * arrays go to DeserializeArray. Each of these calls back into DeserializeObject for every nested
 * value, passing the member or element type. Object members are looked up by JSON key through
 * ClassInfo and written through Set, which wraps failures so that nested errors name each field on
 * the way down.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Reflection;

namespace qualenia.json {
    public static class QualeniaJson {
        /// <summary>
        /// The whole string is parsed first, so malformed JSON fails inside JToken.Parse before any
        /// target object is created.
        /// </summary>
        public static T DeserializeObject<T>(string inp) {
            return DeserializeObject<T>(JToken.Parse(inp));
        }

        static void Set(object target, QualeniaGetterSetter field, JToken v) {
            try {
                field.Set(target, DeserializeObject(v, field.FieldType));
            } catch (Exception e) {
                // Each recursion level adds its own field and type name to the message, so a
                // failure deep in a tree reports the whole chain of fields that led to it.
                throw new ArgumentException("Error settings " + field.Name + " on " + target.GetType().Name + ": " + e);
            }
        }

        public static object DeserializeObject(JToken inp, Type typ) {
            // A JSON null returns null straight away, whatever the requested type is.
            if (inp.Type == JTokenType.Null)
                return null;
            else if (inp is JValue) {
                if (inp.Type == JTokenType.String && typ == typeof(string))
                    return ((JValue)inp).Value<string>();
                if (inp.Type == JTokenType.Integer && typ == typeof(int))
                    return ((JValue)inp).Value<int>();
                // Enums are read only from their integer value, so a string token aimed at an enum
                // target falls through to the exception below.
                if (inp.Type == JTokenType.Integer && typ.IsEnum) {
                    var val = ((JValue)inp).Value<int>();
                    return Enum.ToObject(typ, val);
                }
                if (inp.Type == JTokenType.Boolean && typ == typeof(bool))
                    return ((JValue)inp).Value<bool>();
                // Integer tokens are accepted for double and float targets, so 3 becomes 3.0. A
                // Float token such as 3.5 aimed at an int target is not converted and throws
                // instead.
                if ((inp.Type == JTokenType.Float || inp.Type == JTokenType.Integer) && typ == typeof(double))
                    return ((JValue)inp).Value<double>();
                if ((inp.Type == JTokenType.Float || inp.Type == JTokenType.Integer) && typ == typeof(float))
                    return ((JValue)inp).Value<float>();
                if (inp.Type == JTokenType.Date && typ == typeof(DateTime))
                    return ((JValue)inp).Value<DateTime>();
                // Every other pairing ends here, for example long, decimal, or a string aimed at
                // an int.
                throw new ArgumentException("Unable to handle token type " + inp.Type + " target " + typ.Name);
            } else if (inp is JObject)
                return DeserializeJObject(inp as JObject, typ);
            else if (inp is JArray)
                return DeserializeArray(inp as JArray, typ);
            else throw new ArgumentException("Invalid token type " + inp.Type);
        }

        public static object DeserializeJObject(JObject inp, Type typ) {
            // Dictionary targets must use string keys. The instance is created before the key type
            // is checked.
            if (typ.IsGenericType && typ.GetGenericTypeDefinition() == typeof(Dictionary<,>)) {
                var res = Activator.CreateInstance(typ) as System.Collections.IDictionary;
                if (typ.GetGenericArguments()[0] != typeof(string))
                    throw new ArgumentException("Can only deserialize to Dictionary<string,>");
                var subtyp = typ.GetGenericArguments()[1];
                foreach (var vv in inp) {
                    res[vv.Key] = DeserializeObject(vv.Value, subtyp);
                }
                return res;
            } else {
                // The target type needs a parameterless constructor. Members that are absent from
                // the JSON keep whatever values that constructor gave them.
                var target = Activator.CreateInstance(typ); ;
                var info = new ClassInfo(target.GetType());
                foreach (var vv in inp) {
                    var field = info.GetField(vv.Key);
                    // JSON keys that have no matching member are skipped silently rather than
                    // reported.
                    if (field != null)
                        Set(target, field, vv.Value);

                }
                return target;
            }
        }
        public static object DeserializeArray(JArray inp, Type typ) {
            // Only List<T> and arrays are supported here, and any other collection type throws
            // below.
            if (typ.IsGenericType && typ.GetGenericTypeDefinition() == typeof(List<>)) {
                var list = Activator.CreateInstance(typ) as IList;
                var subtyp = typ.GetGenericArguments()[0];
                for (int i = 0; i < inp.Count; i++) {
                    list.Add(DeserializeObject(inp[i], subtyp));
                }
                return list;
            } else if (typ.IsArray) {
                // The array is sized from the token count up front, so each element can be placed
                // by its index.
                var array = Array.CreateInstance(typ.GetElementType(), inp.Count);
                for (int i = 0; i < inp.Count; i++) {
                    array.SetValue(DeserializeObject(inp[i], typ.GetElementType()), i);
                }
                return array;
            } else throw new ArgumentException("Unable to handle array for " + typ.Name);
        }

        public static T DeserializeObject<T>(JToken inp) {
            var res = DeserializeObject(inp, typeof(T));
            // The boxed object result is cast back to T for the caller.
            return (T)(res);
        }

        static T NewObject<T>() {
            return Activator.CreateInstance<T>();
        }
    }
}
