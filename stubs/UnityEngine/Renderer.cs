// Stand-in for the Unity engine: Renderer, the base of the components that draw. Nothing is drawn; it keeps
// what the code sets (enabled, sorting, materials) and answers bounds and isVisible from the transform.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        bool m_Enabled = true;
        int m_SortingLayerID;
        int m_SortingOrder;
        Material m_SharedMaterial;
        [NonSerialized] bool m_MaterialInstanced;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        public string sortingLayerName { get => SortingLayer.IDToName(m_SortingLayerID); set => m_SortingLayerID = SortingLayer.NameToID(value); }
        public int sortingLayerID { get => m_SortingLayerID; set => m_SortingLayerID = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }

        public Material sharedMaterial
        {
            get => m_SharedMaterial;
            set { m_SharedMaterial = value; m_MaterialInstanced = false; }
        }

        // As in Unity, reading material gives this renderer its own copy of the shared one.
        public Material material
        {
            get
            {
                if (!m_MaterialInstanced && m_SharedMaterial != null)
                {
                    m_SharedMaterial = new Material(m_SharedMaterial) { name = m_SharedMaterial.name + " (Instance)" };
                    m_MaterialInstanced = true;
                }
                return m_SharedMaterial;
            }
            set { m_SharedMaterial = value; m_MaterialInstanced = value != null; }
        }

        // World bounds: the drawn size around the transform (a point where the renderer has no size).
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        // Visible when drawn and inside the view of an enabled camera.
        public bool isVisible
        {
            get
            {
                if (!m_Enabled || m_Destroyed || !gameObject.activeInHierarchy) return false;
                Bounds b = bounds;
                foreach (var camera in Camera.s_Enabled)
                    if (camera.ViewBounds().Intersects2D(b)) return true;
                return false;
            }
        }
    }
}
