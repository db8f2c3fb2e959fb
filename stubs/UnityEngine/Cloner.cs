// Stand-in for Instantiate: copies a GameObject tree, its components and their serialized fields,
// pointing references into the copied tree at the copies.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    internal static class Cloner {
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays) {
            var go = original as GameObject ?? (original as Component)?.gameObject;
            if (go == null) {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                Serializer.CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root = null;
            Engine.BuildCopy(() => {
                root = CopyTree(go, map);
                root.name = go.name + "(Clone)";
                foreach (var pair in map) {
                    if (pair.Key is Component && !(pair.Key is Transform)) {
                        Serializer.CopyFields(pair.Key, pair.Value, map, 0);
                    }
                }
                if (parent != null) {
                    if (worldPositionStays) {
                        root.transform.SetParent(parent, true);
                    } else {
                        var t = root.transform;
                        var pos = t.localPosition;
                        var rot = t.localRotation;
                        var scale = t.localScale;
                        t.SetParent(parent, false);
                        t.localPosition = pos;
                        t.localRotation = rot;
                        t.localScale = scale;
                    }
                }
            });
            return map[original];
        }

        static GameObject CopyTree(GameObject from, Dictionary<Object, Object> map) {
            var to = new GameObject(from.name);
            to.activeSelfFlag = from.activeSelfFlag;
            to.tag = from.tag;
            map[from] = to;
            CopyTransform(from.transform, to.transform);
            map[from.transform] = to.transform;
            foreach (var c in from.components) {
                if (c is Transform || c.isDestroyed) { continue; }
                var copy = to.AddComponent(c.GetType());
                var b = c as Behaviour;
                if (b != null) { ((Behaviour)copy).enabled = b.enabled; }
                map[c] = copy;
            }
            foreach (Transform child in from.transform) {
                if (child.gameObject.isDestroyed) { continue; }
                var childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.SetParent(to.transform, false);
            }
            return to;
        }

        static void CopyTransform(Transform from, Transform to) {
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            var rf = from as RectTransform;
            var rt = to as RectTransform;
            if (rf != null && rt != null) {
                rt.anchorMin = rf.anchorMin;
                rt.anchorMax = rf.anchorMax;
                rt.pivot = rf.pivot;
                rt.sizeDelta = rf.sizeDelta;
            }
        }
    }
}
