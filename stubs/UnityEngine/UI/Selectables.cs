// Stand-in for UnityEngine.UI's Selectable, Button, Toggle, ToggleGroup, Slider and InputField (state and events, nothing drawn).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, ISelectHandler, IDeselectHandler
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;

        /// <summary>
        /// Setting interactable here only stores the flag, while Unity's setter also clears the
        /// EventSystem selection when this object is selected and the flag turns false.
        /// </summary>
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public Image image { get => m_TargetGraphic as Image; set => m_TargetGraphic = value; }

        protected override void Awake() { if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>(); }
        public virtual bool IsInteractable() => m_Interactable && UIUtil.GroupsAllowInteraction(transform);
        public virtual void Select() { if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject); }
        // A left-button pointer event this active, interactable control acts on.
        internal bool Accepts(PointerEventData e) => e.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable();

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsInteractable() && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
        }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }

        // Position of the pointer along this rect, 0..1 on the given axis.
        internal float PointerFraction(PointerEventData e, int axis)
        {
            var rt = transform as RectTransform;
            var r = rt.rect;
            var p = UIUtil.ScreenToLocal(rt, e.position);
            float size = axis == 0 ? r.width : r.height;
            return size <= 0 ? 0 : Mathf.Clamp01(axis == 0 ? (p.x - r.x) / size : (p.y - r.y) / size);
        }
    }

    /// <summary>
    /// Only a left click invokes onClick in this stub, while Unity's Button also invokes it on a
    /// submit event, which this class does not handle.
    /// </summary>
    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (Accepts(eventData)) m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public Graphic graphic;
        [SerializeField] ToggleGroup m_Group;
        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn { get => m_IsOn; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);
        public ToggleGroup group
        {
            get => m_Group;
            set { if (m_Group != null) m_Group.UnregisterToggle(this); m_Group = value; if (value != null && IsActive()) { value.RegisterToggle(this); if (m_IsOn) value.NotifyToggleOn(this); } }
        }

        protected override void OnEnable() { if (m_Group != null) { m_Group.RegisterToggle(this); if (m_IsOn) m_Group.NotifyToggleOn(this); } ShowGraphic(); }
        protected override void OnDisable() { if (m_Group != null) m_Group.UnregisterToggle(this); }

        void Set(bool value, bool send)
        {
            if (m_IsOn == value) return;
            // Switching off the only toggle that is on, in a group that does not allow switching
            // off, returns here with no event; Unity instead keeps the toggle on and still invokes
            // onValueChanged.
            if (!value && m_Group != null && m_Group.IsActive() && !m_Group.allowSwitchOff && !m_Group.AnyOtherOn(this)) return;
            m_IsOn = value;
            if (value && m_Group != null && m_Group.IsActive()) m_Group.NotifyToggleOn(this, send);
            ShowGraphic();
            if (send) onValueChanged.Invoke(m_IsOn);
        }
        void ShowGraphic() { if (graphic != null) graphic.canvasRenderer.SetAlpha(m_IsOn ? 1 : 0); }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (Accepts(eventData)) isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;
        [NonSerialized] readonly List<Toggle> toggles = new List<Toggle>();
        public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }

        public void RegisterToggle(Toggle toggle) { if (!toggles.Contains(toggle)) toggles.Add(toggle); }
        public void UnregisterToggle(Toggle toggle) => toggles.Remove(toggle);
        /// <summary>
        /// A toggle that is not registered with the group passes silently in this stub, unlike
        /// Unity, which throws an ArgumentException.
        /// </summary>
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (var t in toggles.ToArray())
                if (t != toggle && t.isOn) { if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false); }
        }
        internal bool AnyOtherOn(Toggle except) { foreach (var t in toggles) if (t != except && t.isOn) return true; return false; }
    }

    public class Slider : Selectable, IDragHandler
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] Direction m_Direction;
        /// <summary>
        /// There is no minValue, so the range is always 0 to maxValue, where Unity's Slider has an
        /// adjustable minimum.
        /// </summary>
        [SerializeField] float m_MaxValue = 1;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

        public Direction direction { get => m_Direction; set => m_Direction = value; }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value); } }
        public bool wholeNumbers { get => m_WholeNumbers; set { m_WholeNumbers = value; Set(m_Value); } }
        public virtual float value { get => m_WholeNumbers ? (float)Math.Round(m_Value) : m_Value; set => Set(value); }
        public float normalizedValue
        {
            get => Mathf.Approximately(0, m_MaxValue) ? 0 : Mathf.Clamp01(value / m_MaxValue);
            set => this.value = m_MaxValue * Mathf.Clamp01(value);
        }
        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        protected virtual void Set(float input, bool sendCallback = true)
        {
            float v = Mathf.Clamp(input, 0, m_MaxValue);
            if (m_WholeNumbers) v = (float)Math.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }

        void Follow(PointerEventData e)
        {
            if (!Accepts(e)) return;
            bool vertical = m_Direction == Direction.BottomToTop || m_Direction == Direction.TopToBottom;
            float f = PointerFraction(e, vertical ? 1 : 0);
            normalizedValue = m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom ? 1 - f : f;
        }
        public override void OnPointerDown(PointerEventData eventData) { base.OnPointerDown(eventData); Follow(eventData); }
        public virtual void OnDrag(PointerEventData eventData) => Follow(eventData);
    }

    public class InputField : Selectable
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] Graphic m_Placeholder;
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [NonSerialized] bool focused;

        public Graphic placeholder { get => m_Placeholder; set { m_Placeholder = value; UpdateLabel(); } }
        public string text { get => m_Text; set => SetText(value, true); }
        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public bool isFocused => focused;

        void SetText(string value, bool send)
        {
            value = value ?? string.Empty;
            if (m_Text == value) return;
            m_Text = value;
            UpdateLabel();
            if (send) m_OnValueChanged.Invoke(m_Text);
        }

        void UpdateLabel()
        {
            if (m_Placeholder != null) m_Placeholder.enabled = m_Text.Length == 0;
        }

        /// <summary>
        /// Focus is taken at once in this stub, while Unity's InputField defers activation to its
        /// next LateUpdate, so isFocused stays false until then.
        /// </summary>
        public void ActivateInputField()
        {
            if (focused || !IsActive() || !IsInteractable()) return;
            focused = true;
            var es = EventSystem.current;
            if (es != null) es.SetSelectedGameObject(gameObject);
        }
        public void DeactivateInputField()
        {
            if (!focused) return;
            focused = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        protected override void OnEnable() => UpdateLabel();
        protected override void OnDisable() => DeactivateInputField();
        public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }
    }
}
