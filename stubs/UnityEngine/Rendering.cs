// Stand-in for the Unity engine: the 2D and mesh renderers (SpriteRenderer, LineRenderer, MeshRenderer,
// SpriteMask, ParticleSystemRenderer), MeshFilter and sorting layers. They keep what the code sets.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SpriteMaskInteraction { None = 0, VisibleInsideMask = 1, VisibleOutsideMask = 2 }

    public class SpriteRenderer : Renderer
    {
        public SpriteRenderer() => sharedMaterial = Material.s_SpritesDefault;

        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public SpriteMaskInteraction maskInteraction { get; set; }

        // The sprite's bounds placed by the transform.
        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                Bounds local = sprite.bounds;
                return BoundsUtility.Transformed(transform, local.center, local.size);
            }
        }
    }

    public class SpriteMask : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];

        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;

        public int positionCount
        {
            get => m_Positions.Length;
            set => System.Array.Resize(ref m_Positions, Mathf.Max(0, value));
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length)
            {
                Debug.LogError($"LineRenderer.SetPosition index out of bounds! Index: {index}, Count: {m_Positions.Length}");
                return;
            }
            m_Positions[index] = position;
        }

        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < positions.Length && i < m_Positions.Length; i++) m_Positions[i] = positions[i];
        }

        public override Bounds bounds
        {
            get
            {
                if (m_Positions.Length == 0) return base.bounds;
                var b = new Bounds(m_Positions[0], Vector3.zero);
                foreach (var p in m_Positions) b.Encapsulate(p);
                return b;
            }
        }
    }

    /// <summary>
    /// MeshRenderer keeps no mesh bounds here, so bounds stays the zero-size box at the transform
    /// position; Unity gives the world box of the mesh being drawn.
    /// </summary>
    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    // Sorting layers by name; "Default" has the id 0 and the project's layers are numbered as they are first named.
    public struct SortingLayer
    {
        static readonly List<string> names = new List<string> { "Default" };

        /// <summary>
        /// Here an unknown name is added as a new layer and gets the next id, whereas Unity has
        /// only the layers set in the project and adds none for a new name.
        /// </summary>
        public static int NameToID(string name)
        {
            if (string.IsNullOrEmpty(name)) return 0;
            int index = names.IndexOf(name);
            if (index >= 0) return index;
            names.Add(name);
            return names.Count - 1;
        }

        internal static string IDToName(int id) => id >= 0 && id < names.Count ? names[id] : "";
    }

    internal static class BoundsUtility
    {
        // The world box around a local box (center, size) placed by the transform's position, rotation and scale.
        internal static Bounds Transformed(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 e = size * 0.5f;
            var b = new Bounds(t.TransformPoint(center), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(t.TransformPoint(center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
            return b;
        }

        internal static bool Intersects2D(this Bounds a, Bounds b)
            => a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y;
    }
}
