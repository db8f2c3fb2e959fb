// Stand-in for Unity's serializer: default values of serialized fields, the references a scene holds,
// and the copy that Instantiate makes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    internal static class Serializer {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int MaxDepth = 7;

        static readonly Type[] engineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(object) };

        static bool IsStandIn(Type t) {
            return t.Assembly == typeof(Object).Assembly;
        }

        // Unity's rule for the game's fields (public or [SerializeField]); a stand-in component's own state is all its fields
        internal static IEnumerable<FieldInfo> SerializedFields(Type type) {
            for (var t = type; t != null && Array.IndexOf(engineBases, t) < 0; t = t.BaseType) {
                foreach (var f in t.GetFields(Flags)) {
                    if (f.IsInitOnly || f.IsLiteral || (f.Attributes & FieldAttributes.NotSerialized) != 0) { continue; }
                    if (!IsStandIn(t) && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) { continue; }
                    if (!IsStandIn(t) && typeof(Delegate).IsAssignableFrom(f.FieldType)) { continue; }
                    // no system collection but a list: a copy keeps what its initializer made
                    var ft = f.FieldType;
                    if (!IsStandIn(t) && ft.IsGenericType && ft.Namespace == "System.Collections.Generic" && ft.GetGenericTypeDefinition() != typeof(List<>)) { continue; }
                    yield return f;
                }
            }
        }

        static bool IsSerializableClass(Type t) {
            return t.IsClass && !t.IsAbstract && (t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Object).IsAssignableFrom(t)
                && t != typeof(string) && !t.IsArray && !t.IsGenericType && t.GetConstructor(Type.EmptyTypes) != null;
        }

        static object DefaultFor(Type t) {
            if (t == typeof(string)) { return string.Empty; }
            if (t.IsArray) { return Array.CreateInstance(t.GetElementType(), 0); }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) { return Activator.CreateInstance(t); }
            if (typeof(Events.UnityEventBase).IsAssignableFrom(t) && !t.IsAbstract) { return Activator.CreateInstance(t); }
            if (IsSerializableClass(t)) { return Activator.CreateInstance(t); }
            return null;
        }

        // a null string, array, list, UnityEvent or [Serializable] class gets a value
        internal static void FillDefaults(object target, int depth = 0) {
            if (depth > MaxDepth) { return; }
            foreach (var f in SerializedFields(target.GetType())) {
                if (f.FieldType.IsValueType || f.GetValue(target) != null) { continue; }
                var value = DefaultFor(f.FieldType);
                if (value == null) { continue; }
                f.SetValue(target, value);
                if (!(value is string) && !(value is IList)) { FillDefaults(value, depth + 1); }
            }
        }

        // A scene holds what its fields point at: a null GameObject or component field of an object that a
        // scene or prefab built gets a blank child carrying that component. A field for one of the game's
        // scripts points at that script on the object, above it or on a root object of the build, or at the
        // one of its kind elsewhere unless another field of the object has it; a prefab holds no other
        // scene's scripts.
        internal static void FillSceneReferences(List<GameObject> built, bool prefab) {
            foreach (var go in built.ToList()) {
                foreach (var c in go.components.OfType<MonoBehaviour>().ToList()) {
                    FillReferences(c, go, built, prefab, new List<Type> { c.GetType() });
                }
            }
        }

        static void FillReferences(Component c, GameObject owner, List<GameObject> built, bool prefab, List<Type> chain) {
            if (chain.Count > MaxDepth) { return; }
            var madeHere = new List<Component>();
            foreach (var f in SerializedFields(c.GetType())) {
                if (IsStandIn(f.DeclaringType)) { continue; }
                var t = f.FieldType;
                if (t == typeof(GUISkin)) {
                    // the scene's skin asset: the default one
                    if (f.GetValue(c) as Object == null) { f.SetValue(c, GUI.skin); }
                    continue;
                }
                var isGameObject = t == typeof(GameObject);
                if (!isGameObject && (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract || t == typeof(Component))) { continue; }
                if (f.GetValue(c) as Object != null) { continue; }
                if (!isGameObject && !IsStandIn(t)) {
                    var all = built.SelectMany(b => b.components).Where(t.IsInstanceOfType).ToList();
                    var existing = all.FirstOrDefault(x => Reachable(owner, x.gameObject));
                    if (existing == null && all.Count == 1 && !madeHere.Contains(all[0])) {
                        existing = all[0];
                    }
                    if (existing != null) {
                        f.SetValue(c, existing);
                        continue;
                    }
                    if (chain.Contains(t) || prefab) { continue; }
                }
                var child = new GameObject(f.Name);
                child.transform.SetParent(owner.transform, false);
                if (isGameObject) {
                    f.SetValue(c, child);
                    continue;
                }
                var added = child.AddComponent(t);
                madeHere.Add(added);
                f.SetValue(c, added);
                if (added is MonoBehaviour) {
                    FillReferences(added, child, built, prefab, new List<Type>(chain) { t });
                }
            }
        }

        // a script a field reaches on its own: on the object or above it, or on a root object (a manager)
        static bool Reachable(GameObject owner, GameObject target) {
            if (target.transform.parent == null) { return true; }
            for (var t = owner.transform; t != null; t = t.parent) {
                if (t.gameObject == target) { return true; }
            }
            return false;
        }

        // ---- Instantiate ----

        internal static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth) {
            if (value == null) { return null; }
            var uo = value as Object;
            if (!ReferenceEquals(uo, null)) {
                Object mapped;
                return map.TryGetValue(uo, out mapped) ? mapped : uo;
            }
            if (value is string || type.IsPrimitive || type.IsEnum || value.GetType().IsValueType) { return value; }
            if (depth > MaxDepth) { return value; }
            var arr = value as Array;
            if (arr != null) {
                var copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                for (var i = 0; i < arr.Length; i++) {
                    copy.SetValue(CopyValue(arr.GetValue(i), arr.GetType().GetElementType(), map, depth + 1), i);
                }
                return copy;
            }
            var vt = value.GetType();
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>)) {
                var list = (IList)Activator.CreateInstance(vt);
                var et = vt.GetGenericArguments()[0];
                foreach (var item in (IList)value) { list.Add(CopyValue(item, et, map, depth + 1)); }
                return list;
            }
            if (IsSerializableClass(vt)) {
                var copy = Activator.CreateInstance(vt);
                CopyFields(value, copy, map, depth + 1);
                var ev = value as Events.UnityEventBase;
                if (ev != null) { ((Events.UnityEventBase)copy).CopyListeners(ev, d => Retarget(d, map)); }
                return copy;
            }
            return value;
        }

        // A listener whose target lies inside the copied objects calls the copy: a method of a copied
        // object is bound to the copy, a lambda gets a copy of what it captured with those objects mapped.
        static Delegate Retarget(Delegate call, Dictionary<Object, Object> map) {
            var target = Retarget(call.Target, map);
            return ReferenceEquals(target, call.Target) ? call : Delegate.CreateDelegate(call.GetType(), target, call.Method);
        }

        static object Retarget(object target, Dictionary<Object, Object> map) {
            if (target == null) { return null; }
            var uo = target as Object;
            if (!ReferenceEquals(uo, null)) {
                Object mapped;
                return map.TryGetValue(uo, out mapped) ? mapped : target;
            }
            var d = target as Delegate;
            if (d != null) { return Retarget(d, map); }
            if (!target.GetType().IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false)) { return target; }
            object copy = null;
            foreach (var f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
                var value = f.GetValue(target);
                var mapped = Retarget(value, map);
                if (ReferenceEquals(mapped, value)) { continue; }
                copy = copy ?? ShallowCopy.Invoke(target, null);
                f.SetValue(copy, mapped);
            }
            return copy ?? target;
        }

        static readonly MethodInfo ShallowCopy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth) {
            foreach (var f in SerializedFields(from.GetType())) {
                f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, depth));
            }
        }
    }
}
