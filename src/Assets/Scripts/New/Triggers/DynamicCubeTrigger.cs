/*
 * Reports whether the AdventurePC instance stands inside a box centred at the object's position
 * plus offset, sized by cuboidBounds and turned with the object's rotation, and draws that box as
 * a magenta gizmo while the object is selected.
 */
using UnityEngine;

public class DynamicCubeTrigger : AdditionalTrigger
{
	#region Variables.

    [SerializeField] protected Vector3 cuboidBounds;
	[SerializeField] protected Vector3 offset;

    private Bounds cubeBounds;

	#endregion

	#region Methods.

	public void Awake() => UpdateBounds();

    protected void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.magenta;

        UpdateBounds();
        DrawRotatedBounds();
    }

	public override bool check() => AdventurePC.Instance && IsWithinBounds(AdventurePC.Instance.Position);

    private void UpdateBounds() => cubeBounds = new Bounds(transform.position + offset, cuboidBounds);

    private void DrawRotatedBounds()
    {
        Gizmos.matrix = Matrix4x4.TRS(transform.position + offset, transform.rotation, Vector3.one);
        Gizmos.DrawWireCube(Vector3.zero, cuboidBounds);
    }

    private bool IsWithinBounds(Vector3 point)
    {
        // Undoes the object's rotation around the box centre so each axis can be compared with
        // half the size; size (4,2,4) accepts local x within ±2. Object scale is not applied.
        Vector3 localPoint = Quaternion.Inverse(transform.rotation) * (point - (transform.position + offset));
        Vector3 halfBounds = cuboidBounds / 2f;
        
        return Mathf.Abs(localPoint.x) <= halfBounds.x && 
               Mathf.Abs(localPoint.y) <= halfBounds.y && 
               Mathf.Abs(localPoint.z) <= halfBounds.z;
    }

	#endregion
}
