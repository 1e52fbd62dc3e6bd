// Stand-in for the Unity engine: the physics step, run in each fixed step after FixedUpdate. Bodies move
// (Rigidbody, Rigidbody2D); a dynamic body that overlaps a solid collider is pushed out along the shallowest
// axis and stops moving into it; then every pair of overlapping colliders, one of them on a body, gets
// OnTrigger*/OnCollision* Enter, Stay and Exit (2D: with the suffix), sent to the colliders' objects and their
// bodies' objects. As in Unity, a 2D pair also exits when one of its colliders is disabled; a 3D pair is dropped.
// A destroyed 2D collider's pairs exit as it goes, while the objects' components are still there.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class PhysicsWorld
    {
        internal static readonly Vector3 Gravity = new Vector3(0f, -9.81f, 0f);
        internal static readonly Vector2 Gravity2D = new Vector2(0f, -9.81f);

        sealed class Contact
        {
            public bool trigger;
            public Vector3 impulse;
        }

        static readonly List<Component> s_Components = new List<Component>();
        static readonly Dictionary<(Component, Component), Contact> s_Contacts = new Dictionary<(Component, Component), Contact>();
        static bool s_Hooked;

        internal static void Add(Component component)
        {
            if (!s_Hooked)
            {
                s_Hooked = true;
                PlayerLoop.fixedStepHooks.Add(Step);
                PlayerLoop.resetHooks.Add(() => { s_Components.Clear(); s_Contacts.Clear(); });
            }
            if (!s_Components.Contains(component)) s_Components.Add(component);
        }

        internal static void Remove(Component component) => s_Components.Remove(component);

        internal static void Exit2D(Collider2D collider)
        {
            foreach (var pair in s_Contacts.Where(p => p.Key.Item1 == collider || p.Key.Item2 == collider).ToList())
            {
                s_Contacts.Remove(pair.Key);
                Send(pair.Key, pair.Value, "Exit");
            }
        }

        internal static IEnumerable<Collider> Colliders() => s_Components.OfType<Collider>().Where(c => c.Live).ToList();
        internal static IEnumerable<Collider2D> Colliders2D() => s_Components.OfType<Collider2D>().Where(c => c.Live).ToList();

        static bool Live(Component c) => !c.m_Destroyed && c.gameObject.activeInHierarchy;

        static void Step()
        {
            float dt = Time.fixedDeltaTime;
            foreach (var body in s_Components.OfType<Rigidbody>().Where(Live).ToList()) body.Step(dt);
            foreach (var body in s_Components.OfType<Rigidbody2D>().Where(Live).ToList()) body.Step(dt);

            var colliders = Colliders().ToList();
            var colliders2D = Colliders2D().ToList();
            var current = new Dictionary<(Component, Component), Contact>();
            var bodies = colliders.ToDictionary(c => (Component)c, c => (Component)c.attachedRigidbody);
            foreach (var c in colliders2D) bodies[c] = c.attachedBody;
            Overlaps(colliders.Cast<Component>().ToList(), bodies, current, false);
            Overlaps(colliders2D.Cast<Component>().ToList(), bodies, current, true);

            foreach (var pair in current)
                Send(pair.Key, pair.Value, s_Contacts.ContainsKey(pair.Key) ? "Stay" : "Enter");
            foreach (var pair in s_Contacts.ToList())
            {
                if (current.ContainsKey(pair.Key)) continue;
                bool gone = !Live(pair.Key.Item1) || !Live(pair.Key.Item2) || !IsEnabled(pair.Key.Item1) || !IsEnabled(pair.Key.Item2);
                if (!gone || pair.Key.Item1 is Collider2D) Send(pair.Key, pair.Value, "Exit");
            }
            s_Contacts.Clear();
            foreach (var pair in current) s_Contacts[pair.Key] = pair.Value;
        }

        static bool IsEnabled(Component c) => c is Collider c3 ? c3.enabled : ((Behaviour)c).enabled;

        static Bounds BoundsOf(Component c) => c is Collider c3 ? c3.WorldBounds() : ((Collider2D)c).WorldBounds();
        static bool IsTrigger(Component c) => c is Collider c3 ? c3.isTrigger : ((Collider2D)c).isTrigger;
        /// <summary>
        /// Every Rigidbody2D counts as dynamic here, so one set to Kinematic is still pushed out
        /// and collides with static colliders, which a kinematic 2D body in Unity does not do by
        /// default.
        /// </summary>
        static bool IsDynamic(Component body) => body is Rigidbody rb ? !rb.isKinematic : body is Rigidbody2D;

        // Finds the overlapping pairs that interact, pushing dynamic bodies out of solid colliders first.
        static void Overlaps(List<Component> colliders, Dictionary<Component, Component> bodies, Dictionary<(Component, Component), Contact> found, bool flat)
        {
            var bounds = colliders.Select(BoundsOf).ToArray();
            for (int i = 0; i < colliders.Count; i++)
            {
                Component a = colliders[i], bodyA = bodies[a];
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Component b = colliders[j], bodyB = bodies[b];
                    if (bodyA == null && bodyB == null || bodyA != null && bodyA == bodyB) continue;
                    bool trigger = IsTrigger(a) || IsTrigger(b);
                    bool dynamicA = bodyA != null && IsDynamic(bodyA), dynamicB = bodyB != null && IsDynamic(bodyB);
                    if (!trigger && !dynamicA && !dynamicB || !Touch(bounds[i], bounds[j], flat)) continue;
                    var contact = new Contact { trigger = trigger };
                    if (!trigger) contact.impulse = Separate(bounds[i], bounds[j], dynamicA ? bodyA : null, dynamicB ? bodyB : null, flat);
                    if (a.GetInstanceID() < b.GetInstanceID()) found[(a, b)] = contact;
                    else
                    {
                        contact.impulse = -contact.impulse;
                        found[(b, a)] = contact;
                    }
                }
            }
        }

        static bool Touch(Bounds a, Bounds b, bool flat)
            => a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y
               && (flat || a.min.z <= b.max.z && a.max.z >= b.min.z);

        // Pushes the dynamic bodies apart along the axis of least overlap (split when both move) and takes
        // away their velocity into each other. Returns the impulse given to the first body.
        static Vector3 Separate(Bounds a, Bounds b, Component bodyA, Component bodyB, bool flat)
        {
            int axis = -1;
            float depth = float.PositiveInfinity;
            for (int k = 0; k < (flat ? 2 : 3); k++)
            {
                float d = Mathf.Min(a.max[k] - b.min[k], b.max[k] - a.min[k]);
                if (d < depth) { depth = d; axis = k; }
            }
            if (depth <= 0f) return Vector3.zero;
            float sign = a.center[axis] < b.center[axis] ? -1f : 1f;
            var push = Vector3.zero;
            push[axis] = sign * depth * (bodyA != null && bodyB != null ? 0.5f : 1f);
            Vector3 impulse = Vector3.zero;
            if (bodyA != null) impulse = Push(bodyA, push, axis);
            if (bodyB != null)
            {
                Vector3 other = Push(bodyB, -push, axis);
                if (bodyA == null) impulse = -other;
            }
            return impulse;
        }

        static Vector3 Push(Component body, Vector3 push, int axis)
        {
            body.transform.position += push;
            float sign = Mathf.Sign(push[axis]);
            if (body is Rigidbody rb)
            {
                Vector3 v = rb.velocity;
                if (v[axis] * sign >= 0f) return Vector3.zero;
                Vector3 change = Vector3.zero;
                change[axis] = -v[axis];
                rb.velocity = v + change;
                return change * rb.mass;
            }
            var rb2 = (Rigidbody2D)body;
            Vector2 v2 = rb2.velocity;
            if (v2[axis] * sign >= 0f) return Vector3.zero;
            Vector2 change2 = Vector2.zero;
            change2[axis] = -v2[axis];
            rb2.velocity = v2 + change2;
            return change2;
        }

        static void Send((Component, Component) pair, Contact contact, string phase)
        {
            var (a, b) = pair;
            bool flat = a is Collider2D;
            string name = (contact.trigger ? "OnTrigger" : "OnCollision") + phase + (flat ? "2D" : "");
            foreach (var (self, other, impulse) in new[] { (a, b, contact.impulse), (b, a, -contact.impulse) })
            {
                object argument = contact.trigger ? other
                    : flat ? new Collision2D { m_Collider = (Collider2D)other }
                    : (object)new Collision { m_Collider = (Collider)other, m_Impulse = impulse };
                Component body = self is Collider c3 ? c3.attachedRigidbody : ((Collider2D)self).attachedBody;
                foreach (var target in new[] { self.gameObject, body != null ? body.gameObject : null }.Distinct())
                    if (target != null && !target.m_Destroyed && target.activeInHierarchy) PlayerLoop.Message(target, name, argument);
            }
        }

        // Where a ray (unit direction) enters a rectangle; 0 when it starts inside. A zero direction only finds
        // the rectangle it starts in.
        internal static bool RayRect(Vector2 origin, Vector2 direction, Vector2 min, Vector2 max, out float distance)
        {
            float tMin = 0f, tMax = float.PositiveInfinity;
            distance = 0f;
            for (int k = 0; k < 2; k++)
            {
                if (Mathf.Abs(direction[k]) < 1E-8f)
                {
                    if (origin[k] < min[k] || origin[k] > max[k]) return false;
                    continue;
                }
                float t1 = (min[k] - origin[k]) / direction[k], t2 = (max[k] - origin[k]) / direction[k];
                tMin = Mathf.Max(tMin, Mathf.Min(t1, t2));
                tMax = Mathf.Min(tMax, Mathf.Max(t1, t2));
                if (tMin > tMax) return false;
            }
            distance = tMin;
            return true;
        }
    }
}
