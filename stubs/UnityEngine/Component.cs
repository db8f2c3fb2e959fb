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

        public bool CompareTag(string t) {
            return mGameObject.CompareTag(t);
        }

        public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return mGameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return mGameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return mGameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return mGameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return mGameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return mGameObject.GetComponentInParent<T>(); }

        public void SendMessage(string methodName) { mGameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { mGameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { mGameObject.SendMessage(methodName, value, options); }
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
        public Coroutine StartCoroutine(IEnumerator routine) {
            if (routine == null) { throw new NullReferenceException("routine is null"); }
            if (!gameObject.activeInHierarchy || isDestroyed) {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine) {
            Engine.StopCoroutines(this, c => c == routine);
        }

        public void StopAllCoroutines() {
            Engine.StopCoroutines(this, c => true);
        }

        public void Invoke(string methodName, float time) {
            Engine.ScheduleInvoke(this, methodName, time);
        }
    }
}
