// Stand-in for the Unity engine: the 3D colliders (Collider, BoxCollider, SphereCollider). A collider is its
// world box: the transform's position, rotation and lossy scale applied to its center and size. The physics
// step (PhysicsWorld) sends the trigger and collision messages of overlapping boxes and answers Physics' queries.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        bool m_Enabled = true;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        internal virtual Bounds WorldBounds() => new Bounds(transform.position, Vector3.zero);

        internal bool Live => m_Enabled && !m_Destroyed && gameObject.activeInHierarchy;

        internal override void OnEngineEnabledChanged(bool enabled) { if (enabled) PhysicsWorld.Add(this); }
        internal override void OnEngineDestroy() => PhysicsWorld.Remove(this);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds WorldBounds() => BoundsUtility.Transformed(transform, center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override Bounds WorldBounds()
        {
            Vector3 s = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
        }
    }
}
