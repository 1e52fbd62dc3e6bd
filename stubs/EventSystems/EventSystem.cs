// Stand-in for Unity's UI package: the event system (UIBehaviour, EventSystem, the event data and the handler interfaces).
// Selecting an object tells the handlers of the old and the new selection; pointer events reach a handler when the host
// or the game calls it, as an input module would.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }

        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        [SerializeField] GameObject m_FirstSelected;
        [NonSerialized] GameObject m_CurrentSelected;
        [NonSerialized] bool m_SelectionGuard;

        // The first enabled event system, as in Unity.
        public static EventSystem current => s_Systems.Count > 0 ? s_Systems[0] : null;

        public GameObject firstSelectedGameObject { get => m_FirstSelected; set => m_FirstSelected = value; }
        public GameObject currentSelectedGameObject => m_CurrentSelected;
        public bool alreadySelecting => m_SelectionGuard;

        static EventSystem() => PlayerLoop.resetHooks.Add(() => s_Systems.Clear());

        protected override void OnEnable()
        {
            if (!s_Systems.Contains(this)) s_Systems.Add(this);
        }

        protected override void OnDisable() => s_Systems.Remove(this);

        void Start()
        {
            if (m_FirstSelected != null && m_CurrentSelected == null) SetSelectedGameObject(m_FirstSelected);
        }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            try
            {
                if (selected == m_CurrentSelected) return;
                GameObject previous = m_CurrentSelected;
                // In this stub the new object is already current while the old one's OnDeselect
                // runs. Unity's EventSystem sets it only after the deselect handlers, so there
                // currentSelectedGameObject still names the old object.
                m_CurrentSelected = selected;
                if (previous != null)
                    foreach (var handler in previous.GetComponents<IDeselectHandler>()) Call(handler, h => h.OnDeselect(pointer));
                if (selected != null)
                    foreach (var handler in selected.GetComponents<ISelectHandler>()) Call(handler, h => h.OnSelect(pointer));
            }
            finally { m_SelectionGuard = false; }
        }

        // A handler runs only while its behaviour is enabled, as with ExecuteEvents.
        static void Call<T>(T handler, Action<T> call)
        {
            if (handler is Behaviour b && !b.isActiveAndEnabled) return;
            try { call(handler); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    public class BaseEventData
    {
        /// <summary>
        /// This stub drops the event system passed in. Unity's BaseEventData keeps it to give
        /// currentInputModule and selectedObject, and it also has used, Use and Reset, which this
        /// stub lacks.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public InputButton button { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public BaseRaycaster module;
        public int depth;
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
}
