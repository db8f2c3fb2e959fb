// Stand-in for UnityEngine.Events: events with runtime listeners. There is no inspector wiring apart: the
// listeners that the start adds while it builds a scene or a prefab stand in for it, as the persistent ones
// that Instantiate copies with the object.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase {
        [NonSerialized]
        internal List<Delegate> listeners = new List<Delegate>();
        [NonSerialized]
        internal List<Delegate> persistent = new List<Delegate>();

        internal void Add(Delegate call) {
            listeners.Add(call);
            if (Engine.Building) { persistent.Add(call); }
        }

        internal void Remove(Delegate call) {
            listeners.Remove(call);
            persistent.Remove(call);
        }

        public void RemoveAllListeners() {
            listeners.Clear();
            persistent.Clear();
        }

        public int GetPersistentEventCount() {
            return listeners.Count;
        }

        // a copy's listeners: the scene's, each pointed at the copy of what it calls
        internal void CopyListeners(UnityEventBase from, Func<Delegate, Delegate> retarget) {
            foreach (var call in from.persistent) {
                var copy = retarget(call);
                listeners.Add(copy);
                persistent.Add(copy);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }

        public void Invoke() {
            foreach (UnityAction l in listeners.ToArray()) { l(); }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase {
        public void AddListener(UnityAction<T0> call) { Add(call); }

        public void Invoke(T0 arg0) {
            foreach (UnityAction<T0> l in listeners.ToArray()) { l(arg0); }
        }
    }
}
