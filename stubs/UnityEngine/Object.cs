// Stand-in for UnityEngine.Object: identity, names, destruction, instantiation and the object search.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public class Object {
        static int nextId;
        readonly int instanceId = ++nextId;
        string objName = string.Empty;

        // destroyed for real (Unity's "fake null")
        internal bool isDestroyed;
        // Destroy was called; it happens at the end of the frame
        internal bool destroyPending;

        public virtual string name {
            get { return objName; }
            set { objName = value ?? string.Empty; }
        }

        public override string ToString() {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other) {
            var o = other as Object;
            if (ReferenceEquals(o, null) && other != null) { return false; }
            return this == o;
        }

        public override int GetHashCode() {
            return instanceId;
        }

        static bool IsAlive(Object o) {
            return !ReferenceEquals(o, null) && !o.isDestroyed;
        }

        public static bool operator ==(Object a, Object b) {
            if (ReferenceEquals(a, b)) { return true; }
            if (ReferenceEquals(a, null)) { return !IsAlive(b); }
            if (ReferenceEquals(b, null)) { return !IsAlive(a); }
            return false;
        }

        public static bool operator !=(Object a, Object b) {
            return !(a == b);
        }

        public static implicit operator bool(Object exists) {
            return IsAlive(exists);
        }

        public static void Destroy(Object obj) {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t) {
            if (!IsAlive(obj)) { return; }
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target) {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) { go.transform.root.gameObject.dontDestroyOnLoad = true; }
        }

        public static Object Instantiate(Object original) {
            return Instantiate(original, null, false);
        }

        public static Object Instantiate(Object original, Transform parent) {
            return Instantiate(original, parent, false);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) {
            if (original == null) { throw new ArgumentException("The Object you want to instantiate is null."); }
            return Cloner.Clone(original, parent, instantiateInWorldSpace);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
            return Instantiate(original, position, rotation, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) {
            var copy = Instantiate(original, parent, true);
            var t = copy is GameObject ? ((GameObject)copy).transform : (copy as Component)?.transform;
            if (t != null) {
                t.position = position;
                t.rotation = rotation;
            }
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object {
            return (T)Instantiate((Object)original, parent);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
            return (T)Instantiate((Object)original, position, rotation);
        }

        public static T FindObjectOfType<T>() where T : Object {
            return (T)FindObjectOfType(typeof(T));
        }

        public static T[] FindObjectsOfType<T>() where T : Object {
            return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        }

        public static Object FindObjectOfType(Type type) {
            return FindObjectsOfType(type).FirstOrDefault();
        }

        public static Object[] FindObjectsOfType(Type type) {
            var found = new List<Object>();
            foreach (var go in Engine.LiveObjects()) {
                if (!go.activeInHierarchy) { continue; }
                if (type.IsInstanceOfType(go)) { found.Add(go); }
                foreach (var c in go.components) {
                    if (type.IsInstanceOfType(c) && !c.destroyPending) { found.Add(c); }
                }
            }
            return found.ToArray();
        }
    }
}
