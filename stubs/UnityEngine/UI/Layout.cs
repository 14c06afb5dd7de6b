// Stand-in for UnityEngine.UI's layout system (ILayoutElement, HorizontalLayoutGroup, GridLayoutGroup, ContentSizeFitter, LayoutRebuilder): real layout math, no rendering.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }
    }
    public interface ILayoutController { void SetLayoutHorizontal(); void SetLayoutVertical(); }
    public interface ILayoutGroup : ILayoutController { }
    public interface ILayoutSelfController : ILayoutController { }

    internal static class LayoutUtility
    {
        static float Get(RectTransform rt, Func<ILayoutElement, float> f, float fallback)
        {
            if (rt == null) return 0;
            float best = fallback; int prio = int.MinValue;
            foreach (var c in rt.GetComponents<Component>())
            {
                if (!(c is ILayoutElement e) || !UIUtil.Enabled(c)) continue;
                float v = f(e);
                if (v < 0) continue;
                int p = e.layoutPriority;
                if (p > prio) { prio = p; best = v; }
                else if (p == prio && v > best) best = v;
            }
            return best;
        }
        public static float GetMinSize(RectTransform rect, int axis) => Get(rect, e => axis == 0 ? e.minWidth : e.minHeight, 0);
        public static float GetPreferredSize(RectTransform rect, int axis) =>
            Math.Max(GetMinSize(rect, axis), Get(rect, e => axis == 0 ? e.preferredWidth : e.preferredHeight, 0));
        public static float GetFlexibleSize(RectTransform rect, int axis) => Get(rect, e => axis == 0 ? e.flexibleWidth : e.flexibleHeight, 0);
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;
        [NonSerialized] readonly List<RectTransform> m_RectChildren = new List<RectTransform>();
        [NonSerialized] Vector2 totalMin, totalPreferred, totalFlexible;

        public RectOffset padding { get => m_Padding; set { m_Padding = value; SetDirty(); } }
        protected RectTransform rectTransform => transform as RectTransform;
        protected List<RectTransform> rectChildren => m_RectChildren;

        public virtual void CalculateLayoutInputHorizontal()
        {
            // Keeps every RectTransform child whose own active flag is set; Unity also leaves out
            // children whose layout ignorer sets ignoreLayout.
            m_RectChildren.Clear();
            for (int i = 0; i < transform.childCount; i++)
            {
                var c = transform.GetChild(i) as RectTransform;
                if (c == null || !c.gameObject.activeSelf) continue;
                m_RectChildren.Add(c);
            }
        }
        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();
        public virtual float minWidth => totalMin.x;
        public virtual float preferredWidth => totalPreferred.x;
        public virtual float flexibleWidth => totalFlexible.x;
        public virtual float minHeight => totalMin.y;
        public virtual float preferredHeight => totalPreferred.y;
        public virtual float flexibleHeight => totalFlexible.y;
        public virtual int layoutPriority => 0;

        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
        {
            this.totalMin = UIUtil.With(this.totalMin, axis, totalMin);
            this.totalPreferred = UIUtil.With(this.totalPreferred, axis, totalPreferred);
            this.totalFlexible = UIUtil.With(this.totalFlexible, axis, totalFlexible);
        }
        protected float GetTotalMinSize(int axis) => UIUtil.Get(totalMin, axis);
        protected float GetTotalPreferredSize(int axis) => UIUtil.Get(totalPreferred, axis);
        protected float GetTotalFlexibleSize(int axis) => UIUtil.Get(totalFlexible, axis);

        protected float GetAlignmentOnAxis(int axis) => axis == 0 ? ((int)m_ChildAlignment % 3) * 0.5f : ((int)m_ChildAlignment / 3) * 0.5f;
        protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
        {
            float required = requiredSpaceWithoutPadding + (axis == 0 ? m_Padding.horizontal : m_Padding.vertical);
            float surplus = UIUtil.Get(rectTransform.rect.size, axis) - required;
            return (axis == 0 ? m_Padding.left : m_Padding.top) + surplus * GetAlignmentOnAxis(axis);
        }

        // Places a child from the parent's top-left corner: pos runs right (axis 0) or down (axis 1).
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos) => Place(rect, axis, pos, UIUtil.Get(rect.sizeDelta, axis));
        /// <summary>
        /// Writes size and anchors directly; Unity also records them in a
        /// DrivenRectTransformTracker so the editor shows them as driven.
        /// </summary>
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            rect.sizeDelta = UIUtil.With(rect.sizeDelta, axis, size);
            Place(rect, axis, pos, size);
        }
        static void Place(RectTransform rect, int axis, float pos, float size)
        {
            rect.anchorMin = rect.anchorMax = new Vector2(0, 1);
            float v = axis == 0 ? pos + size * rect.pivot.x : -pos - size * (1 - rect.pivot.y);
            rect.anchoredPosition = UIUtil.With(rect.anchoredPosition, axis, v);
        }

        /// <summary>
        /// Only raises this component's flag for LateUpdate to pick up; Unity's SetDirty, when the
        /// group is active, calls LayoutRebuilder.MarkLayoutForRebuild on the group's rect at once.
        /// </summary>
        protected void SetDirty() => layoutDirty = true;
        protected override void OnEnable() => SetDirty();
        protected override void OnDisable() { if (transform.parent is RectTransform p) LayoutRebuilder.MarkLayoutForRebuild(p); }
        /// <summary>
        /// Layout is rebuilt from each group's or fitter's LateUpdate through AutoRebuild; Unity's
        /// layout components have no LateUpdate, and the canvas update rebuilds queued layouts
        /// before rendering.
        /// </summary>
        protected virtual void LateUpdate() => LayoutRebuilder.AutoRebuild(this);
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        [SerializeField] protected bool m_ChildForceExpandWidth = true, m_ChildForceExpandHeight = true;
        [SerializeField] protected bool m_ChildControlWidth = true, m_ChildControlHeight = true;

        public float spacing { get => m_Spacing; set { m_Spacing = value; SetDirty(); } }

        /// <summary>
        /// Sizes ignore child scale; Unity, with childScaleWidth or childScaleHeight set,
        /// multiplies each child's sizes by its local scale on that axis.
        /// </summary>
        void Sizes(RectTransform c, int axis, out float min, out float pref, out float flex)
        {
            bool control = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
            bool expand = axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight;
            if (control) { min = LayoutUtility.GetMinSize(c, axis); pref = LayoutUtility.GetPreferredSize(c, axis); flex = LayoutUtility.GetFlexibleSize(c, axis); }
            else { min = pref = UIUtil.Get(c.sizeDelta, axis); flex = 0; }
            if (expand) flex = Math.Max(flex, 1);
        }

        protected void CalcAlongAxis(int axis, bool isVertical)
        {
            float pad = axis == 0 ? padding.horizontal : padding.vertical;
            float tMin = pad, tPref = pad, tFlex = 0;
            bool across = isVertical ^ (axis == 1);
            foreach (var c in rectChildren)
            {
                Sizes(c, axis, out float min, out float pref, out float flex);
                if (across) { tMin = Math.Max(min + pad, tMin); tPref = Math.Max(pref + pad, tPref); tFlex = Math.Max(flex, tFlex); }
                else { tMin += min + m_Spacing; tPref += pref + m_Spacing; tFlex += flex; }
            }
            if (!across && rectChildren.Count > 0) { tMin -= m_Spacing; tPref -= m_Spacing; }
            SetLayoutInputForAxis(tMin, Math.Max(tMin, tPref), tFlex, axis);
        }

        protected void SetChildrenAlongAxis(int axis, bool isVertical)
        {
            float size = UIUtil.Get(rectTransform.rect.size, axis);
            bool control = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
            float align = GetAlignmentOnAxis(axis);
            bool across = isVertical ^ (axis == 1);
            if (across)
            {
                float inner = size - (axis == 0 ? padding.horizontal : padding.vertical);
                foreach (var c in rectChildren)
                {
                    Sizes(c, axis, out float min, out float pref, out float flex);
                    float space = Mathf.Clamp(inner, min, flex > 0 ? size : pref);
                    float start = GetStartOffset(axis, space);
                    if (control) SetChildAlongAxis(c, axis, start, space);
                    else SetChildAlongAxis(c, axis, start + (space - UIUtil.Get(c.sizeDelta, axis)) * align);
                }
                return;
            }
            float pos = axis == 0 ? padding.left : padding.top;
            float tMin = GetTotalMinSize(axis), tPref = GetTotalPreferredSize(axis), tFlex = GetTotalFlexibleSize(axis);
            float flexMul = 0, surplus = size - tPref;
            if (surplus > 0)
            {
                if (tFlex == 0) pos = GetStartOffset(axis, tPref - (axis == 0 ? padding.horizontal : padding.vertical));
                else flexMul = surplus / tFlex;
            }
            float lerp = tMin == tPref ? 0 : Mathf.Clamp01((size - tMin) / (tPref - tMin));
            foreach (var c in rectChildren)
            {
                Sizes(c, axis, out float min, out float pref, out float flex);
                float childSize = min + (pref - min) * lerp + flex * flexMul;
                if (control) SetChildAlongAxis(c, axis, pos, childSize);
                else SetChildAlongAxis(c, axis, pos + (childSize - UIUtil.Get(c.sizeDelta, axis)) * align);
                pos += childSize + m_Spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void CalculateLayoutInputHorizontal() { base.CalculateLayoutInputHorizontal(); CalcAlongAxis(0, false); }
        public override void CalculateLayoutInputVertical() => CalcAlongAxis(1, false);
        public override void SetLayoutHorizontal() => SetChildrenAlongAxis(0, false);
        public override void SetLayoutVertical() => SetChildrenAlongAxis(1, false);
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft = 0, UpperRight = 1, LowerLeft = 2, LowerRight = 3 }
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

        [SerializeField] protected Corner m_StartCorner;
        [SerializeField] protected Axis m_StartAxis;
        [SerializeField] protected Vector2 m_CellSize = new Vector2(100, 100);
        [SerializeField] protected Vector2 m_Spacing;
        [SerializeField] protected Constraint m_Constraint;
        [SerializeField] protected int m_ConstraintCount = 2;

        public Vector2 cellSize { get => m_CellSize; set { m_CellSize = value; SetDirty(); } }
        public Vector2 spacing { get => m_Spacing; set { m_Spacing = value; SetDirty(); } }

        static int Ceil(int n, int d) => d <= 0 ? 0 : (n + d - 1) / d;
        int Fit(int axis)
        {
            float cell = UIUtil.Get(m_CellSize, axis) + UIUtil.Get(m_Spacing, axis);
            float room = UIUtil.Get(rectTransform.rect.size, axis) - (axis == 0 ? padding.horizontal : padding.vertical) + UIUtil.Get(m_Spacing, axis) + 0.001f;
            return cell <= 0 ? int.MaxValue : Math.Max(1, (int)Math.Floor(room / cell));
        }

        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            int n = rectChildren.Count, minCols, prefCols;
            if (m_Constraint == Constraint.FixedColumnCount) minCols = prefCols = m_ConstraintCount;
            else if (m_Constraint == Constraint.FixedRowCount) minCols = prefCols = Ceil(n, m_ConstraintCount);
            else { minCols = 1; prefCols = (int)Math.Ceiling(Math.Sqrt(n)); }
            float unit = m_CellSize.x + m_Spacing.x;
            SetLayoutInputForAxis(padding.horizontal + unit * minCols - m_Spacing.x, padding.horizontal + unit * prefCols - m_Spacing.x, -1, 0);
        }
        public override void CalculateLayoutInputVertical()
        {
            int n = rectChildren.Count, rows;
            if (m_Constraint == Constraint.FixedColumnCount) rows = Ceil(n, m_ConstraintCount);
            else if (m_Constraint == Constraint.FixedRowCount) rows = m_ConstraintCount;
            else rows = Ceil(n, Fit(0));
            float h = padding.vertical + (m_CellSize.y + m_Spacing.y) * rows - m_Spacing.y;
            SetLayoutInputForAxis(h, h, -1, 1);
        }

        public override void SetLayoutHorizontal()
        {
            foreach (var c in rectChildren) { SetChildAlongAxis(c, 0, 0, m_CellSize.x); SetChildAlongAxis(c, 1, 0, m_CellSize.y); }
        }
        public override void SetLayoutVertical()
        {
            int n = rectChildren.Count;
            if (n == 0) return;
            int cx, cy;
            if (m_Constraint == Constraint.FixedColumnCount) { cx = m_ConstraintCount; cy = Ceil(n, cx); }
            else if (m_Constraint == Constraint.FixedRowCount) { cy = m_ConstraintCount; cx = Ceil(n, cy); }
            else { cx = Fit(0); cy = Fit(1); }
            int perMain, ax, ay;
            if (m_StartAxis == Axis.Horizontal) { perMain = cx; ax = Mathf.Clamp(cx, 1, n); ay = Mathf.Clamp(cy, 1, Ceil(n, perMain)); }
            else { perMain = cy; ay = Mathf.Clamp(cy, 1, n); ax = Mathf.Clamp(cx, 1, Ceil(n, perMain)); }
            float sx = GetStartOffset(0, ax * m_CellSize.x + (ax - 1) * m_Spacing.x);
            float sy = GetStartOffset(1, ay * m_CellSize.y + (ay - 1) * m_Spacing.y);
            for (int i = 0; i < n; i++)
            {
                int px = m_StartAxis == Axis.Horizontal ? i % perMain : i / perMain;
                int py = m_StartAxis == Axis.Horizontal ? i / perMain : i % perMain;
                if ((int)m_StartCorner % 2 == 1) px = ax - 1 - px;
                if ((int)m_StartCorner / 2 == 1) py = ay - 1 - py;
                SetChildAlongAxis(rectChildren[i], 0, sx + (m_CellSize.x + m_Spacing.x) * px, m_CellSize.x);
                SetChildAlongAxis(rectChildren[i], 1, sy + (m_CellSize.y + m_Spacing.y) * py, m_CellSize.y);
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour, ILayoutSelfController
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        [SerializeField] protected FitMode m_HorizontalFit;
        [SerializeField] protected FitMode m_VerticalFit;

        void Fit(int axis)
        {
            var mode = axis == 0 ? m_HorizontalFit : m_VerticalFit;
            var rt = transform as RectTransform;
            if (mode == FitMode.Unconstrained || rt == null) return;
            float size = mode == FitMode.MinSize ? LayoutUtility.GetMinSize(rt, axis) : LayoutUtility.GetPreferredSize(rt, axis);
            float parent = rt.parent is RectTransform p ? UIUtil.Get(p.rect.size, axis) : 0;
            float stretch = UIUtil.Get(rt.anchorMax, axis) - UIUtil.Get(rt.anchorMin, axis);
            rt.sizeDelta = UIUtil.With(rt.sizeDelta, axis, size - stretch * parent);
        }
        public virtual void SetLayoutHorizontal() => Fit(0);
        public virtual void SetLayoutVertical() => Fit(1);
        protected override void OnEnable() => layoutDirty = true;
        protected virtual void LateUpdate() => LayoutRebuilder.AutoRebuild(this);
    }

    public class LayoutRebuilder
    {
        static bool IsController(Component c) => c is ILayoutController && UIUtil.Enabled(c);

        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            for (var t = (Transform)rect; t != null; t = t.parent)
            {
                bool any = false;
                foreach (var c in t.GetComponents<Component>())
                    if (IsController(c) && c is UIBehaviour u) { u.layoutDirty = true; any = true; }
                // Keeps climbing past any ancestor with an enabled layout controller, self
                // controllers included; Unity climbs only through parents with an enabled layout
                // group and marks the topmost as the rebuild root.
                if (!any && t != (Transform)rect) break;
            }
        }

        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null) return;
            for (int axis = 0; axis < 2; axis++) { Calc(layoutRoot, axis); Set(layoutRoot, axis); }
            Stamp(layoutRoot);
        }

        static void Calc(Transform t, int axis)
        {
            if (!t.gameObject.activeSelf) return;
            // Recurses into every active child; Unity stops descending at a transform with no
            // enabled layout element and no layout group.
            for (int i = 0; i < t.childCount; i++) Calc(t.GetChild(i), axis);
            foreach (var c in t.GetComponents<Component>())
                if (c is ILayoutElement e && UIUtil.Enabled(c)) { if (axis == 0) e.CalculateLayoutInputHorizontal(); else e.CalculateLayoutInputVertical(); }
        }

        static void Set(Transform t, int axis)
        {
            if (!t.gameObject.activeSelf) return;
            var cs = t.GetComponents<Component>();
            for (int pass = 0; pass < 2; pass++)
                foreach (var c in cs)
                    if (IsController(c) && (c is ILayoutSelfController) == (pass == 0))
                    {
                        var lc = (ILayoutController)c;
                        if (axis == 0) lc.SetLayoutHorizontal(); else lc.SetLayoutVertical();
                    }
            // Likewise visits every active child, while Unity skips a subtree whose root has no
            // enabled layout controller.
            for (int i = 0; i < t.childCount; i++) Set(t.GetChild(i), axis);
        }

        static Vector3 Sig(Transform t)
        {
            int n = 0;
            for (int i = 0; i < t.childCount; i++) if (t.GetChild(i).gameObject.activeSelf) n++;
            var s = t is RectTransform rt ? rt.rect.size : Vector2.zero;
            return new Vector3(n, s.x, s.y);
        }

        static void Stamp(Transform t)
        {
            foreach (var c in t.GetComponents<Component>()) if (c is ILayoutController && c is UIBehaviour u) { u.layoutDirty = false; u.layoutSig = Sig(t); }
            for (int i = 0; i < t.childCount; i++) Stamp(t.GetChild(i));
        }

        // Per-frame rebuild of a dirty (or resized / child-count-changed) layout from its topmost layout ancestor.
        internal static void AutoRebuild(UIBehaviour c)
        {
            if (!c.enabled || !(c.transform is RectTransform rt)) return;
            // Rebuilds also when the active child count or rect size differs from the last stamp;
            // Unity gets there through SetDirty from OnRectTransformDimensionsChange and
            // OnTransformChildrenChanged.
            if (!c.layoutDirty && UIUtil.Same(c.layoutSig, Sig(rt))) return;
            Transform root = rt;
            for (var p = rt.parent; p != null; p = p.parent)
            {
                bool group = false;
                foreach (var x in p.GetComponents<Component>()) if (x is ILayoutGroup && UIUtil.Enabled(x)) group = true;
                if (!group) break;
                root = p;
            }
            ForceRebuildLayoutImmediate((RectTransform)root);
        }
    }
}
