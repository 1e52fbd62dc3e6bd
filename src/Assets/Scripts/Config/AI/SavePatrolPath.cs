/*
 * Serializable save form of the GeneratedPatrolPath state, including the generated waypoints and
 * the current waypoint index.
 */
namespace ZALRIVAN
{
	using System;
	using static GameSave;
	using UnityEngine;

	[Serializable]
	public class SavePatrolPath
	{
		public bool isUsingInitPath;

		public SaveNode[] initPath;
		public SaveNode[] loopPath;
		public SaveVector3[] waypoints;
		public int waypointNeedle;

		public AIPostPatrolDecision idealAction;

		public SavePatrolPath()
		{}
	}
}
