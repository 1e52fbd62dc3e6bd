// Stand-in for Unity's UI package: ScrollRect. Its normalized positions are computed from where the content lies in
// the viewport and move the content when set; a velocity moves it each frame and slows down, within the bounds;
// a drag moves it by the pointer's delta; the scrollbars follow, and move the content when their value is set.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] float m_Elasticity = 0.1f;
        [SerializeField] bool m_Inertia = true;
        [SerializeField] float m_DecelerationRate = 0.135f;
        [SerializeField] Scrollbar m_HorizontalScrollbar;
        [SerializeField] Scrollbar m_VerticalScrollbar;

        [NonSerialized] Vector2 m_Velocity;
        [NonSerialized] bool m_Dragging;

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public float elasticity { get => m_Elasticity; set => m_Elasticity = value; }
        public Vector2 velocity { get => m_Velocity; set => m_Velocity = value; }

        public Scrollbar verticalScrollbar
        {
            get => m_VerticalScrollbar;
            set
            {
                Listen(m_VerticalScrollbar, OnVerticalScrollbar, false);
                m_VerticalScrollbar = value;
                Listen(m_VerticalScrollbar, OnVerticalScrollbar, isActiveAndEnabled);
                UpdateScrollbars();
            }
        }

        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
        }

        public float horizontalNormalizedPosition { get => GetNormalizedPosition(0); set => SetNormalizedPosition(value, 0); }
        public float verticalNormalizedPosition { get => GetNormalizedPosition(1); set => SetNormalizedPosition(value, 1); }

        RectTransform ViewRect => m_Viewport != null ? m_Viewport : (RectTransform)transform;

        // The content's rect in the viewport's space.
        Rect ContentBounds()
        {
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            Vector3 a = ViewRect.InverseTransformPoint(corners[0]), b = ViewRect.InverseTransformPoint(corners[2]);
            return new Rect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Abs(b.x - a.x), Mathf.Abs(b.y - a.y));
        }

        float GetNormalizedPosition(int axis)
        {
            if (m_Content == null) return 0f;
            Rect content = ContentBounds(), view = ViewRect.rect;
            float hidden = content.size[axis] - view.size[axis];
            if (hidden <= 0f) return view.min[axis] > content.min[axis] + 0.001f ? 1f : 0f;
            return (view.min[axis] - content.min[axis]) / hidden;
        }

        void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null) return;
            Rect content = ContentBounds(), view = ViewRect.rect;
            float hidden = content.size[axis] - view.size[axis];
            float offset = view.min[axis] - value * hidden - content.min[axis];
            MoveContent(axis == 0 ? new Vector2(offset, 0f) : new Vector2(0f, offset));
        }

        // Moves the content by an offset in the viewport's space.
        void MoveContent(Vector2 offset)
        {
            if (offset == Vector2.zero) return;
            m_Content.position += ViewRect.TransformVector(new Vector3(offset.x, offset.y, 0f));
            UpdateScrollbars();
        }

        void UpdateScrollbars()
        {
            if (m_Content == null) return;
            Rect content = ContentBounds(), view = ViewRect.rect;
            if (m_HorizontalScrollbar != null)
            {
                m_HorizontalScrollbar.size = content.width > 0f ? Mathf.Clamp01(view.width / content.width) : 1f;
                m_HorizontalScrollbar.SetValueWithoutNotify(horizontalNormalizedPosition);
            }
            if (m_VerticalScrollbar != null)
            {
                m_VerticalScrollbar.size = content.height > 0f ? Mathf.Clamp01(view.height / content.height) : 1f;
                m_VerticalScrollbar.SetValueWithoutNotify(verticalNormalizedPosition);
            }
        }

        void OnHorizontalScrollbar(float value) => SetNormalizedPosition(value, 0);
        void OnVerticalScrollbar(float value) => SetNormalizedPosition(value, 1);

        static void Listen(Scrollbar bar, Events.UnityAction<float> call, bool on)
        {
            if (bar == null) return;
            bar.onValueChanged.RemoveListener(call);
            if (on) bar.onValueChanged.AddListener(call);
        }

        protected override void OnEnable()
        {
            Listen(m_HorizontalScrollbar, OnHorizontalScrollbar, true);
            Listen(m_VerticalScrollbar, OnVerticalScrollbar, true);
            UpdateScrollbars();
        }

        protected override void OnDisable()
        {
            Listen(m_HorizontalScrollbar, OnHorizontalScrollbar, false);
            Listen(m_VerticalScrollbar, OnVerticalScrollbar, false);
            m_Velocity = Vector2.zero;
        }

        internal override bool Ticks => true;

        internal override void EngineUpdate()
        {
            if (m_Content == null || !isActiveAndEnabled || m_Dragging || m_Velocity == Vector2.zero) return;
            if (!m_Inertia) { m_Velocity = Vector2.zero; return; }
            float dt = Time.unscaledDeltaTime;
            Vector2 move = m_Velocity * dt;
            m_Velocity *= Mathf.Pow(m_DecelerationRate, dt);
            // The stop threshold applies to the whole velocity here; Unity zeroes each axis on its
            // own once that axis falls below one.
            if (m_Velocity.magnitude < 1f) m_Velocity = Vector2.zero;
            Drag(move);
        }

        // Moves the content along the scrolling axes, keeping it within its bounds.
        void Drag(Vector2 move)
        {
            if (!m_Horizontal) move.x = 0f;
            if (!m_Vertical) move.y = 0f;
            MoveContent(move);
            // Content past a bound is put back at that bound and that axis's velocity cleared;
            // elasticity is never used, unlike Unity's default elastic movement, which lets
            // content overshoot and springs it back.
            for (int axis = 0; axis < 2; axis++)
            {
                float n = GetNormalizedPosition(axis);
                if (n < 0f || n > 1f)
                {
                    SetNormalizedPosition(Mathf.Clamp01(n), axis);
                    m_Velocity[axis] = 0f;
                }
            }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            m_Velocity = Vector2.zero;
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || m_Content == null) return;
            Drag(eventData.delta);
            float dt = Time.unscaledDeltaTime;
            // Velocity is set straight from the last delta here; Unity instead blends it toward
            // the content's measured speed each frame.
            if (dt > 0f) m_Velocity = eventData.delta / dt;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) m_Dragging = false;
        }
    }
}
