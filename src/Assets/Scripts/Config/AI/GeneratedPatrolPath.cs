/*
 * Turns a PatrolPath into world waypoints and steps an AI through them. An initial path that has
 * nodes is walked once. When it runs out, the looping path, if there is one, replaces it and is
 * cycled from then on; otherwise the AI holds the last initial waypoint. TrySetTargetToNextRoom
 * moves the shared needle and reports the outcome as flags, while TargetRoomPosition and
 * TargetRoomName read the current waypoint. Save and load copy the waypoints and the needle
 * exactly as they are, without generating them again.
 */
namespace ZALRIVAN
{
	using System;
	using System.Linq;
	using ZALRIVAN.AI;
	using static GameSave;
	using UnityEngine;
	using UnityEngine.AI;

	[Serializable]
	public class GeneratedPatrolPath
	{
		/// <summary>
		/// Each value is a distinct bit, so several outcomes can be combined with | in one result
		/// and tested with &amp;.
		/// </summary>
		public enum WaypointEndResultTypes
		{
			RESULT_EMPTY = 0,

			RESULT_POINT_REACHED = 1 << 0,

			RESULT_INITIAL_WAYPOINT_STARTED = 1 << 1,
			RESULT_INITIAL_WAYPOINT_DONE = 1 << 2,
			
			RESULT_LOOPING_WAYPOINT_STARTED = 1 << 3,
			RESULT_LOOPING_WAYPOINT_DONE = 1 << 4
		}

		private bool m_usingInitialPath;
		private PatrolPath.PathNode[] m_initialPath;
		private PatrolPath.PathNode[] m_loopingPath;

		private Vector3[] m_waypoints;
		private int m_waypointNeedle;

		private AIPostPatrolDecision m_idealAction;
		public AIPostPatrolDecision IdealAction => m_idealAction;

		public static GeneratedPatrolPath LoadFromSave(SavePatrolPath savePatrolPath)
		{
			return new GeneratedPatrolPath()
			{
				m_usingInitialPath = savePatrolPath.isUsingInitPath,

				m_initialPath = PatrolPathHelper.ToPathNode(savePatrolPath.initPath),
				m_loopingPath = PatrolPathHelper.ToPathNode(savePatrolPath.loopPath),
				m_waypoints = savePatrolPath.waypoints.Select(v => (Vector3)v).ToArray(),

				m_waypointNeedle = savePatrolPath.waypointNeedle,
				
				m_idealAction = savePatrolPath.idealAction
			};
		}

		public SavePatrolPath ToSavableFormat()
		{
			return new SavePatrolPath()
			{
				isUsingInitPath = m_usingInitialPath,
				initPath = PatrolPathHelper.ToSaveNode(m_initialPath),
				loopPath = PatrolPathHelper.ToSaveNode(m_loopingPath),
				waypoints = m_waypoints.Select(v => (SaveVector3)v).ToArray(),
				waypointNeedle = m_waypointNeedle,
				idealAction = m_idealAction
			};
		}

		/// <summary>
		/// On the initial path, a step that stays inside the array returns RESULT_EMPTY. Stepping
		/// past the end either switches to the looping path or holds the needle on the last
		/// waypoint, and sets the flags shown below.
		/// </summary>
		public WaypointEndResultTypes TrySetTargetToNextRoom()
		{
			WaypointEndResultTypes result = WaypointEndResultTypes.RESULT_EMPTY;

			if (m_usingInitialPath)
			{
				m_waypointNeedle++;

				if (m_waypointNeedle >= m_waypoints.Length)
				{
					result |= WaypointEndResultTypes.RESULT_POINT_REACHED;

					if (m_loopingPath?.Length > 0)
					{
						m_usingInitialPath = false;
						GenerateWaypoints();

						result |= WaypointEndResultTypes.RESULT_INITIAL_WAYPOINT_DONE;
						result |= WaypointEndResultTypes.RESULT_LOOPING_WAYPOINT_STARTED;
					}
					else
					{
						m_waypointNeedle = m_waypoints.Length - 1;

						result |= WaypointEndResultTypes.RESULT_INITIAL_WAYPOINT_DONE;
						result |= WaypointEndResultTypes.RESULT_INITIAL_WAYPOINT_STARTED;
					}
				}
			}
			else
			{
				m_waypointNeedle++;

				if (m_waypointNeedle >= m_waypoints.Length)
					result |= WaypointEndResultTypes.RESULT_LOOPING_WAYPOINT_DONE;

				// Wraps past the end back to the start: with 3 waypoints, needle 2 becomes 3, is
				// flagged as loop done, and then (3 + 3) % 3 gives 0. An empty array pins the
				// needle at 0.
				m_waypointNeedle = m_waypoints.Length > 0 ? (m_waypointNeedle + m_waypoints.Length) % m_waypoints.Length : 0;

				result |= WaypointEndResultTypes.RESULT_POINT_REACHED;
			}

			return result;
		}

		public Vector3 TargetRoomPosition
		{
			get
			{
				if (m_waypoints.Length == 0)
					return Vector3.zero;

				// The clamp keeps the needle inside the array; with no waypoints the result is the
				// world origin.
				return m_waypoints[Mathf.Clamp(m_waypointNeedle, 0, m_waypoints.Length - 1)];
			}
		}

		public string TargetRoomName => (m_usingInitialPath ? m_initialPath : m_loopingPath)[m_waypointNeedle].Name;

		public GeneratedPatrolPath()
		{}
		public GeneratedPatrolPath(PatrolPath patrolPath)
		{
			m_idealAction = patrolPath.IdealAction;
			m_initialPath = patrolPath.InitialPathByName;
			m_loopingPath = patrolPath.LoopPathByName;
			// A null or empty initial path starts the AI directly on the looping path.
			m_usingInitialPath = m_initialPath != null && m_initialPath.Length > 0;

			GenerateWaypoints();
		}

		private void GenerateWaypoints()
		{
			PatrolPath.PathNode[] usedPath = m_usingInitialPath ? m_initialPath : m_loopingPath;

			m_waypointNeedle = 0;

			if (usedPath == null || usedPath.Length == 0)
			{
				m_waypoints = new Vector3[0];
			}
			else
			{
				m_waypoints = new Vector3[usedPath.Length];
				for (int i = 0; i < usedPath.Length; i++)
				{
					// A zero override means no override, so a node cannot be pinned to the world
					// origin itself.
					if (usedPath[i].OverrideGlobalPosition != Vector3.zero)
					{
						m_waypoints[i] = usedPath[i].OverrideGlobalPosition;
						continue;
					}

					NavMeshLocations.TryGetPositionOfRoom(usedPath[i].Name, out m_waypoints[i]);

					// Snaps the room position to the nearest NavMesh point within 10 units on any
					// area; if none is found, the looked-up position is kept.
					if (NavMesh.SamplePosition(m_waypoints[i], out NavMeshHit hit, 10f, NavMesh.AllAreas))
                        m_waypoints[i] = hit.position;
                }
			}
		}
	}
}
