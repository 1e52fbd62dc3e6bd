/*
 * Serializable description of a patrol: room nodes for a one-time initial path and for a looping
 * path, plus the decision to take afterwards. GeneratedPatrolPath turns it into waypoints.
 */
namespace ZALRIVAN
{
	using System;
	using System.Linq;
	using UnityEngine;

	[Serializable]
	public struct PatrolPath
	{
		[Serializable]
		public struct PathNode
		{
			public string Name;
			public Vector3 OverrideGlobalPosition;

			public void SetRoomName(string newName) => Name = newName;
			
			/// <param name="name">Name of the room, must be case sensitive.</param>
			public PathNode(string name)
			{
				// Resetting to default first leaves OverrideGlobalPosition at zero, which
				// GeneratedPatrolPath reads as no override.
				this = default(PathNode);
				Name = name;
			}

			public override readonly string ToString()
			{
				if (OverrideGlobalPosition != Vector3.zero)
					return string.Format("{0} {1}", Name, OverrideGlobalPosition);
				return Name;
			}
		}

		public string Identifier;
		
		public PathNode[] InitialPathByName;
		public PathNode[] LoopPathByName;
		public AIPostPatrolDecision IdealAction;

		public override readonly string ToString()
			=> string.Format("{0}: {1} [{2}] [{3}]", Identifier, IdealAction, string.Join(',', InitialPathByName), string.Join(',', LoopPathByName));
		
		/// <summary>
		/// Only the initial path is set, so a path generated from this walks those rooms once and
		/// then holds the last one.
		/// </summary>
		public static PatrolPath FromInitialPath(params string[] initialPath)
		{
			return new PatrolPath()
			{
				InitialPathByName = initialPath.Select(s => new PathNode(s)).ToArray()
			};
		}

		public static PatrolPath FromInitialPath(params PathNode[] initialPath)
		{
			return new PatrolPath()
			{
				InitialPathByName = initialPath
			};
		}
	}
}
