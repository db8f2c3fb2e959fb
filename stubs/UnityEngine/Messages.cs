// Stand-in for Unity's message dispatch: methods found by name on the most-derived type, private ones too.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    internal static class Messages {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string, bool), MethodInfo> cache = new Dictionary<(Type, string, bool), MethodInfo>();

        static MethodInfo Find(Type type, string name, bool withArgument) {
            var key = (type, name, withArgument);
            MethodInfo found;
            if (cache.TryGetValue(key, out found)) { return found; }
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
                foreach (var m in t.GetMethods(Flags)) {
                    if (m.Name != name || m.IsGenericMethodDefinition) { continue; }
                    var count = m.GetParameters().Length;
                    if (count == 0 || (withArgument && count == 1)) {
                        if (found == null || count == 1) { found = m; }
                    }
                }
                if (found != null) { break; }
            }
            cache[key] = found;
            return found;
        }

        // Calls a lifecycle message if the script has it; an exception is logged, as Unity does.
        internal static void Invoke(MonoBehaviour target, string name) {
            Call(target, name, null, true);
        }

        // Calls the method by name; returns what it returns. Exceptions are logged when logErrors is set.
        internal static object Call(MonoBehaviour target, string name, object arg, bool logErrors = false) {
            var m = Find(target.GetType(), name, arg != null);
            if (m == null) { return null; }
            try {
                var args = m.GetParameters().Length == 1 ? new[] { arg } : new object[0];
                return m.Invoke(target, args);
            } catch (TargetInvocationException ex) {
                if (!logErrors) { throw ex.InnerException; }
                Debug.LogException(ex.InnerException);
                return null;
            }
        }

        // SendMessage: true when the script has the method
        internal static bool Send(MonoBehaviour target, string name, object arg) {
            var m = Find(target.GetType(), name, true);
            if (m == null) { return false; }
            try {
                m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : new object[0]);
            } catch (TargetInvocationException ex) {
                Debug.LogException(ex.InnerException);
            }
            return true;
        }
    }
}
