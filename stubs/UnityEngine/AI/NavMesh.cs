// Stand-in for Unity's navigation (UnityEngine.AI). There is no baked mesh: the whole world is walkable and a
// path is the straight line to its end. A NavMeshAgent walks its transform along it at its speed each frame; an
// agent that does not cross links by itself stops on an active off-mesh link (a door) that lies on its line.
using System;
using System.Collections.Generic;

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

    // The off-mesh links of the scene (doors), both ways; the active ones are on the mesh.
    public class OffMeshLink : Behaviour
    {
        internal static readonly List<OffMeshLink> s_Active = new List<OffMeshLink>();

        public Transform startTransform { get; set; }
        public Transform endTransform { get; set; }

        internal override void OnEngineEnabledChanged(bool enabled)
        {
            s_Active.Remove(this);
            if (enabled) s_Active.Add(this);
        }

        internal override void OnEngineDestroy() => s_Active.Remove(this);
    }

    public struct OffMeshLinkData
    {
        internal OffMeshLink m_Link;

        public OffMeshLink offMeshLink => m_Link;
    }

    public class NavMeshAgent : Behaviour
    {
        [NonSerialized] bool m_HasPath;
        [NonSerialized] Vector3 m_Destination;
        [NonSerialized] Vector3 m_Velocity;
        [NonSerialized] bool m_VelocitySet;
        [NonSerialized] OffMeshLink m_Link;
        [NonSerialized] Vector3 m_LinkEntry, m_LinkExit;
        [NonSerialized] bool m_OnLink;

        public float speed { get; set; } = 3.5f;
        public float radius { get; set; } = 0.5f;
        public bool isStopped { get; set; }
        public bool autoTraverseOffMeshLink { get; set; } = true;

        public bool isOnNavMesh => isActiveAndEnabled;
        public bool hasPath => m_HasPath;
        public bool isOnOffMeshLink => isActiveAndEnabled && m_OnLink;
        public OffMeshLinkData nextOffMeshLinkData => new OffMeshLinkData { m_Link = m_Link };

        // Where the agent walks to next: the link on its way, or the end of its path.
        Vector3 Waypoint => m_Link != null ? m_LinkEntry : m_Destination;

        // On a link the path goes on from the link's far end; before one it passes both of the link's ends.
        public NavMeshPath path
        {
            get
            {
                var result = new NavMeshPath();
                if (m_OnLink) result.corners = new[] { m_LinkExit, m_Destination };
                else if (m_Link != null) result.corners = new[] { transform.position, m_LinkEntry, m_LinkExit, m_Destination };
                else if (m_HasPath) result.Straight(transform.position, m_Destination);
                if (m_HasPath) result.status = NavMeshPathStatus.PathComplete;
                return result;
            }
        }

        public Vector3 desiredVelocity
            => m_HasPath && !isStopped && !m_OnLink ? (Waypoint - transform.position).normalized * speed : Vector3.zero;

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
            if (!m_OnLink) FindLink();
            return true;
        }

        // The nearest active link with one end on the straight way (within the agent's radius) and the other end nearer
        // the destination; an agent that stands on that end is on the link already.
        void FindLink()
        {
            m_Link = null;
            if (autoTraverseOffMeshLink) return;
            Vector3 from = transform.position, way = m_Destination - from;
            float length = way.magnitude, nearest = float.MaxValue;
            if (length <= 0f) return;
            foreach (var link in OffMeshLink.s_Active)
            {
                if (!link.startTransform || !link.endTransform) continue;
                for (int end = 0; end < 2; end++)
                {
                    Vector3 entry = (end == 0 ? link.startTransform : link.endTransform).position;
                    Vector3 exit = (end == 0 ? link.endTransform : link.startTransform).position;
                    float along = Vector3.Dot(entry - from, way) / length;
                    if (along < 0f || along > length || along >= nearest
                        || (m_Destination - exit).sqrMagnitude >= (m_Destination - entry).sqrMagnitude) continue;
                    if ((from + way / length * along - entry).magnitude > radius) continue;
                    nearest = along;
                    m_Link = link;
                    m_LinkEntry = entry;
                    m_LinkExit = exit;
                }
            }
            m_OnLink = m_Link != null && (m_LinkEntry - from).magnitude <= 0.05f;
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
            m_HasPath = m_OnLink = false;
            m_Link = null;
            m_Velocity = Vector3.zero;
            return true;
        }

        internal override bool Ticks => true;

        internal override void EngineUpdate()
        {
            bool velocitySet = m_VelocitySet;
            m_VelocitySet = false;
            if (!isActiveAndEnabled || !m_HasPath || isStopped || m_OnLink)
            {
                m_Velocity = Vector3.zero;
                return;
            }
            Vector3 position = transform.position, toEnd = Waypoint - position;
            if (!velocitySet) m_Velocity = toEnd.normalized * speed;
            Vector3 step = m_Velocity * Time.deltaTime;
            if (step.sqrMagnitude >= toEnd.sqrMagnitude)
            {
                transform.position = Waypoint;
                m_Velocity = Vector3.zero;
                if (m_Link != null) m_OnLink = true;
                else m_HasPath = false;
            }
            else transform.position = position + step;
        }

        // A disabled agent leaves its path and any link it stood on.
        internal override void OnEngineEnabledChanged(bool enabled)
        {
            if (!enabled)
            {
                m_HasPath = m_OnLink = false;
                m_Link = null;
                m_Velocity = Vector3.zero;
            }
        }
    }
}
