// Stand-in for the Unity engine: Rigidbody and Rigidbody2D. In each fixed step (PhysicsWorld) a dynamic body
// falls under gravity and moves by its velocity; a kinematic one moves only where it is told. Forces change
// the velocity at once.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public enum ForceMode2D { Force = 0, Impulse = 1 }

    [Flags]
    public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotation = 112 }

    public class Rigidbody : Component
    {
        [NonSerialized] Vector3 m_Velocity;
        float m_Mass = 1f;
        [NonSerialized] internal Vector3? m_MoveTo;

        public float mass { get => m_Mass; set => m_Mass = Mathf.Max(1E-07f, value); }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }
        [field: NonSerialized] public Vector3 angularVelocity { get; set; }

        public Vector3 velocity
        {
            get => m_Velocity;
            set => m_Velocity = Constrained(value);
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: velocity += force / mass * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                case ForceMode.VelocityChange: velocity += force; break;
            }
        }

        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddForce(new Vector3(x, y, z), mode);

        // The body is there at the next fixed step.
        public void MovePosition(Vector3 position) => m_MoveTo = position;

        internal Vector3 Constrained(Vector3 v)
        {
            var c = constraints;
            if ((c & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
            if ((c & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
            if ((c & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
            return v;
        }

        internal bool Dynamic => !isKinematic;

        internal void Step(float dt)
        {
            if (m_MoveTo.HasValue)
            {
                transform.position = m_MoveTo.Value;
                m_MoveTo = null;
            }
            if (isKinematic) return;
            if (useGravity) velocity += PhysicsWorld.Gravity * dt;
            transform.position += m_Velocity * dt;
            // No drag is applied here, so a spin keeps its speed; Unity's Rigidbody slows it with
            // a default angular drag of 0.05.
            Vector3 w = angularVelocity;
            if ((constraints & RigidbodyConstraints.FreezeRotation) == 0 && w != Vector3.zero)
                transform.rotation = Quaternion.Euler(w * (Mathf.Rad2Deg * dt)) * transform.rotation;
        }

        internal override void OnEngineEnabledChanged(bool enabled) { if (enabled) PhysicsWorld.Add(this); }
        internal override void OnEngineDestroy() => PhysicsWorld.Remove(this);
    }

    public class Rigidbody2D : Component
    {
        [NonSerialized] internal Vector2? m_MoveTo;

        [field: NonSerialized] public Vector2 velocity { get; set; }
        public float gravityScale { get; set; } = 1f;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        // Degrees about the z axis.
        public float rotation
        {
            get => transform.eulerAngles.z;
            set => transform.rotation = Quaternion.Euler(0f, 0f, value);
        }

        // On a body of Unity's default mass, 1.
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
            => velocity += mode == ForceMode2D.Impulse ? force : force * Time.fixedDeltaTime;

        // The body is there at the next fixed step.
        public void MovePosition(Vector2 position) => m_MoveTo = position;

        internal void Step(float dt)
        {
            if (m_MoveTo.HasValue)
            {
                position = m_MoveTo.Value;
                m_MoveTo = null;
            }
            // This Rigidbody2D has no body type or drag, so every enabled body falls by
            // gravityScale; in Unity a kinematic or static body does not.
            velocity += PhysicsWorld.Gravity2D * (gravityScale * dt);
            position += velocity * dt;
        }

        internal override void OnEngineEnabledChanged(bool enabled) { if (enabled) PhysicsWorld.Add(this); }
        internal override void OnEngineDestroy() => PhysicsWorld.Remove(this);
    }
}
