/*
 * Holds the base position that a ParallaxLayer is placed from and that ParallaxSystem subtracts
 * from the tracker position; SetPosition also stores a global flag.
 */
namespace ZALRIVAN.ParallaxSystem
{
	using UnityEngine;
	public class ParallaxOrigin : MonoBehaviour
	{
		[SerializeField]
		private bool UseCurrentPosition;
		
		[SerializeField]
		private bool IsGlobal;

		[SerializeField]
		private Vector3 m_position;

		public Vector3 Position => m_position;

		public void SetPosition(Vector3 location, bool isGlobal = true)
		{
			IsGlobal = isGlobal;
			m_position = location;
		}
	}
}
