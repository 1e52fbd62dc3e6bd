namespace ZALRIVAN
{
	using System;
	using GameSave;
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
