// Stand-in for UnityEngine.UI's ScrollRect (content/viewport bounds, normalized positions, drag, inertia, elastic/clamped movement, onValueChanged).
using System;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] float m_Elasticity = 0.1f;
        [SerializeField] bool m_Inertia = true;
        [SerializeField] float m_DecelerationRate = 0.135f;
        [SerializeField] float m_ScrollSensitivity = 1;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        [NonSerialized] Vector2 m_Velocity;
        [NonSerialized] bool dragging;
        [NonSerialized] Vector2 dragStartPointer, dragStartContent;
        [NonSerialized] Vector2 prevPos;
        [NonSerialized] Rect prevContent, prevView;
        [NonSerialized] bool hasPrev;

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
        public bool vertical { get => m_Vertical; set => m_Vertical = value; }
        public Vector2 velocity { get => m_Velocity; set => m_Velocity = value; }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        RectTransform ViewRect => m_Viewport != null ? m_Viewport : (RectTransform)transform;
        Rect ViewBounds => ViewRect.rect;
        Rect ContentBounds => UIUtil.RectIn(m_Content, ViewRect);

        // 0 = content's bottom/left edge at the view's, 1 = its top/right edge at the view's.
        float GetNormalized(int axis)
        {
            if (m_Content == null) return 0;
            Rect v = ViewBounds, c = ContentBounds;
            float vMin = axis == 0 ? v.x : v.y, cMin = axis == 0 ? c.x : c.y;
            float hidden = (axis == 0 ? c.width - v.width : c.height - v.height);
            if (hidden <= 0) return vMin > cMin ? 1 : 0;
            return (vMin - cMin) / hidden;
        }
        void SetNormalized(float value, int axis)
        {
            if (m_Content == null) return;
            Rect v = ViewBounds, c = ContentBounds;
            float vMin = axis == 0 ? v.x : v.y, cMin = axis == 0 ? c.x : c.y;
            float hidden = (axis == 0 ? c.width - v.width : c.height - v.height);
            float delta = vMin - value * hidden - cMin;
            if (Math.Abs(delta) < 0.0001f) return;
            MoveContent(UIUtil.With(Vector2.zero, axis, delta));
        }
        public float horizontalNormalizedPosition { get => GetNormalized(0); set => SetNormalized(value, 0); }
        public float verticalNormalizedPosition { get => GetNormalized(1); set => SetNormalized(value, 1); }
        public Vector2 normalizedPosition
        {
            get => new Vector2(GetNormalized(0), GetNormalized(1));
            set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
        }

        // delta is in view space; the content moves in its parent's space.
        void MoveContent(Vector2 delta)
        {
            float sx = 1, sy = 1;
            for (var t = m_Content.parent; t != null && t != ViewRect; t = t.parent) { sx *= t.localScale.x; sy *= t.localScale.y; }
            m_Content.anchoredPosition += new Vector2(sx == 0 ? 0 : delta.x / sx, sy == 0 ? 0 : delta.y / sy);
        }

        // How far the content must move (view space) to sit inside the view; content smaller than the view
        // counts as view-sized, grown around its pivot (so a top-pivot list stays at the top).
        Vector2 Offset()
        {
            if (m_MovementType == MovementType.Unrestricted || m_Content == null) return Vector2.zero;
            Rect v = ViewBounds, c = ContentBounds;
            var pv = m_Content.pivot;
            return new Vector2(m_Horizontal ? AxisOffset(v.x, v.width, c.x, c.width, pv.x) : 0, m_Vertical ? AxisOffset(v.y, v.height, c.y, c.height, pv.y) : 0);
        }
        static float AxisOffset(float vMin, float vSize, float cMin, float cSize, float pivot)
        {
            if (cSize < vSize) { cMin -= (vSize - cSize) * pivot; cSize = vSize; }
            float r = cMin > vMin ? vMin - cMin : (cMin + cSize < vMin + vSize ? vMin + vSize - cMin - cSize : 0);
            return Math.Abs(r) < 0.001f ? 0 : r;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            m_Velocity = Vector2.zero;
            dragStartPointer = UIUtil.ScreenToLocal(ViewRect, eventData.position);
            dragStartContent = m_Content.anchoredPosition;
            dragging = true;
        }
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            var d = UIUtil.ScreenToLocal(ViewRect, eventData.position) - dragStartPointer;
            if (!m_Horizontal) d.x = 0;
            if (!m_Vertical) d.y = 0;
            m_Content.anchoredPosition = dragStartContent + d;
            var off = Offset();
            if (m_MovementType == MovementType.Clamped) MoveContent(off);
            else if (m_MovementType == MovementType.Elastic && (off.x != 0 || off.y != 0))
            {
                Rect v = ViewBounds;
                MoveContent(new Vector2(off.x - Damp(off.x, v.width), off.y - Damp(off.y, v.height)));
            }
        }
        /// <summary>
        /// Rubber-bands as over / (1 + |over| / size), so 100 past a 400-wide view gives 80;
        /// Unity's RubberDelta adds a 0.55 factor, giving about 48 for the same case.
        /// </summary>
        static float Damp(float over, float size) => size <= 0 ? 0 : over / (1 + Math.Abs(over) / size);
        public virtual void OnEndDrag(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) dragging = false; }
        // Wheel up (positive y) reveals what is above: the content moves down.
        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive() || m_Content == null) return;
            var d = data.scrollDelta;
            // Negates the horizontal delta as well; Unity negates only y, and for a view that
            // scrolls on one axis only it moves a larger delta on the other axis onto that one.
            MoveContent(new Vector2(m_Horizontal ? -d.x : 0, m_Vertical ? -d.y : 0) * m_ScrollSensitivity);
            if (m_MovementType == MovementType.Clamped) MoveContent(Offset());
        }

        protected override void OnEnable() { hasPrev = false; }
        protected override void OnDisable() { dragging = false; m_Velocity = Vector2.zero; }

        protected virtual void LateUpdate()
        {
            if (m_Content == null) return;
            float dt = Time.unscaledDeltaTime;
            Vector2 pos = m_Content.anchoredPosition;
            if (!dragging && dt > 0)
            {
                var off = Offset();
                var move = Vector2.zero;
                for (int a = 0; a < 2; a++)
                {
                    float o = UIUtil.Get(off, a), vel = UIUtil.Get(m_Velocity, a);
                    if (m_MovementType == MovementType.Elastic && o != 0)
                    {
                        // Eases back by an exponential factor and drops velocity; Unity moves each
                        // axis with Mathf.SmoothDamp using elasticity as the smooth time and keeps
                        // the resulting speed as velocity.
                        float k = 1 - (float)Math.Exp(-dt * 4 / Math.Max(0.0001f, m_Elasticity));
                        move = UIUtil.With(move, a, Math.Abs(o) < 0.5f ? o : o * k);
                        vel = 0;
                    }
                    else if (m_Inertia)
                    {
                        vel *= (float)Math.Pow(m_DecelerationRate, dt);
                        if (Math.Abs(vel) < 1) vel = 0;
                        move = UIUtil.With(move, a, vel * dt);
                    }
                    else vel = 0;
                    m_Velocity = UIUtil.With(m_Velocity, a, vel);
                }
                if (!m_Horizontal) { move.x = 0; m_Velocity.x = 0; }
                if (!m_Vertical) { move.y = 0; m_Velocity.y = 0; }
                if (move.x != 0 || move.y != 0) MoveContent(move);
                if (m_MovementType == MovementType.Clamped) MoveContent(Offset());
            }
            else if (dragging && m_Inertia && dt > 0 && hasPrev)
            {
                var v = (m_Content.anchoredPosition - prevPos) * (1 / dt);
                float t = Math.Min(1, dt * 10);
                m_Velocity = m_Velocity + (v - m_Velocity) * t;
            }

            Rect cb = ContentBounds, vb = ViewBounds;
            if (!hasPrev || !UIUtil.Same(m_Content.anchoredPosition, prevPos) || !UIUtil.Same(cb, prevContent) || !UIUtil.Same(vb, prevView))
            {
                if (hasPrev) m_OnValueChanged.Invoke(normalizedPosition);
                prevPos = m_Content.anchoredPosition; prevContent = cb; prevView = vb; hasPrev = true;
            }
        }
    }
}
