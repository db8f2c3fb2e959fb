/*
 * Collects every object assignable to T reachable from a root by walking enumerables and instance
 * properties recursively. A shared set of visited objects stops cycles and repeat visits, strings
 * are skipped, enumerables are searched through their items only, and only objects whose type name
 * starts with the checked prefix are matched and have their properties explored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;

namespace LorviNia {
    public static class ReflectionExtension {
        public static List<T> FindAllInstances<T>(this object obj) where T : class {
            var exploredObjects = new HashSet<object>();
            var found = new List<T>();

            FindAllInstances(obj, exploredObjects, found);

            return found;
        }

        static void FindAllInstances<T>(object value, HashSet<object> exploredObjects, List<T> found) where T : class {
            if (value == null)
                return;

            if (exploredObjects.Contains(value))
                return;

            // Marked as explored before recursing, so a cycle back to this object returns at once.
            exploredObjects.Add(value);

            if (value is string)
                return;
            var vEnum = value as IEnumerable;
            if(vEnum != null) {
                foreach (var o in vEnum) {
                    FindAllInstances(o, exploredObjects, found);
                }
                // A collection is neither matched itself nor has its properties read; only its
                // items are searched.
                return;
            }

            // bail out if not in our assembly
            if (!value.GetType().ToString().StartsWith("EpicServerCore")) return;
            {
                var tVal = value as T;
                if (tVal != null) {
                    found.Add(tVal);
                }
            }

            var type = value.GetType();

            var fields = type.GetProperties(
                BindingFlags.GetProperty
                | BindingFlags.NonPublic
                | BindingFlags.Public
                | BindingFlags.Instance);

            foreach (var info in fields) {
                if (info.GetIndexParameters().Any()) {
                    // skip indexers
                    continue;
                }

                // Property getters run here, so any side effects or exceptions in them happen
                // during the search.
                var fieldValue = info.GetValue(value, null);

                FindAllInstances(fieldValue, exploredObjects, found);
            }
        }
    }
}
