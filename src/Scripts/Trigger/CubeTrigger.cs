/*
 * Reports whether the player is inside a box centred on this object's position plus offset, with
 * cubeoidBounds as its full size. The box is drawn as a magenta wire cube when selected.
 */
using UnityEngine;

public class CubeTrigger : AdditionalTrigger {
	#region Serialized
	[SerializeField]
	protected Vector3 cubeoidBounds;

	[SerializeField]
	protected Vector3 offset;
	#endregion

	#region Members
	private Bounds cubeBounds;
	#endregion

	#region Methods
	/// <summary>
	/// The box is fixed here, so moving the object later leaves it behind. For example, size
	/// (2,2,2) spans ±1 on each axis around the centre.
	/// </summary>
	public void Awake() => cubeBounds = new Bounds(transform.position + offset, cubeoidBounds);
	#endregion

	#region UnityMethods
	protected void OnDrawGizmosSelected() {
		Gizmos.color = Color.magenta;
		cubeBounds = new Bounds(transform.position + offset, cubeoidBounds);
		Gizmos.DrawWireCube(cubeBounds.center, cubeBounds.size);
	}
	#endregion

	/// <summary>
	/// Returns false when no player instance exists.
	/// </summary>
	public override bool check() => AdventurePC.Instance && cubeBounds.Contains(AdventurePC.Instance.Position);
}
