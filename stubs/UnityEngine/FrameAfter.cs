// Unity stand-in helper: a hidden object that runs what a stand-in posts (the store's answers, Steam's callbacks) in the frame after.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    internal class FrameAfter : MonoBehaviour {
        static FrameAfter instance;

        readonly List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();

        internal static void Post(Action act) {
            if (instance == null || instance.gameObject == null) {
                var go = new GameObject("FrameAfter");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<FrameAfter>();
            }
            instance.pending.Add(new KeyValuePair<int, Action>(Time.frameCount, act));
        }

        void Update() {
            var due = pending.FindAll(p => p.Key < Time.frameCount);
            pending.RemoveAll(p => p.Key < Time.frameCount);
            foreach (var p in due) {
                try {
                    p.Value();
                } catch (Exception ex) {
                    Debug.LogException(ex);
                }
            }
        }
    }
}
