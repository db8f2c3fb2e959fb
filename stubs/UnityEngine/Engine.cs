// The stand-in's frame loop, in place of the Unity player: object lifecycle, coroutines, Invoke,
// destruction at the end of the frame, and the scenes and prefabs that the start registers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine {
    public static class Engine {
        // seconds of game time a frame lasts
        public const float FrameStep = 0.05f;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeItem> invokes = new List<InvokeItem>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<string> sceneOrder = new List<string>();
        static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        static List<GameObject> building;
        static string pendingScene;
        static bool endOfFrame;

        internal static Scene ActiveScene;

        // a scene or prefab is being built: what is added now is what the scene holds
        internal static bool Building {
            get { return building != null; }
        }
        public static bool QuitRequested { get; internal set; }

        class InvokeItem {
            public MonoBehaviour target;
            public string method;
            public float time;
        }

        // ---- the start's registration ----

        // A scene: the builder creates its GameObjects, adds their components and sets the fields the code needs.
        public static void RegisterScene(string name, Action build) {
            if (!scenes.ContainsKey(name)) { sceneOrder.Add(name); }
            scenes[name] = build;
        }

        public static IList<string> SceneNames {
            get { return sceneOrder; }
        }

        // A prefab that Resources.Load finds under this path.
        public static void RegisterPrefab(string path, Func<GameObject> build) {
            prefabBuilders[path] = build;
            prefabs.Remove(path);
        }

        internal static GameObject LoadPrefab(string path) {
            GameObject go;
            if (prefabs.TryGetValue(path, out go) && go != null) { return go; }
            Func<GameObject> build;
            if (!prefabBuilders.TryGetValue(path, out build)) { return null; }
            go = Prefab(build);
            prefabs[path] = go;
            return go;
        }

        // A prefab that no path names, for a field that holds it.
        public static GameObject Prefab(Func<GameObject> build) {
            GameObject root = null;
            var made = Build(() => root = build(), true, true);
            foreach (var go in made) {
                go.isAsset = true;
                go.dormant = false;
            }
            return root;
        }

        static List<GameObject> Build(Action build, bool fillReferences = true, bool prefab = false) {
            var outer = building;
            building = new List<GameObject>();
            List<GameObject> made;
            try {
                build();
                if (fillReferences) { Serializer.FillSceneReferences(building, prefab); }
            } finally {
                made = building;
                building = outer;
            }
            if (outer != null && !prefab) { outer.AddRange(made); }
            return made;
        }

        // Removes every object, scene, prefab and pending call: a fresh player.
        public static void Reset() {
            foreach (var go in objects.ToList()) {
                go.isDestroyed = true;
                foreach (var c in go.components) { c.isDestroyed = true; }
            }
            objects.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroys.Clear();
            scenes.Clear();
            sceneOrder.Clear();
            prefabBuilders.Clear();
            prefabs.Clear();
            pendingScene = null;
            QuitRequested = false;
            ActiveScene = new Scene();
            Time.Reset();
            Screen.Reset();
            QualitySettings.Reset();
            Input.Reset();
            GUI.EndFrame();
        }

        // ---- the frame loop ----

        public static void Run(Func<bool> stop = null) {
            // Leaving this loop destroys nothing, so no OnDisable or OnDestroy follows the quit,
            // unlike Unity's player.
            while (!QuitRequested && (stop == null || !stop())) {
                Step();
            }
        }

        /// <summary>
        /// Unlike Unity's player loop, a frame here calls no FixedUpdate and runs no physics,
        /// animation or rendering, and OnGUI runs once per frame rather than once for each GUI
        /// event.
        /// </summary>
        public static void Step() {
            Time.Advance(FrameStep);
            endOfFrame = false;
            foreach (var c in Behaviours()) {
                if (!c.started && c.enabled && Alive(c)) { CallStart(c); }
            }
            // the scripts of this frame: one added later starts in the next
            var behaviours = Behaviours();
            foreach (var c in behaviours) {
                if (c.started && c.enabled && Alive(c)) { Messages.Invoke(c, "Update"); }
            }
            StepCoroutines();
            StepInvokes();
            foreach (var c in behaviours) {
                if (c.started && c.enabled && Alive(c)) { Messages.Invoke(c, "LateUpdate"); }
            }
            foreach (var c in behaviours) {
                if (c.started && c.enabled && Alive(c)) { Messages.Invoke(c, "OnGUI"); }
            }
            GUI.EndFrame();
            endOfFrame = true;
            StepCoroutines();
            // Objects are destroyed after the end-of-frame coroutines have run, whereas Unity
            // destroys them before rendering and so before WaitForEndOfFrame resumes.
            ProcessDestroys();
            Input.EndFrame();
            if (pendingScene != null) {
                var name = pendingScene;
                pendingScene = null;
                SwitchScene(name);
            }
        }

        static List<MonoBehaviour> Behaviours() {
            return objects.Where(go => !go.isAsset && !go.dormant).SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
        }

        static bool Alive(Component c) {
            return !c.isDestroyed && c.gameObject.activeInHierarchy && !c.gameObject.isAsset && !c.gameObject.dormant;
        }

        static void CallStart(MonoBehaviour c) {
            c.started = true;
            var result = Messages.Call(c, "Start", null, true);
            var routine = result as IEnumerator;
            if (routine != null) { StartCoroutine(c, routine); }
        }

        internal static IEnumerable<GameObject> AllLiveObjects() {
            return objects.Where(go => !go.isAsset && !go.isDestroyed).ToList();
        }

        internal static IEnumerable<GameObject> LiveObjects() {
            return objects.Where(go => !go.isAsset && !go.dormant && !go.isDestroyed).ToList();
        }

        // ---- lifecycle ----

        internal static void Register(GameObject go) {
            objects.Add(go);
            if (building != null) {
                go.dormant = true;
                building.Add(go);
            }
        }

        internal static void ComponentAdded(Component c) {
            var go = c.gameObject;
            if (go.isAsset || go.dormant || !go.activeInHierarchy) { return; }
            Awaken(c);
        }

        static void Awaken(Component c) {
            if (c.isDestroyed) { return; }
            if (!c.awoken) {
                c.awoken = true;
                if (c is MonoBehaviour) { Messages.Invoke((MonoBehaviour)c, "Awake"); }
            }
            var b = c as Behaviour;
            if (b != null && b.enabled && !b.enabledCalled && c.gameObject.activeInHierarchy) {
                b.enabledCalled = true;
                if (b is MonoBehaviour) { Messages.Invoke((MonoBehaviour)b, "OnEnable"); }
            }
        }

        static void Disable(Component c) {
            var mb = c as MonoBehaviour;
            if (mb == null) { return; }
            StopCoroutines(mb, co => true);
            if (mb.enabledCalled) {
                mb.enabledCalled = false;
                Messages.Invoke(mb, "OnDisable");
            }
        }

        internal static void HierarchyActiveChanged(GameObject go, bool nowActive) {
            if (go.isAsset || go.dormant) { return; }
            var list = new List<Component>();
            Collect(go, list);
            foreach (var c in list) {
                if (nowActive) { Awaken(c); } else { Disable(c); }
            }
        }

        // the components under go whose activity follows go's
        static void Collect(GameObject go, List<Component> list) {
            list.AddRange(go.components);
            foreach (Transform child in go.transform) {
                if (child.gameObject.activeSelf) { Collect(child.gameObject, list); }
            }
        }

        internal static void EnabledChanged(Behaviour b) {
            var go = b.gameObject;
            if (go == null || go.isAsset || go.dormant || !go.activeInHierarchy || !b.awoken) { return; }
            if (b.enabled) {
                Awaken(b);
            } else if (b.enabledCalled) {
                b.enabledCalled = false;
                if (b is MonoBehaviour) { Messages.Invoke((MonoBehaviour)b, "OnDisable"); }
            }
        }

        // Brings a finished scene or instantiated tree to life: Awake and OnEnable in creation order.
        internal static void Awaken(IEnumerable<GameObject> made) {
            var list = made.Where(go => !go.isAsset).ToList();
            foreach (var go in list) { go.dormant = false; }
            foreach (var go in list) {
                if (go.isDestroyed || !go.activeInHierarchy) { continue; }
                foreach (var c in go.components.ToList()) { Awaken(c); }
            }
        }

        // Makes a copy dormant and brings it to life, unless a scene or prefab is being built around it.
        internal static void BuildCopy(Action copy) {
            var outer = building != null;
            var made = Build(copy, false);
            if (!outer) { Awaken(made); }
        }

        internal static void ScheduleDestroy(Object obj, float t) {
            obj.destroyPending = true;
            pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        static void ProcessDestroys() {
            var due = pendingDestroys.Where(p => p.Value <= Time.time).ToList();
            foreach (var p in due) {
                pendingDestroys.Remove(p);
                if (!p.Key.isDestroyed) { DestroyNow(p.Key); }
            }
        }

        internal static void DestroyNow(Object obj) {
            var go = obj as GameObject;
            if (go != null) {
                DestroyTree(go);
                if (go.transform.parent != null) { go.transform.parent.children.Remove(go.transform); }
                return;
            }
            var c = obj as Component;
            if (c != null) {
                // Destroying a Transform is ignored without a word here; Unity also keeps it but
                // logs an error.
                if (c is Transform) { return; }
                DestroyComponent(c);
                c.gameObject.RemoveComponent(c);
                return;
            }
            obj.isDestroyed = true;
        }

        static void DestroyTree(GameObject go) {
            foreach (Transform child in go.transform) { DestroyTree(child.gameObject); }
            foreach (var c in go.components.ToList()) { DestroyComponent(c); }
            go.isDestroyed = true;
            objects.Remove(go);
        }

        static void DestroyComponent(Component c) {
            if (c.isDestroyed) { return; }
            Disable(c);
            var mb = c as MonoBehaviour;
            if (mb != null) {
                StopCoroutines(mb, co => true);
                CancelInvokes(mb);
                if (mb.awoken) { Messages.Invoke(mb, "OnDestroy"); }
            }
            c.isDestroyed = true;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
            var co = new Coroutine(owner, routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which) {
            foreach (var co in coroutines.Where(c => c.Owner == owner && which(c)).ToList()) {
                co.Finish();
                coroutines.Remove(co);
            }
        }

        static void StepCoroutines() {
            foreach (var co in coroutines.ToList()) {
                if (co.Done) { coroutines.Remove(co); continue; }
                if (!Alive(co.Owner)) { continue; }
                if (co.Ready(endOfFrame)) { Advance(co); }
                if (co.Done) { coroutines.Remove(co); }
            }
        }

        // runs the coroutine to its next yield
        static void Advance(Coroutine co) {
            while (true) {
                var top = co.Stack.Peek();
                bool more;
                try {
                    more = top.MoveNext();
                } catch (Exception ex) {
                    Debug.LogException(ex);
                    co.Finish();
                    return;
                }
                if (!more) {
                    co.Stack.Pop();
                    if (co.Stack.Count == 0) {
                        co.Finish();
                        return;
                    }
                    continue;
                }
                var yielded = top.Current;
                var nested = yielded as IEnumerator;
                if (nested != null) {
                    co.Stack.Push(nested);
                    continue;
                }
                co.Wait(yielded);
                return;
            }
        }

        // ---- Invoke ----

        internal static void ScheduleInvoke(MonoBehaviour target, string method, float time) {
            invokes.Add(new InvokeItem { target = target, method = method, time = Time.time + time });
        }

        internal static void CancelInvokes(MonoBehaviour target) {
            invokes.RemoveAll(i => i.target == (object)target);
        }

        static void StepInvokes() {
            foreach (var i in invokes.Where(i => i.time <= Time.time).ToList()) {
                if (i.target.isDestroyed) { invokes.Remove(i); continue; }
                if (!i.target.gameObject.activeInHierarchy) { continue; }
                invokes.Remove(i);
                Messages.Invoke(i.target, i.method);
            }
        }

        // ---- scenes ----

        internal static void RequestScene(string name) {
            if (!scenes.ContainsKey(name)) {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            pendingScene = name;
        }

        // Loads the scene at once: used for the first scene, and at the end of a frame.
        public static void LoadScene(string name) {
            if (!scenes.ContainsKey(name)) { throw new ArgumentException("No scene registered as " + name); }
            SwitchScene(name);
        }

        static void SwitchScene(string name) {
            foreach (var go in objects.Where(o => o.transform.parent == null && !o.isAsset && !o.dontDestroyOnLoad).ToList()) {
                DestroyNow(go);
            }
            ActiveScene = new Scene(name);
            var made = Build(scenes[name]);
            Awaken(made);
            SceneManager.RaiseSceneLoaded(ActiveScene);
        }
    }
}
