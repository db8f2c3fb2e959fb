// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: the scripting surface and coroutines.
using System;
using System.Collections;
using System.Linq;

namespace UnityEngine {
    public class Component : Object {
        GameObject mGameObject;

        // lifecycle state kept by the frame loop
        internal bool awoken;
        internal bool enabledCalled;
        internal bool started;

        internal void Attach(GameObject go) {
            mGameObject = go;
        }

        public GameObject gameObject {
            get { return mGameObject; }
        }

        public Transform transform {
            get { return mGameObject.transform; }
        }

        public override string name {
            get { return mGameObject != null ? mGameObject.name : base.name; }
            set { if (mGameObject != null) { mGameObject.name = value; } else { base.name = value; } }
        }

        public string tag {
            get { return mGameObject.tag; }
            set { mGameObject.tag = value; }
        }

        public bool CompareTag(string t) {
            return mGameObject.CompareTag(t);
        }

        public Component GetComponent(Type type) { return mGameObject.GetComponent(type); }
        public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
        public Component GetComponent(string type) { return mGameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return mGameObject.GetComponents<T>(); }
        public Component[] GetComponents(Type type) { return mGameObject.GetComponents(type); }
        public T GetComponentInChildren<T>() { return mGameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return mGameObject.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type) { return mGameObject.GetComponentInChildren(type); }
        public T[] GetComponentsInChildren<T>() { return mGameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return mGameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return mGameObject.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return mGameObject.GetComponentsInParent<T>(includeInactive); }

        public void SendMessage(string methodName) { mGameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { mGameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { mGameObject.SendMessage(methodName, value, options); }
        public void SendMessage(string methodName, SendMessageOptions options) { mGameObject.SendMessage(methodName, options); }
        public void BroadcastMessage(string methodName) { mGameObject.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, object parameter) { mGameObject.BroadcastMessage(methodName, parameter); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { mGameObject.BroadcastMessage(methodName, parameter, options); }
    }

    public class Behaviour : Component {
        bool mEnabled = true;

        public bool enabled {
            get { return mEnabled; }
            set {
                if (mEnabled == value) { return; }
                mEnabled = value;
                Engine.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled {
            get { return mEnabled && gameObject != null && gameObject.activeInHierarchy && awoken; }
        }
    }

    public class MonoBehaviour : Behaviour {
        public bool useGUILayout { get; set; } = true;

        public static void print(object message) {
            Debug.Log(message);
        }

        public Coroutine StartCoroutine(IEnumerator routine) {
            if (routine == null) { throw new NullReferenceException("routine is null"); }
            if (!gameObject.activeInHierarchy || isDestroyed) {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName) {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value) {
            var routine = Messages.Call(this, methodName, value) as IEnumerator;
            if (routine == null) {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            if (!gameObject.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(Coroutine routine) {
            Engine.StopCoroutines(this, c => c == routine);
        }

        public void StopCoroutine(IEnumerator routine) {
            Engine.StopCoroutines(this, c => c.Root == routine);
        }

        public void StopCoroutine(string methodName) {
            Engine.StopCoroutines(this, c => c.MethodName == methodName);
        }

        public void StopAllCoroutines() {
            Engine.StopCoroutines(this, c => true);
        }

        public void Invoke(string methodName, float time) {
            Engine.ScheduleInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate) {
            Engine.ScheduleInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke() {
            Engine.CancelInvokes(this, null);
        }

        public void CancelInvoke(string methodName) {
            Engine.CancelInvokes(this, methodName);
        }

        public bool IsInvoking(string methodName) {
            return Engine.IsInvoking(this, methodName);
        }

        public bool IsInvoking() {
            return Engine.IsInvoking(this, null);
        }
    }
}
