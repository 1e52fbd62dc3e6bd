/*
 * Places one parallax layer relative to the origin and offset objects it is given, which must be
 * set before SetPosition is called.
 */
namespace ZALRIVAN.ParallaxSystem
{
	using UnityEngine;

	public class ParallaxLayer : MonoBehaviour
	{
		[SerializeField, Min(0)]
		private int m_order;

		[SerializeField]
		private float m_speedX = 1;

		[SerializeField]
		private float m_speedY = 1;


		[SerializeField]
		private ParallaxOffset m_offset;
		public ParallaxOffset Offset => m_offset;

		[SerializeField]
		private ParallaxOrigin m_origin;
		public ParallaxOrigin Origin => m_origin;

		public void SetReference(ParallaxOrigin origin, ParallaxOffset offset)
		{
			m_origin = origin;
			m_offset = offset;
		}

		public int GetOrder => m_order;

		public void SetPosition(Vector3 Offset)
		{
			// Example: origin (10,0), offset (2,0), input (4,3) and speeds 0.5 and 1 give (2,3),
			// so the layer lands at (6,-3).
			Offset.x *= m_speedX;
			Offset.y *= m_speedY;

			transform.position = m_origin.Position - m_offset.Position - Offset;
		}
	}
}
