// Stand-in for the Unity engine: UnityEvent and the event system (pointer events, raycasts into the UI, handlers).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> m_Calls = new List<Delegate>();
        public void RemoveAllListeners() { m_Calls.Clear(); }
        /// <summary>
        /// Always 0 here, since this stub keeps no persistent listeners; Unity counts the listeners
        /// set up in the Inspector.
        /// </summary>
        public int GetPersistentEventCount() { return 0; }
        protected void Add(Delegate d) { if (d != null) m_Calls.Add(d); }
        protected void Remove(Delegate d) { int i = m_Calls.LastIndexOf(d); if (i >= 0) m_Calls.RemoveAt(i); }
        // Listeners run in order; one that throws is logged and the rest still run.
        protected void Call(params object[] args)
        {
            foreach (Delegate d in m_Calls.ToArray())
            {
                try { d.DynamicInvoke(args); }
                catch (System.Reflection.TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            }
        }
    }
    [Serializable] public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { Call(); }
    }
    [Serializable] public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { Call(arg0); }
    }
    [Serializable] public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }
        public void Invoke(T0 arg0, T1 arg1) { Call(arg0, arg1); }
    }
    [Serializable] public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { Remove(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { Call(arg0, arg1, arg2); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is dropped, so selectedObject below works on
        /// EventSystem.current rather than on the passed system, as Unity's class does.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
        public bool used { get; private set; }
        public void Use() { used = true; }
        public void Reset() { used = false; }
        public GameObject selectedObject { get { return EventSystem.current.currentSelectedGameObject; } set { EventSystem.current.SetSelectedGameObject(value); } }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public float distance;
        public int index, depth, sortingLayer, sortingOrder;
        public Vector3 worldPosition, worldNormal;
        public Vector2 screenPosition;
        public bool isValid { get { return gameObject != null; } }
        public void Clear() { this = default(RaycastResult); }
        public override string ToString() { return "Name: " + (gameObject != null ? gameObject.name : "") + " depth: " + depth; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public enum FramePressState { Pressed, Released, PressedAndReleased, NotChanged }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public int pointerId;
        public Vector2 position, delta, pressPosition, scrollDelta;
        public InputButton button;
        public int clickCount;
        public float clickTime;
        public bool dragging, eligibleForClick, useDragThreshold = true;
        public GameObject pointerEnter, rawPointerPress, lastPress, pointerDrag;
        public RaycastResult pointerCurrentRaycast, pointerPressRaycast;
        public List<GameObject> hovered = new List<GameObject>();
        public Camera enterEventCamera, pressEventCamera;
        GameObject m_Press;
        public GameObject pointerPress { get { return m_Press; } set { if (m_Press != value) { lastPress = m_Press; m_Press = value; } } }
        public bool IsPointerMoving() { return delta.sqrMagnitude > 0f; }
        public override string ToString() { return "Position: " + position + " delta: " + delta; }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get { return (h, d) => h.OnPointerEnter((PointerEventData)d); } }
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get { return (h, d) => h.OnPointerExit((PointerEventData)d); } }
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get { return (h, d) => h.OnPointerDown((PointerEventData)d); } }
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get { return (h, d) => h.OnPointerUp((PointerEventData)d); } }
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get { return (h, d) => h.OnPointerClick((PointerEventData)d); } }
        public static EventFunction<IInitializePotentialDragHandler> initializePotentialDrag { get { return (h, d) => h.OnInitializePotentialDrag((PointerEventData)d); } }
        public static EventFunction<IBeginDragHandler> beginDragHandler { get { return (h, d) => h.OnBeginDrag((PointerEventData)d); } }
        public static EventFunction<IDragHandler> dragHandler { get { return (h, d) => h.OnDrag((PointerEventData)d); } }
        public static EventFunction<IEndDragHandler> endDragHandler { get { return (h, d) => h.OnEndDrag((PointerEventData)d); } }
        public static EventFunction<IDropHandler> dropHandler { get { return (h, d) => h.OnDrop((PointerEventData)d); } }
        public static EventFunction<IScrollHandler> scrollHandler { get { return (h, d) => h.OnScroll((PointerEventData)d); } }
        public static EventFunction<ISelectHandler> selectHandler { get { return (h, d) => h.OnSelect(d); } }
        public static EventFunction<IDeselectHandler> deselectHandler { get { return (h, d) => h.OnDeselect(d); } }
        public static EventFunction<ISubmitHandler> submitHandler { get { return (h, d) => h.OnSubmit(d); } }

        static IEnumerable<T> Handlers<T>(GameObject go) where T : IEventSystemHandler
        {
            if (go == null || !go.activeInHierarchy) return Enumerable.Empty<T>();
            return go.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled);
        }
        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler { return Handlers<T>(go).Any(); }
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            T[] handlers = Handlers<T>(target).ToArray();
            foreach (T h in handlers)
            {
                try { functor(h, eventData); }
                catch (Exception ex) { Debug.LogException(ex); }
            }
            return handlers.Length > 0;
        }
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
                if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
            return null;
        }
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            GameObject target = GetEventHandler<T>(root);
            if (target != null) Execute(target, eventData, callbackFunction);
            return target;
        }
    }

    public class BaseInputModule : UIBehaviour { }
    /// <summary>
    /// Empty here: the pointer handling that Unity's StandaloneInputModule does is done by
    /// EventSystem.Update below, and RaycastAll never consults BaseRaycaster components.
    /// </summary>
    public class StandaloneInputModule : BaseInputModule { }
    public class BaseRaycaster : UIBehaviour { }

    // The event system, with the standalone input module's work: it turns the host's mouse into pointer events on the UI.
    public class EventSystem : UIBehaviour
    {
        static EventSystem s_Current;
        public static EventSystem current
        {
            get
            {
                // When none exists, this stub finds one or creates a new GameObject carrying one;
                // Unity's getter just returns null then.
                if (s_Current == null) s_Current = FindObjectOfType<EventSystem>() ?? new GameObject("EventSystem").AddComponent<EventSystem>();
                return s_Current;
            }
            set { s_Current = value; }
        }
        public int pixelDragThreshold = 10;
        public bool sendNavigationEvents = true;
        public GameObject currentSelectedGameObject { get; private set; }
        /// <summary>
        /// Always false in this stub; Unity reports true while SetSelectedGameObject is running.
        /// </summary>
        public bool alreadySelecting { get { return false; } }
        PointerEventData m_Pointer;

        protected override void Awake() { if (s_Current == null) s_Current = this; }
        public void SetSelectedGameObject(GameObject selected)
        {
            if (currentSelectedGameObject == selected) return;
            var data = new BaseEventData(this);
            ExecuteEvents.Execute(currentSelectedGameObject, data, ExecuteEvents.deselectHandler);
            currentSelectedGameObject = selected;
            ExecuteEvents.Execute(selected, data, ExecuteEvents.selectHandler);
        }
        /// <summary>
        /// The pointer data is ignored and a fresh BaseEventData is sent, whereas Unity passes the
        /// given data to the deselect and select handlers.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) { SetSelectedGameObject(selected); }

        // Every raycast target under the position, the topmost first.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            Canvas.ForceUpdateCanvases();
            var hits = new List<RaycastResult>();
            int order = 0;
            foreach (GameObject root in Engine.Roots())
                foreach (Graphic g in root.GetComponentsInChildren<Graphic>())
                {
                    order++;
                    if (!g.raycastTarget || !g.isActiveAndEnabled || !BlocksRaycasts(g.transform)) continue;
                    if (!((RectTransform)g.transform).ScreenRect().Contains(eventData.position)) continue;
                    hits.Add(new RaycastResult { gameObject = g.gameObject, depth = order, screenPosition = eventData.position, worldPosition = eventData.position });
                }
            // Hits are ordered only by hierarchy walk order, later ones first, with no sorting
            // layer, sorting order or camera distance as Unity's raycasters use; worldPosition
            // just holds the screen position.
            hits.Sort((a, b) => b.depth.CompareTo(a.depth));
            for (int i = 0; i < hits.Count; i++) { RaycastResult r = hits[i]; r.index = i; raycastResults.Add(r); }
        }
        static bool BlocksRaycasts(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                CanvasGroup cg = t.GetComponent<CanvasGroup>();
                if (cg != null && cg.enabled && !cg.blocksRaycasts) return false;
            }
            return true;
        }
        public bool IsPointerOverGameObject() { return IsPointerOverGameObject(-1); }
        /// <summary>
        /// pointerId is ignored: this raycasts the current mouse position afresh, while Unity asks
        /// the input module about that pointer's last raycast.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId)
        {
            var results = new List<RaycastResult>();
            RaycastAll(new PointerEventData(this) { position = Input.mousePosition }, results);
            return results.Count > 0;
        }

        /// <summary>
        /// Only the left mouse button and a single pointer are handled, and sendNavigationEvents is
        /// never read, so no move, submit or cancel events are sent as Unity's
        /// StandaloneInputModule would.
        /// </summary>
        protected virtual void Update()
        {
            if (s_Current != this) return;
            if (m_Pointer == null) m_Pointer = new PointerEventData(this) { position = Input.mousePosition };
            PointerEventData p = m_Pointer;
            Vector2 pos = Input.mousePosition;
            p.delta = pos - p.position;
            p.position = pos;
            p.Reset();
            var results = new List<RaycastResult>();
            RaycastAll(p, results);
            p.pointerCurrentRaycast = results.Count > 0 ? results[0] : default(RaycastResult);
            GameObject over = p.pointerCurrentRaycast.gameObject;

            if (p.pointerEnter != over)
            {
                if (p.pointerEnter != null) ExecuteEvents.ExecuteHierarchy(p.pointerEnter, p, ExecuteEvents.pointerExitHandler);
                p.pointerEnter = over;
                if (over != null) ExecuteEvents.ExecuteHierarchy(over, p, ExecuteEvents.pointerEnterHandler);
            }
            if (Input.GetMouseButtonDown(0))
            {
                p.pressPosition = pos;
                p.pointerPressRaycast = p.pointerCurrentRaycast;
                p.eligibleForClick = true;
                p.delta = Vector2.zero;
                p.dragging = false;
                p.useDragThreshold = true;
                GameObject press = ExecuteEvents.ExecuteHierarchy(over, p, ExecuteEvents.pointerDownHandler) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
                float now = Time.unscaledTime;
                p.clickCount = press == p.lastPress && press != null && now - p.clickTime < 0.3f ? p.clickCount + 1 : 1;
                p.clickTime = now;
                p.pointerPress = press;
                p.rawPointerPress = over;
                p.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(over);
                if (p.pointerDrag != null) ExecuteEvents.Execute(p.pointerDrag, p, ExecuteEvents.initializePotentialDrag);
            }
            if (Input.GetMouseButton(0) && !Input.GetMouseButtonDown(0) && p.pointerDrag != null)
            {
                if (!p.dragging && (p.pressPosition - pos).sqrMagnitude >= pixelDragThreshold * pixelDragThreshold)
                {
                    ExecuteEvents.Execute(p.pointerDrag, p, ExecuteEvents.beginDragHandler);
                    p.dragging = true;
                }
                if (p.dragging && p.delta.sqrMagnitude > 0f)
                {
                    p.eligibleForClick = false;
                    ExecuteEvents.Execute(p.pointerDrag, p, ExecuteEvents.dragHandler);
                }
            }
            if (Input.GetMouseButtonUp(0))
            {
                ExecuteEvents.Execute(p.pointerPress, p, ExecuteEvents.pointerUpHandler);
                GameObject click = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
                if (p.pointerPress != null && p.pointerPress == click && p.eligibleForClick)
                    ExecuteEvents.Execute(p.pointerPress, p, ExecuteEvents.pointerClickHandler);
                else if (p.dragging && over != null)
                    ExecuteEvents.ExecuteHierarchy(over, p, ExecuteEvents.dropHandler);
                if (p.dragging && p.pointerDrag != null) ExecuteEvents.Execute(p.pointerDrag, p, ExecuteEvents.endDragHandler);
                p.eligibleForClick = false;
                p.pointerPress = null;
                p.rawPointerPress = null;
                p.dragging = false;
                p.pointerDrag = null;
            }
            if (Input.mouseScrollDelta.sqrMagnitude > 0f && over != null)
            {
                p.scrollDelta = Input.mouseScrollDelta;
                ExecuteEvents.ExecuteHierarchy(over, p, ExecuteEvents.scrollHandler);
            }
        }
    }
}
