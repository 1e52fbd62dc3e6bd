// Stand-in for the Unity engine: Physics and Physics2D queries, their hits and the collision messages'
// arguments. Queries answer from the colliders' world boxes (see Collider, Collider2D): a ray hits where it
// enters a box; a 3D ray ignores boxes that it starts in, a 2D one hits them at distance 0, as in Unity.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    /// <summary>
    /// Only the collider, point and distance are kept; Unity's RaycastHit also reports the surface
    /// normal, which this one lacks.
    /// </summary>
    public struct RaycastHit
    {
        internal Collider m_Collider;
        internal Vector3 m_Point;
        internal float m_Distance;

        public Collider collider => m_Collider;
        public Vector3 point => m_Point;
        public float distance => m_Distance;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
    }

    public struct RaycastHit2D
    {
        internal Collider2D m_Collider;
        internal Vector2 m_Point;
        internal float m_Distance;

        public Collider2D collider => m_Collider;
        public Vector2 point => m_Point;
        public float distance => m_Distance;

        public static implicit operator bool(RaycastHit2D hit) => hit.m_Collider != null;
    }

    public class Collision
    {
        internal Collider m_Collider;
        internal Vector3 m_Impulse;

        public GameObject gameObject => m_Collider != null ? m_Collider.gameObject : null;
        public Vector3 impulse => m_Impulse;
    }

    /// <summary>
    /// Only the other collider is carried; Unity's Collision2D also gives the contacts and the
    /// relative velocity, which this one lacks.
    /// </summary>
    public class Collision2D
    {
        internal Collider2D m_Collider;

        public GameObject gameObject => m_Collider != null ? m_Collider.gameObject : null;
    }

    public static class Physics
    {
        const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(ray.origin, ray.direction, 0f, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(origin, direction, 0f, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(origin, direction, 0f, out _, maxDistance, layerMask, queryTriggerInteraction);

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(origin, direction, radius, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        // A sphere cast is a ray against the boxes grown by the radius.
        static bool Cast(Vector3 origin, Vector3 direction, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction query)
        {
            hitInfo = default;
            if (direction == Vector3.zero) return false;
            direction = direction.normalized;
            float best = maxDistance;
            foreach (var collider in PhysicsWorld.Colliders())
            {
                if ((layerMask & (1 << collider.gameObject.layer)) == 0) continue;
                if (collider.isTrigger && query == QueryTriggerInteraction.Ignore) continue;
                Bounds b = collider.WorldBounds();
                // Growing the box by the radius keeps its corners square, so a sphere cast here
                // can hit near a corner where a real sphere, as in Unity, would pass by.
                b.Expand(radius * 2f);
                if (b.Contains(origin)) continue;
                if (!b.IntersectRay(new Ray(origin, direction), out float distance) || distance > best) continue;
                best = distance;
                hitInfo = new RaycastHit { m_Collider = collider, m_Distance = distance, m_Point = collider.WorldBounds().ClosestPoint(origin + direction * distance) };
            }
            return hitInfo.m_Collider != null;
        }
    }

    public static class Physics2D
    {
        const int DefaultRaycastLayers = ~(1 << 2);

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
            => Cast(origin, Vector2.zero, direction, distance, layerMask);

        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers)
            => Cast(origin, size, direction, distance, layerMask);

        // A box cast is a ray against the rectangles grown by the box (its angle aside).
        static RaycastHit2D Cast(Vector2 origin, Vector2 size, Vector2 direction, float maxDistance, int layerMask)
        {
            var hit = new RaycastHit2D();
            float best = maxDistance;
            direction = direction.normalized;
            foreach (var collider in PhysicsWorld.Colliders2D())
            {
                if ((layerMask & (1 << collider.gameObject.layer)) == 0) continue;
                Bounds b = collider.WorldBounds();
                Vector2 min = (Vector2)b.min - size * 0.5f, max = (Vector2)b.max + size * 0.5f;
                if (!PhysicsWorld.RayRect(origin, direction, min, max, out float distance) || distance > best) continue;
                best = distance;
                Vector2 at = origin + direction * distance;
                hit = new RaycastHit2D
                {
                    m_Collider = collider,
                    m_Distance = distance,
                    m_Point = Vector2.Max(b.min, Vector2.Min(b.max, at)),
                };
            }
            return hit;
        }
    }
}
