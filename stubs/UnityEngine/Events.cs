// Stand-in for UnityEngine.Events: events with runtime listeners. There is no inspector wiring apart: the
// listeners that the start adds stand in for it, so every listener counts as a persistent one.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase {
        public abstract void RemoveAllListeners();

        internal abstract int ListenerCount { get; }

        public int GetPersistentEventCount() {
            return ListenerCount;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase {
        [NonSerialized]
        List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public override void RemoveAllListeners() { listeners.Clear(); }
        internal override int ListenerCount { get { return listeners.Count; } }

        public void Invoke() {
            foreach (var l in listeners.ToArray()) { l(); }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase {
        [NonSerialized]
        List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public override void RemoveAllListeners() { listeners.Clear(); }
        internal override int ListenerCount { get { return listeners.Count; } }

        public void Invoke(T0 arg0) {
            foreach (var l in listeners.ToArray()) { l(arg0); }
        }
    }
}
