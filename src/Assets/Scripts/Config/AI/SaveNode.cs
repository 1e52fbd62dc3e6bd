/*
 * Serializable save form of a path node, converted by PatrolPathHelper.
 */
namespace ZALRIVAN
{
	using System;
	using static GameSave;
	using UnityEngine;

	[Serializable]
	public class SaveNode
	{
        public string Name;
		public SaveVector3 OverrideGlobalPosition;

		public SaveNode()
		{}
	}
}
