// Stand-in for Unity's UI package: the layout groups and LayoutRebuilder. A group places its active children from its
// top-left corner, each frame and when a rebuild is forced; a grid also sizes them to its cells.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        internal override bool Ticks => true;

        internal override void EngineUpdate()
        {
            if (isActiveAndEnabled) Arrange();
        }

        internal List<RectTransform> Children()
        {
            var list = new List<RectTransform>();
            foreach (Transform child in transform)
                if (child is RectTransform rt && child.gameObject.activeSelf) list.Add(rt);
            return list;
        }

        // Puts a child's top-left corner at (x, y) right of and below the group's top-left corner, anchored there.
        internal void Place(RectTransform child, float x, float y, Vector2? cell = null)
        {
            Rect own = ((RectTransform)transform).rect;
            Vector2 size = cell ?? child.rect.size;
            child.anchorMin = child.anchorMax = new Vector2(0f, 1f);
            child.sizeDelta = size;
            child.anchoredPosition = new Vector2(own.xMin + x + size.x * child.pivot.x, own.yMax - y - size.y * (1f - child.pivot.y));
        }

        internal abstract void Arrange();
    }

    public class HorizontalLayoutGroup : LayoutGroup
    {
        [SerializeField] float m_Spacing;

        public float spacing { get => m_Spacing; set => m_Spacing = value; }

        /// <summary>
        /// Children keep their own sizes and go left to right from the top-left corner; padding,
        /// child alignment and child size control are not applied, unlike Unity.
        /// </summary>
        internal override void Arrange()
        {
            float x = 0f;
            foreach (var child in Children())
            {
                Place(child, x, 0f);
                x += child.rect.width + m_Spacing;
            }
        }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

        [SerializeField] Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] Vector2 m_Spacing = Vector2.zero;
        [SerializeField] Constraint m_Constraint = Constraint.Flexible;
        [SerializeField] int m_ConstraintCount = 2;

        public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }
        public Constraint constraint { get => m_Constraint; set => m_Constraint = value; }
        public int constraintCount { get => m_ConstraintCount; set => m_ConstraintCount = Mathf.Max(1, value); }

        /// <summary>
        /// Cells always fill rows from the upper left; start corner, start axis, padding and child
        /// alignment are not applied, unlike Unity.
        /// </summary>
        internal override void Arrange()
        {
            var children = Children();
            int columns;
            if (m_Constraint == Constraint.FixedColumnCount) columns = m_ConstraintCount;
            else if (m_Constraint == Constraint.FixedRowCount) columns = Mathf.CeilToInt(children.Count / (float)m_ConstraintCount - 0.001f);
            else columns = Mathf.FloorToInt((((RectTransform)transform).rect.width + m_Spacing.x + 0.001f) / (m_CellSize.x + m_Spacing.x));
            columns = Mathf.Max(1, columns);
            for (int i = 0; i < children.Count; i++)
            {
                Place(children[i], (i % columns) * (m_CellSize.x + m_Spacing.x), (i / columns) * (m_CellSize.y + m_Spacing.y), m_CellSize);
            }
        }
    }

    public static class LayoutRebuilder
    {
        // Lays out the groups under the rect, the innermost first.
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null) return;
            var groups = layoutRoot.GetComponentsInChildren<LayoutGroup>();
            for (int i = groups.Length - 1; i >= 0; i--)
                if (groups[i].isActiveAndEnabled) groups[i].Arrange();
        }
    }
}
