// Stand-in for UnityEngine.EventSystems.EventSystem (selection, raycasts, and the pointer input module fed by Input).
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        static EventSystem() { StandIn.Player.Resetting += () => { systems.Clear(); BaseRaycaster.all.Clear(); current = null; }; }
        public static EventSystem current { get; set; }

        [SerializeField] int m_DragThreshold = 10;
        public GameObject currentSelectedGameObject { get; private set; }
        public bool alreadySelecting { get; private set; }

        readonly Dictionary<int, PointerEventData> pointers = new Dictionary<int, PointerEventData>();
        bool mouseDown;
        Vector2 lastMouse = new Vector2(float.NaN, float.NaN);

        protected override void OnEnable() { systems.Add(this); if (current == null) current = this; }
        protected override void OnDisable()
        {
            systems.Remove(this);
            if (current == this) current = systems.Count > 0 ? systems[0] : null;
        }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (alreadySelecting || selected == currentSelectedGameObject) return;
            alreadySelecting = true;
            var old = currentSelectedGameObject;
            currentSelectedGameObject = selected;
            ExecuteEvents.Execute(old, pointer, ExecuteEvents.deselectHandler);
            ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
            alreadySelecting = false;
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var r in BaseRaycaster.all.ToArray())
                if (r != null && r.IsActive()) r.Raycast(eventData, raycastResults);
            // Sorting layers and hit distance are not compared here, unlike Unity's RaycastAll,
            // which also weighs both.
            raycastResults.Sort((a, b) =>
            {
                int c = Overlay(b).CompareTo(Overlay(a));
                if (c == 0) c = b.sortingOrder.CompareTo(a.sortingOrder);
                if (c == 0) c = b.depth.CompareTo(a.depth);
                return c != 0 ? c : a.index.CompareTo(b.index);
            });
        }
        static int Overlay(RaycastResult r) => r.module is GraphicRaycaster g && g.Canvas != null && g.Canvas.renderMode == RenderMode.ScreenSpaceOverlay ? 1 : 0;

        public bool IsPointerOverGameObject() => IsPointerOverGameObject(-1);
        public bool IsPointerOverGameObject(int pointerId)
        {
            if (pointerId == -1) return Hit(Input.mousePosition).gameObject != null;
            return pointers.TryGetValue(pointerId, out var p) && p.pointerEnter != null;
        }

        RaycastResult Hit(Vector2 pos)
        {
            var list = new List<RaycastResult>();
            RaycastAll(new PointerEventData(this) { position = pos }, list);
            return list.Count > 0 ? list[0] : default;
        }

        /// <summary>
        /// The pointer input is handled in EventSystem itself, where Unity uses a separate input
        /// module component, and only touches and the left mouse button are handled, with no
        /// scroll, right or middle button, or keyboard navigation.
        /// </summary>
        protected virtual void Update()
        {
            if (current != this) return;
            var touches = Input.touches;
            bool touchMode = false;
            var seen = new HashSet<int>();
            for (int i = 0; i < touches.Length; i++)
            {
                var t = touches[i];
                int id = t.fingerId;
                seen.Add(id);
                touchMode = true;
                bool pressed = t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled;
                bool known = pointers.TryGetValue(id, out var p);
                if (pressed && !known) Press(pointers[id] = new PointerEventData(this) { pointerId = id }, t.position);
                else if (known) { Move(p, t.position); if (!pressed) { Release(p); pointers.Remove(id); } }
            }
            foreach (var id in new List<int>(pointers.Keys))
                if (id >= 0 && !seen.Contains(id)) { Release(pointers[id]); pointers.Remove(id); }
            if (touchMode) return;

            Vector2 mp = Input.mousePosition;
            bool held = Input.GetMouseButton(0);
            if (!pointers.TryGetValue(-1, out var m)) pointers[-1] = m = new PointerEventData(this) { pointerId = -1, position = mp };
            if (!UIUtil.Same(mp, lastMouse) || mouseDown) Move(m, mp);
            if (mouseDown && (Input.GetMouseButtonUp(0) || !held)) { Release(m); mouseDown = false; }
            if (!mouseDown && (Input.GetMouseButtonDown(0) || held))
            {
                Press(m, mp);
                mouseDown = true;
                if (!held) { Release(m); mouseDown = false; }
            }
            lastMouse = mp;
        }

        void Hover(PointerEventData p, GameObject go)
        {
            var old = p.pointerEnter;
            if (old == go) return;
            var newChain = new List<Transform>();
            for (var t = go != null ? go.transform : null; t != null; t = t.parent) newChain.Add(t);
            Transform common = null;
            for (var t = old != null ? old.transform : null; t != null; t = t.parent)
            {
                if (newChain.Contains(t)) { common = t; break; }
                ExecuteEvents.Execute(t.gameObject, p, ExecuteEvents.pointerExitHandler);
            }
            p.pointerEnter = go;
            foreach (var t in newChain)
            {
                if (t == common) break;
                ExecuteEvents.Execute(t.gameObject, p, ExecuteEvents.pointerEnterHandler);
            }
        }

        void Press(PointerEventData p, Vector2 pos)
        {
            p.position = pos; p.pressPosition = pos; p.delta = Vector2.zero;
            p.eligibleForClick = true; p.dragging = false; p.useDragThreshold = true;
            p.button = PointerEventData.InputButton.Left;
            var hit = Hit(pos);
            p.pointerCurrentRaycast = p.pointerPressRaycast = hit;
            var go = hit.gameObject;
            Hover(p, go);
            if (ExecuteEvents.GetEventHandler<ISelectHandler>(go) != currentSelectedGameObject) SetSelectedGameObject(null, p);
            var pressed = ExecuteEvents.ExecuteHierarchy(go, p, ExecuteEvents.pointerDownHandler);
            if (pressed == null) pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            float now = Time.realtimeSinceStartup;
            p.clickCount = pressed != null && pressed == p.pointerPress && now - p.clickTime < 0.3f ? p.clickCount + 1 : 1;
            p.clickTime = now;
            p.pointerPress = pressed; p.rawPointerPress = go;
            // No initializePotentialDrag event is sent on press, unlike Unity's input modules.
            p.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(go);
        }

        void Move(PointerEventData p, Vector2 pos)
        {
            p.delta = pos - p.position;
            p.position = pos;
            var hit = Hit(pos);
            p.pointerCurrentRaycast = hit;
            Hover(p, hit.gameObject);
            if (p.pointerDrag == null) return;
            if (!p.dragging && (!p.useDragThreshold || (pos - p.pressPosition).sqrMagnitude >= (float)m_DragThreshold * m_DragThreshold))
            {
                ExecuteEvents.Execute(p.pointerDrag, p, ExecuteEvents.beginDragHandler);
                p.dragging = true;
            }
            if (!p.dragging || p.delta.sqrMagnitude == 0) return;
            if (p.pointerPress != p.pointerDrag)
            {
                ExecuteEvents.Execute(p.pointerPress, p, ExecuteEvents.pointerUpHandler);
                p.eligibleForClick = false; p.pointerPress = null; p.rawPointerPress = null;
            }
            ExecuteEvents.Execute(p.pointerDrag, p, ExecuteEvents.dragHandler);
        }

        void Release(PointerEventData p)
        {
            ExecuteEvents.Execute(p.pointerPress, p, ExecuteEvents.pointerUpHandler);
            var over = p.pointerCurrentRaycast.gameObject;
            var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            if (p.pointerPress != null && p.pointerPress == clickHandler && p.eligibleForClick)
                ExecuteEvents.Execute(p.pointerPress, p, ExecuteEvents.pointerClickHandler);
            // No drop event is sent to the object under the pointer, whereas Unity sends OnDrop
            // before ending a drag.
            if (p.pointerDrag != null && p.dragging) ExecuteEvents.Execute(p.pointerDrag, p, ExecuteEvents.endDragHandler);
            p.eligibleForClick = false; p.pointerPress = null; p.rawPointerPress = null; p.pointerDrag = null; p.dragging = false;
            if (p.pointerId >= 0) Hover(p, null);
        }
    }
}
