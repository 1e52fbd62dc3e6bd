/*
 * Converts patrol path nodes to SaveNode records and back, one node or a whole array at a time,
 * for saving and loading a GeneratedPatrolPath.
 */
namespace ZALRIVAN
{
	using System.Linq;
	using static GameSave;
	using UnityEngine;

	public static class PatrolPathHelper
	{
		public static SaveNode ToSaveNode(this PatrolPath.PathNode pathNode)
		{
			return new SaveNode() { 
				Name = pathNode.Name, 
				OverrideGlobalPosition = (SaveVector3)pathNode.OverrideGlobalPosition 
			};
		}

		public static SaveNode[] ToSaveNode(this PatrolPath.PathNode[] pathNodes)
		{
			// A null array stays null, so a missing path round-trips and is still treated as empty
			// when waypoints are generated.
			return pathNodes == null ? null : pathNodes.Select(node => ToSaveNode(node)).ToArray();
		}
		
		public static PatrolPath.PathNode ToPathNode(this SaveNode saveNode)
		{
			return new PatrolPath.PathNode()
			{
				Name = saveNode.Name,
				OverrideGlobalPosition = (Vector3)saveNode.OverrideGlobalPosition
			};
		}

		public static PatrolPath.PathNode[] ToPathNode(this SaveNode[] saveNodes)
		{
			return saveNodes == null ? null: saveNodes.Select(node => ToPathNode(node)).ToArray();
		}
	}
}
