// Stand-in for the Unity engine: the 2D colliders (Collider2D, BoxCollider2D, CapsuleCollider2D). A collider
// is its world rectangle: the transform's position, rotation and lossy scale applied to its offset and size.
// The physics step (PhysicsWorld) sends the trigger and collision messages of overlapping rectangles and
// answers Physics2D's queries.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        internal virtual Vector2 Size => Vector2.zero;

        internal Bounds WorldBounds() => BoundsUtility.Transformed(transform, offset, Size);

        internal Rigidbody2D attachedBody => GetComponentInParent<Rigidbody2D>();

        internal bool Live => isActiveAndEnabled;

        public bool OverlapPoint(Vector2 point)
        {
            Bounds b = WorldBounds();
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }

        internal override void OnEngineEnabledChanged(bool enabled) { if (enabled) PhysicsWorld.Add(this); }
        internal override void OnEngineDestroy() => PhysicsWorld.Remove(this);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override Vector2 Size => size;
    }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(0.5f, 1f);

        internal override Vector2 Size => size;
    }
}
