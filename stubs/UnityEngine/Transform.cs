// Stand-in for UnityEngine.Transform and RectTransform: the object tree with local and world placement.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public class Transform : Component, IEnumerable {
        Transform mParent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent {
            get { return mParent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform p) {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays) {
            if (p == mParent) { return; }
            var pos = position;
            var rot = rotation;
            var wasActive = gameObject.activeInHierarchy;
            if (mParent != null) { mParent.children.Remove(this); }
            mParent = p;
            if (p != null) { p.children.Add(this); }
            // Only position and rotation are kept, whereas Unity also adjusts localScale so that
            // the world scale stays the same under the new parent.
            if (worldPositionStays) {
                position = pos;
                rotation = rot;
            }
            if (wasActive != gameObject.activeInHierarchy) {
                Engine.HierarchyActiveChanged(gameObject, !wasActive);
            }
        }

        public Transform root {
            get {
                var t = this;
                while (t.mParent != null) { t = t.mParent; }
                return t;
            }
        }

        public int childCount {
            get { return children.Count; }
        }

        public Transform GetChild(int index) {
            return children[index];
        }

        public IEnumerator GetEnumerator() {
            return new List<Transform>(children).GetEnumerator();
        }

        public Transform Find(string n) {
            var t = this;
            foreach (var part in n.Split('/')) {
                if (part.Length == 0) { continue; }
                t = t.children.Find(c => c.gameObject.name == part);
                if (t == null) { return null; }
            }
            return t;
        }

        public Vector3 position {
            get { return mParent == null ? localPosition : mParent.TransformPoint(localPosition); }
            set { localPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
        }

        public Quaternion rotation {
            get { return mParent == null ? localRotation : mParent.rotation * localRotation; }
            set { localRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
        }

        public Vector3 lossyScale {
            get { return mParent == null ? localScale : Vector3.Scale(mParent.lossyScale, localScale); }
        }

        public Vector3 TransformPoint(Vector3 p) {
            return position + rotation * Vector3.Scale(lossyScale, p);
        }

        public Vector3 InverseTransformPoint(Vector3 p) {
            var s = lossyScale;
            var local = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
        }

        public void Rotate(Vector3 eulers) {
            localRotation = localRotation * Quaternion.Euler(eulers);
        }
    }

    public class RectTransform : Transform {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        public Vector2 anchoredPosition {
            // Here anchoredPosition is simply the local x and y, whereas Unity measures it from
            // the anchors' reference point inside the parent's rectangle.
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector2 offsetMin {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set {
                var offset = value - offsetMin;
                sizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - pivot);
            }
        }

        public Vector2 offsetMax {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set {
                var offset = value - offsetMax;
                sizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, pivot);
            }
        }

        public Rect rect {
            // The rect comes from sizeDelta alone, as if both anchors met at one point, whereas
            // Unity also adds the parent's size times the anchor spread.
            get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); }
        }
    }
}
