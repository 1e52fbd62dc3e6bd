using UnityEngine;
/*
 * DOCUMENT
 * SIMPLE RAYCASTING SCRIPT
 * USES Vector3 DIRRECTION AND Vector3 OFFSET TO RAY FROM WHEREVER YOU NEED BY DEFINING AXIS, ROTATION OR ANYTHING IN BETWEEN
 * YOU CAN USE WORLD RELATED AXIS LIKE Vector3.left, dOES NOT HAVE TO BE RELATED TO TRANSFORM OR ANY VECTOR MATH*/
public class Raycaster : MonoBehaviour
{
	[SerializeField] private float dist = 1;
	[SerializeField] private Vector3 direction = Vector3.left;
	[SerializeField] private Vector3 offset = Vector3.zero;
	[SerializeField] private LayerMask mask;

	private Ray resultingRay;
	[SerializeField] private bool foundWall;

	private void Start()
	{
		// Direction and offset are world-space, so rotating the object doesn't turn the ray.
		resultingRay = new Ray(transform.position + offset, direction);
	}
	private void Update()
	{
		resultingRay = new Ray(transform.position + offset, direction);
	}

	private void FixedUpdate()
	{
		// Uses the ray from the latest Update and ignores triggers; only a collider whose name
		// contains Wall, case-sensitive, counts.
		if (Physics.Raycast(resultingRay, out RaycastHit hit, dist, mask, QueryTriggerInteraction.Ignore))
		{ foundWall = hit.collider.name.Contains("Wall"); }
		else foundWall = false; 
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		// Ray normalizes its direction, so the line length matches dist.
		Gizmos.DrawLine(resultingRay.origin, resultingRay.direction * dist + resultingRay.origin);
	}
}
