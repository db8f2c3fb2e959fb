// Stand-in for UnityEngine.GameObject: components, activation and the search by name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public enum SendMessageOptions {
        RequireReceiver,
        DontRequireReceiver
    }

    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool dontDestroyOnLoad;
        // a prefab: it never comes alive, it is only copied
        internal bool isAsset;
        // built by a scene or prefab that is not finished yet
        internal bool dormant;
        Transform mTransform;

        public GameObject() : this("New Game Object") {
        }

        public GameObject(string name) : this(name, new Type[0]) {
        }

        public GameObject(string name, params Type[] components) {
            this.name = name;
            Engine.Register(this);
            // Every object gets a RectTransform here, and AddComponent hands the same one back for
            // Transform or RectTransform. Unity gives a new object a plain Transform.
            mTransform = new RectTransform();
            mTransform.Attach(this);
            this.components.Add(mTransform);
            foreach (var t in components) {
                AddComponent(t);
            }
        }

        public Transform transform {
            get { return mTransform; }
        }

        public GameObject gameObject {
            get { return this; }
        }

        /// <summary>
        /// Any string is accepted as a tag here. Unity throws when the tag is set to one that is
        /// not defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf {
            get { return activeSelfFlag; }
        }

        public bool activeInHierarchy {
            get {
                for (var t = mTransform; t != null; t = t.parent) {
                    if (!t.gameObject.activeSelfFlag) { return false; }
                }
                return !isDestroyed;
            }
        }

        public void SetActive(bool value) {
            if (activeSelfFlag == value) { return; }
            var wasActive = activeInHierarchy;
            activeSelfFlag = value;
            if (wasActive != activeInHierarchy) {
                Engine.HierarchyActiveChanged(this, !wasActive);
            }
        }

        public bool CompareTag(string t) {
            return tag == t;
        }

        public Component AddComponent(Type componentType) {
            if (componentType == typeof(Transform) || componentType == typeof(RectTransform)) {
                return mTransform;
            }
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.Attach(this);
            components.Add(c);
            Serializer.FillDefaults(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public T AddComponent<T>() where T : Component {
            return (T)AddComponent(typeof(T));
        }

        internal void RemoveComponent(Component c) {
            components.Remove(c);
        }

        public Component GetComponent(Type type) {
            return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.isDestroyed);
        }

        public T GetComponent<T>() {
            var c = GetComponent(typeof(T));
            return c == null ? default(T) : (T)(object)c;
        }

        public Component[] GetComponents(Type type) {
            return components.Where(c => type.IsInstanceOfType(c) && !c.isDestroyed).ToArray();
        }

        public T[] GetComponents<T>() {
            return GetComponents(typeof(T)).Cast<T>().ToArray();
        }

        public T GetComponentInChildren<T>() {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive) {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>() {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive) {
            return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive) {
            var found = new List<Component>();
            CollectInChildren(this, type, includeInactive, found);
            return found.ToArray();
        }

        static void CollectInChildren(GameObject go, Type type, bool includeInactive, List<Component> found) {
            if (!includeInactive && !go.activeInHierarchy) { return; }
            found.AddRange(go.GetComponents(type));
            foreach (Transform child in go.transform) {
                CollectInChildren(child.gameObject, type, includeInactive, found);
            }
        }

        public T GetComponentInParent<T>() {
            return GetComponentsInParent<T>().FirstOrDefault();
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false) {
            var found = new List<T>();
            for (var t = mTransform; t != null; t = t.parent) {
                if (includeInactive || t.gameObject.activeInHierarchy) {
                    found.AddRange(t.gameObject.GetComponents<T>());
                }
            }
            return found.ToArray();
        }

        public void SendMessage(string methodName) {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value) {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options) {
            var received = false;
            foreach (var c in components.OfType<MonoBehaviour>().ToList()) {
                received |= Messages.Send(c, methodName, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver) {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void BroadcastMessage(string methodName) {
            BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) {
            var received = false;
            foreach (var c in GetComponentsInChildren<MonoBehaviour>()) {
                received |= Messages.Send(c, methodName, parameter);
            }
            if (!received && options == SendMessageOptions.RequireReceiver) {
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
            }
        }

        public static GameObject Find(string name) {
            foreach (var go in Engine.LiveObjects()) {
                if (!go.activeInHierarchy) { continue; }
                if (name.Contains("/")) {
                    var path = name.TrimStart('/');
                    var rootName = path.Split('/')[0];
                    if (go.transform.parent == null && go.name == rootName) {
                        var rest = path.Substring(rootName.Length).TrimStart('/');
                        var t = rest.Length == 0 ? go.transform : go.transform.Find(rest);
                        if (t != null && t.gameObject.activeInHierarchy) { return t.gameObject; }
                    }
                } else if (go.name == name) {
                    return go;
                }
            }
            return null;
        }
    }
}
