// Stand-in for UnityEngine's Canvas, CanvasGroup, CanvasRenderer, RenderMode, RectOffset, TextAnchor and the UI CanvasScaler/GraphicRaycaster (state and hit tests, no rendering).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    [Serializable]
    public class RectOffset
    {
        [SerializeField] int m_Left, m_Right, m_Top, m_Bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { m_Left = left; m_Right = right; m_Top = top; m_Bottom = bottom; }
        public int left { get => m_Left; set => m_Left = value; }
        public int right { get => m_Right; set => m_Right = value; }
        public int top { get => m_Top; set => m_Top = value; }
        public int bottom { get => m_Bottom; set => m_Bottom = value; }
        public int horizontal => m_Left + m_Right;
        public int vertical => m_Top + m_Bottom;
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] RenderMode m_RenderMode;
        [SerializeField] Camera m_Camera;
        [SerializeField] float m_PlaneDistance = 100;
        [SerializeField] int m_SortingOrder;
        [SerializeField] bool m_OverrideSorting;
        [SerializeField] float m_ScaleFactor = 1;

        public RenderMode renderMode { get => m_RenderMode; set { m_RenderMode = value; UpdateRoot(); } }
        public Camera worldCamera { get => m_Camera; set => m_Camera = value; }
        public float planeDistance { get => m_PlaneDistance; set => m_PlaneDistance = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = Mathf.Clamp(value, -32768, 32767); }
        public bool overrideSorting { get => m_OverrideSorting; set => m_OverrideSorting = value; }
        public float scaleFactor { get => m_ScaleFactor; set { m_ScaleFactor = value > 0 ? value : 1; UpdateRoot(); } }

        internal Canvas parentCanvas => transform.parent?.GetComponentInParent<Canvas>(true);
        public bool isRootCanvas => parentCanvas == null;
        public Canvas rootCanvas { get { var c = this; for (var p = parentCanvas; p != null; p = p.parentCanvas) c = p; return c; } }
        internal int effectiveSortingOrder => m_OverrideSorting || isRootCanvas ? m_SortingOrder : parentCanvas.effectiveSortingOrder;

        void OnEnable() => UpdateRoot();

        // A root screen-space canvas covers the screen: size = screen / scaleFactor, scaled by scaleFactor, centred on the screen.
        internal void UpdateRoot()
        {
            var rt = transform as RectTransform;
            // ScreenSpaceCamera canvases are laid out here exactly like overlay ones, with
            // worldCamera and planeDistance ignored, whereas Unity places such a canvas
            // planeDistance in front of its camera.
            if (rt == null || m_RenderMode == RenderMode.WorldSpace || !isRootCanvas) return;
            float f = m_ScaleFactor;
            rt.anchorMin = rt.anchorMax = Vector2.zero;
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(Screen.width / f, Screen.height / f);
            rt.anchoredPosition = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
            rt.localScale = new Vector3(f, f, f);
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_BlocksRaycasts = true;
        [SerializeField] bool m_IgnoreParentGroups;
        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }
        public bool ignoreParentGroups { get => m_IgnoreParentGroups; set => m_IgnoreParentGroups = value; }
    }

    public sealed class CanvasRenderer : Component
    {
        [NonSerialized] float alpha = 1;
        public bool cull { get; set; }
        /// <summary>
        /// The alpha is only stored, with no GetAlpha and no drawing, whereas Unity's
        /// CanvasRenderer returns it from GetAlpha and applies it to what it renders.
        /// </summary>
        public void SetAlpha(float a) => alpha = a;
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] float m_ScaleFactor = 1;
        [SerializeField] Vector2 m_ReferenceResolution = new Vector2(800, 600);

        public float scaleFactor { get => m_ScaleFactor; set { m_ScaleFactor = Mathf.Max(0.01f, value); Handle(); } }
        /// <summary>
        /// The reference resolution is kept but never read, so scaling always works like Unity's
        /// Constant Pixel Size mode, with no Scale With Screen Size or Constant Physical Size
        /// modes.
        /// </summary>
        public Vector2 referenceResolution { get => m_ReferenceResolution; set { m_ReferenceResolution = value; Handle(); } }

        protected override void OnEnable() => Handle();
        protected override void OnDisable() { var c = GetComponent<Canvas>(); if (c != null) c.scaleFactor = 1; }
        protected virtual void Update() => Handle();

        void Handle()
        {
            var c = GetComponent<Canvas>();
            if (c == null || !enabled || !c.isRootCanvas || c.renderMode == RenderMode.WorldSpace) return;
            c.scaleFactor = m_ScaleFactor;
        }
    }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        internal Canvas Canvas => GetComponent<Canvas>();

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var canvas = Canvas;
            if (canvas == null || !canvas.enabled || !canvas.gameObject.activeInHierarchy) return;
            canvas.rootCanvas.UpdateRoot();
            var gs = canvas.GetComponentsInChildren<Graphic>();
            int order = canvas.effectiveSortingOrder;
            for (int i = gs.Length - 1; i >= 0; i--)
            {
                var g = gs[i];
                if (!g.raycastTarget || !g.enabled || g.canvasRenderer.cull || g.canvas != canvas) continue;
                // Hits test only the rect and CanvasGroup blocksRaycasts; unlike Unity, no
                // ICanvasRaycastFilter such as a Mask or an Image alpha threshold is consulted.
                if (!UIUtil.Contains(g.rectTransform, eventData.position) || !UIUtil.BlocksRaycasts(g.transform)) continue;
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = g.gameObject, module = this, index = resultAppendList.Count, depth = i,
                    sortingOrder = order, screenPosition = eventData.position, worldPosition = g.transform.position
                });
            }
        }
    }

    // Plain 2D math for the stand-ins: rects are mapped through localPosition/localScale (rotation ignored);
    // a root screen-space canvas maps its local space to screen pixels around the screen centre by scaleFactor.
    internal static class UIUtil
    {
        public static bool Enabled(Component c) => !(c is Behaviour b) || b.enabled;
        public static bool On(Component c) => c != null && Enabled(c) && c.gameObject.activeInHierarchy;
        public static bool Same(Vector2 a, Vector2 b) => a.x == b.x && a.y == b.y;
        public static bool Same(Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
        public static bool Same(Rect a, Rect b) => a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height;
        public static float Get(Vector2 v, int axis) => axis == 0 ? v.x : v.y;
        public static Vector2 With(Vector2 v, int axis, float value) { if (axis == 0) v.x = value; else v.y = value; return v; }

        // space-local point = o + s * t-local point (space = null: screen)
        static void Chain(Transform t, Transform space, out Vector2 o, out Vector2 s)
        {
            o = Vector2.zero; s = Vector2.one;
            for (var n = t; n != null && n != space; n = n.parent)
            {
                if (space == null)
                {
                    var c = n.GetComponent<Canvas>();
                    if (c != null && c.renderMode != RenderMode.WorldSpace && c.isRootCanvas)
                    {
                        float f = c.scaleFactor;
                        o = new Vector2(Screen.width * 0.5f + f * o.x, Screen.height * 0.5f + f * o.y);
                        s = new Vector2(s.x * f, s.y * f);
                        return;
                    }
                }
                Vector3 lp = n.localPosition, ls = n.localScale;
                o = new Vector2(lp.x + ls.x * o.x, lp.y + ls.y * o.y);
                s = new Vector2(ls.x * s.x, ls.y * s.y);
            }
        }
        public static Vector2 ScreenToLocal(Transform t, Vector2 p)
        {
            Chain(t, null, out var o, out var s);
            return new Vector2(s.x == 0 ? 0 : (p.x - o.x) / s.x, s.y == 0 ? 0 : (p.y - o.y) / s.y);
        }
        public static Rect RectIn(RectTransform rt, Transform space)
        {
            Chain(rt, space, out var o, out var s);
            var r = rt.rect;
            float x0 = o.x + s.x * r.x, x1 = o.x + s.x * (r.x + r.width), y0 = o.y + s.y * r.y, y1 = o.y + s.y * (r.y + r.height);
            return new Rect(Mathf.Min(x0, x1), Mathf.Min(y0, y1), Mathf.Abs(x1 - x0), Mathf.Abs(y1 - y0));
        }
        public static bool Contains(RectTransform rt, Vector2 screen)
        {
            if (rt == null) return false;
            var p = ScreenToLocal(rt, screen);
            var r = rt.rect;
            return p.x >= r.x && p.x <= r.x + r.width && p.y >= r.y && p.y <= r.y + r.height;
        }
        public static bool BlocksRaycasts(Transform t) => GroupsAllow(t, g => g.blocksRaycasts);
        public static bool GroupsAllowInteraction(Transform t) => GroupsAllow(t, g => g.interactable);
        // Whether every enabled CanvasGroup from t up to the first that ignores its parents allows it.
        static bool GroupsAllow(Transform t, Func<CanvasGroup, bool> allows)
        {
            for (; t != null; t = t.parent)
            {
                var g = t.GetComponent<CanvasGroup>();
                if (g == null || !g.enabled) continue;
                if (!allows(g)) return false;
                if (g.ignoreParentGroups) break;
            }
            return true;
        }
    }
}
