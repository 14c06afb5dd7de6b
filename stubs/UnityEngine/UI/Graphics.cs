// Stand-in for UnityEngine.UI's Graphic, MaskableGraphic, Image, Text and VertexHelper (state only, nothing drawn).
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        public int currentVertCount { get; private set; }
        public void Clear() => currentVertCount = 0;
    }

    [RequireComponent(typeof(RectTransform)), RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        /// <summary>
        /// Marks vertices dirty even when the colour is unchanged; Unity's setter returns without
        /// dirtying on an equal colour.
        /// </summary>
        public virtual Color color { get => m_Color; set { m_Color = value; SetVerticesDirty(); } }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public RectTransform rectTransform => transform as RectTransform;
        public CanvasRenderer canvasRenderer
        {
            get { var r = GetComponent<CanvasRenderer>(); return r != null ? r : gameObject.AddComponent<CanvasRenderer>(); }
        }
        public Canvas canvas => GetComponentInParent<Canvas>(true);

        public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }
        public virtual void SetLayoutDirty() { if (rectTransform != null) LayoutRebuilder.MarkLayoutForRebuild(rectTransform); }
        /// <summary>
        /// Empty here; Unity queues the graphic for a mesh rebuild on its canvas.
        /// </summary>
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }
        /// <summary>
        /// Leaves the helper empty; Unity's base OnPopulateMesh adds a four-vertex quad over the
        /// rect in the graphic's colour.
        /// </summary>
        protected virtual void OnPopulateMesh(VertexHelper vh) => vh.Clear();

        protected override void OnEnable() => SetAllDirty();
        protected override void OnDisable() => SetLayoutDirty();
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic, ILayoutElement
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

        [SerializeField] Sprite m_Sprite;
        [NonSerialized] Sprite m_OverrideSprite;
        [SerializeField] Type m_Type;
        [SerializeField] FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField] float m_FillAmount = 1;
        [SerializeField] int m_FillOrigin;

        public Sprite sprite { get => m_Sprite; set { if (m_Sprite == value) return; m_Sprite = value; SetAllDirty(); } }
        public Sprite overrideSprite { get => m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; set { m_OverrideSprite = value; SetAllDirty(); } }
        public Type type { get => m_Type; set { m_Type = value; SetVerticesDirty(); } }
        public FillMethod fillMethod { get => m_FillMethod; set { if (m_FillMethod != value) { m_FillMethod = value; m_FillOrigin = 0; } } }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public int fillOrigin { get => m_FillOrigin; set => m_FillOrigin = value; }

        Vector2 NativeSize { get { var s = overrideSprite; return s == null ? Vector2.zero : new Vector2(s.rect.width, s.rect.height); } }

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth => 0;
        /// <summary>
        /// Uses the sprite rect in pixels as is; Unity divides by pixelsPerUnit and, for sliced or
        /// tiled images, uses the sprite's border sizes.
        /// </summary>
        public virtual float preferredWidth => NativeSize.x;
        public virtual float flexibleWidth => -1;
        public virtual float minHeight => 0;
        public virtual float preferredHeight => NativeSize.y;
        public virtual float flexibleHeight => -1;
        public virtual int layoutPriority => 0;
    }

    public class Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] int m_FontSize = 14;
        [SerializeField] float m_LineSpacing = 1;

        public virtual string text
        {
            get => m_Text;
            set { value ??= string.Empty; if (m_Text == value) return; m_Text = value; SetLayoutDirty(); SetVerticesDirty(); }
        }
        public int fontSize { get => m_FontSize; set { m_FontSize = value; SetLayoutDirty(); } }

        // Plain estimate: half an em per character, 1.15 em per line.
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth => 0;
        public virtual float preferredWidth { get { int n = 0; foreach (var l in m_Text.Split('\n')) n = Math.Max(n, l.Length); return n * m_FontSize * 0.5f; } }
        public virtual float flexibleWidth => -1;
        public virtual float minHeight => 0;
        public virtual float preferredHeight => m_Text.Length == 0 ? 0 : m_Text.Split('\n').Length * m_FontSize * 1.15f * m_LineSpacing;
        public virtual float flexibleHeight => -1;
        public virtual int layoutPriority => 0;
    }
}
