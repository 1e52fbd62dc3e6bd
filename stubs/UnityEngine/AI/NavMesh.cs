// Stand-in for Unity's navigation (UnityEngine.AI). There is no baked mesh: the whole world is walkable and a
// path is the straight line to its end. A NavMeshAgent walks its transform along it at its speed each frame.
using System;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }

    public struct NavMeshHit
    {
        public Vector3 position { get; internal set; }
    }

    public struct NavMeshQueryFilter
    {
    }

    public class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;

        internal void Straight(Vector3 from, Vector3 to)
        {
            corners = new[] { from, to };
            status = NavMeshPathStatus.PathComplete;
        }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        static readonly string[] builtInAreas = { "Walkable", "Not Walkable", "Jump" };

        public static int GetAreaFromName(string areaName) => Array.IndexOf(builtInAreas, areaName);

        // Every point is on the mesh: the nearest one is the point itself.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.Straight(sourcePosition, targetPosition);
            return true;
        }
    }

    // The off-mesh links of the scene (doors); straight paths never take one.
    public class OffMeshLink : Behaviour
    {
        public Transform startTransform { get; set; }
        public Transform endTransform { get; set; }
    }

    public struct OffMeshLinkData
    {
        public OffMeshLink offMeshLink => null;
    }

    public class NavMeshAgent : Behaviour
    {
        [NonSerialized] bool m_HasPath;
        [NonSerialized] Vector3 m_Destination;
        [NonSerialized] Vector3 m_Velocity;
        [NonSerialized] bool m_VelocitySet;

        public float speed { get; set; } = 3.5f;
        public float radius { get; set; } = 0.5f;
        public bool isStopped { get; set; }
        public bool autoTraverseOffMeshLink { get; set; } = true;

        public bool isOnNavMesh => isActiveAndEnabled;
        public bool hasPath => m_HasPath;
        public bool isOnOffMeshLink => false;
        public OffMeshLinkData nextOffMeshLinkData => default;

        public NavMeshPath path
        {
            get
            {
                var result = new NavMeshPath();
                if (m_HasPath) result.Straight(transform.position, m_Destination);
                return result;
            }
        }

        public Vector3 desiredVelocity
            => m_HasPath && !isStopped ? (m_Destination - transform.position).normalized * speed : Vector3.zero;

        // The velocity of the last move; one set by the code moves the agent in the next frame.
        public Vector3 velocity
        {
            get => m_Velocity;
            set { m_Velocity = value; m_VelocitySet = true; }
        }

        public bool SetDestination(Vector3 target)
        {
            if (!isOnNavMesh)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            m_Destination = target;
            m_HasPath = true;
            return true;
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            if (!isOnNavMesh) return false;
            path.Straight(transform.position, targetPosition);
            return true;
        }

        // Moves the agent there at once, dropping its path.
        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            m_HasPath = false;
            m_Velocity = Vector3.zero;
            return true;
        }

        internal override bool Ticks => true;

        internal override void EngineUpdate()
        {
            bool velocitySet = m_VelocitySet;
            m_VelocitySet = false;
            if (!isActiveAndEnabled || !m_HasPath || isStopped)
            {
                m_Velocity = Vector3.zero;
                return;
            }
            Vector3 position = transform.position, toEnd = m_Destination - position;
            if (!velocitySet) m_Velocity = toEnd.normalized * speed;
            Vector3 step = m_Velocity * Time.deltaTime;
            if (step.sqrMagnitude >= toEnd.sqrMagnitude)
            {
                transform.position = m_Destination;
                m_HasPath = false;
                m_Velocity = Vector3.zero;
            }
            else transform.position = position + step;
        }

        internal override void OnEngineEnabledChanged(bool enabled)
        {
            if (!enabled)
            {
                m_HasPath = false;
                m_Velocity = Vector3.zero;
            }
        }
    }
}
