// Stand-in for UnityEngine's Transform and RectTransform (plain hierarchy and layout state, no rendering).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [SerializeField] internal Vector3 localPositionField;
        [SerializeField] internal Quaternion localRotationField = Quaternion.identity;
        [SerializeField] internal Vector3 localScaleField = Vector3.one;
        [NonSerialized] internal Transform parentField;
        [NonSerialized] internal List<Transform> children = new List<Transform>();

        public Transform parent { get => parentField; set => SetParent(value, true); }
        public Transform root { get { Transform t = this; while (t.parentField != null) t = t.parentField; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
        /// <summary>
        /// With no parent this stub returns at once; Unity reorders the object among the scene's
        /// root objects instead.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            if (parentField == null) return;
            List<Transform> l = parentField.children;
            l.Remove(this);
            l.Insert(Math.Clamp(index, 0, l.Count), this);
        }
        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.parentField) if (t == p) return true; return false; }
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children) if (c.go.objName == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            bool was = go.activeInHierarchy;
            SetParentNoActivate(p, worldPositionStays);
            bool now = go.activeInHierarchy;
            if (was && !now) GameObject.Deactivate(go);
            else if (!was && now) GameObject.Activate(go);
        }
        internal void SetParentNoActivate(Transform p, bool worldPositionStays)
        {
            if (p == parentField || (p != null && p.IsChildOf(this))) return;
            Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
            int scene = root.go.sceneHandle;
            parentField?.children.Remove(this);
            parentField = p;
            if (p != null) p.children.Add(this); else go.sceneHandle = scene;
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                localScaleField = new Vector3(D(scale.x, ps.x), D(scale.y, ps.y), D(scale.z, ps.z));
            }
        }
        static float D(float a, float b) => b == 0 ? 0 : a / b;

        // Swaps this transform for another (AddComponent<RectTransform> on a plain GameObject).
        internal void ReplaceWith(Transform t)
        {
            t.localPositionField = localPositionField; t.localRotationField = localRotationField; t.localScaleField = localScaleField;
            t.parentField = parentField; t.children = children;
            if (parentField != null) parentField.children[parentField.children.IndexOf(this)] = t;
            foreach (Transform c in children) c.parentField = t;
            t.go = go; go.components[0] = t;
            children = new List<Transform>(); parentField = null; isDestroyed = true;
        }

        public virtual Vector3 localPosition { get => localPositionField; set => localPositionField = value; }
        public Quaternion localRotation { get => localRotationField; set => localRotationField = value; }
        public Vector3 localScale { get => localScaleField; set => localScaleField = value; }
        public Vector3 localEulerAngles { get => localRotationField.eulerAngles; set => localRotationField = Quaternion.Euler(value); }
        public Quaternion rotation
        {
            get => parentField == null ? localRotationField : parentField.rotation * localRotationField;
            set => localRotationField = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value;
        }
        public Vector3 lossyScale => parentField == null ? localScaleField : Vector3.Scale(parentField.lossyScale, localScaleField);
        public Vector3 position
        {
            get => parentField == null ? localPosition : parentField.TransformPoint(localPosition);
            set => localPosition = parentField == null ? value : parentField.InverseTransformPoint(value);
        }
        /// <summary>
        /// This stub scales each axis and then rotates, so it never shears; Unity's matrix shears a
        /// rotated child under a parent with non-uniform scale, so results differ there.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(rotation) * (p - position), s = lossyScale;
            return new Vector3(D(l.x, s.x), D(l.y, s.y), D(l.z, s.z));
        }
    }

    public sealed class RectTransform : Transform
    {
        [SerializeField] Vector2 anchorMinField = new Vector2(0.5f, 0.5f), anchorMaxField = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 anchoredPositionField, sizeDeltaField = new Vector2(100, 100), pivotField = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get => anchorMinField; set => anchorMinField = value; }
        public Vector2 anchorMax { get => anchorMaxField; set => anchorMaxField = value; }
        public Vector2 anchoredPosition { get => anchoredPositionField; set => anchoredPositionField = value; }
        public Vector2 sizeDelta { get => sizeDeltaField; set => sizeDeltaField = value; }
        public Vector2 pivot { get => pivotField; set => pivotField = value; }
        public Vector2 offsetMin
        {
            get => anchoredPositionField - sizeDeltaField * pivotField;
            set { Vector2 d = value - offsetMin; sizeDeltaField -= d; anchoredPositionField += d * (Vector2.one - pivotField); }
        }
        public Vector2 offsetMax
        {
            get => anchoredPositionField + sizeDeltaField * (Vector2.one - pivotField);
            set { Vector2 d = value - offsetMax; sizeDeltaField += d; anchoredPositionField += d * pivotField; }
        }

        Rect ParentRect => parentField is RectTransform p ? p.rect : Rect.zero;
        // The point of the parent's rect the anchoredPosition is measured from.
        Vector2 AnchorReference
        {
            get
            {
                Rect pr = ParentRect;
                Vector2 a = anchorMinField + (anchorMaxField - anchorMinField) * pivotField;
                return pr.position + pr.size * a;
            }
        }
        public Rect rect
        {
            get
            {
                Vector2 size = ParentRect.size * (anchorMaxField - anchorMinField) + sizeDeltaField;
                return new Rect(-pivotField * size, size);
            }
        }
        public override Vector3 localPosition
        {
            get { Vector2 p = AnchorReference + anchoredPositionField; return new Vector3(p.x, p.y, localPositionField.z); }
            set { anchoredPositionField = (Vector2)value - AnchorReference; localPositionField = new Vector3(0, 0, value.z); }
        }
        public void GetWorldCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin)); corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax)); corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }
    }

    public static class RectTransformUtility
    {
        public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
        {
            RectTransform[] rts = child.GetComponentsInChildren<RectTransform>(false);
            if (rts.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
            Vector3[] c = new Vector3[4];
            Bounds b = new Bounds(root.InverseTransformPoint(rts[0].position), Vector3.zero);
            bool first = true;
            foreach (RectTransform rt in rts)
            {
                rt.GetWorldCorners(c);
                foreach (Vector3 w in c)
                {
                    Vector3 p = root.InverseTransformPoint(w);
                    if (first) { b = new Bounds(p, Vector3.zero); first = false; } else b.Encapsulate(p);
                }
            }
            return b;
        }
    }
}
