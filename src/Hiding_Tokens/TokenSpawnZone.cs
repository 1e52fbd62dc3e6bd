/*
 * Describes a spherical or flat rectangular zone and draws it as a blue gizmo. It returns random
 * points inside the zone and sets a weight equal to its share of a total area, which a caller can
 * use to choose between zones.
 */
using UnityEngine;

public class TokenSpawnZone : MonoBehaviour
{
	public enum Shape
	{
		RECTANGLE,
		CIRCLE
	}

	public Shape Type;

	public float radius;

	public float length, width;

	[SerializeField]
	public float weight;

	public static Vector3 NO_POINT = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);

	public void OnDrawGizmos()
	{
		Gizmos.color = Color.blue;
		if (Type == Shape.CIRCLE)
		{
			drawSphere();
		}
		else if (Type == Shape.RECTANGLE)
		{
			drawBox();
		}
	}

	private void drawSphere()
	{
		Gizmos.DrawSphere(transform.position, radius);
	}

	private void drawBox()
	{
		Gizmos.DrawCube(transform.position, new Vector3(length, 0, width));
	}

	Vector3 getPointInsideCircle()
	{
		// This samples a solid ball, so the point can also sit above or below the zone by up to
		// radius.
		return Random.insideUnitSphere * radius + transform.position;
	}

	Vector3 getPointInsideRectangle()
	{
		// Y is fixed at world zero, not at the zone's own height; X and Z are uniform within the
		// length by width box centered on the zone.
		return new Vector3
		(
			Random.Range(transform.position.x - length/2, transform.position.x + length/2),
			0,
			Random.Range(transform.position.z - width/2, transform.position.z + width/2)
	    );
	}

	public Vector3 getPoint()
	{
		if (Type == Shape.CIRCLE)
			return getPointInsideCircle();

		if (Type == Shape.RECTANGLE)
			return getPointInsideRectangle();

		// This is reached only for an enum value that is neither shape, and it returns the
		// infinite sentinel point.
		return NO_POINT;
	}

	public float GetArea()
	{
		if (Type == Shape.CIRCLE)
			return Mathf.PI * radius * radius;

		return length * width;
	}

	public void SetWeight(float totalArea)
	{
		// Example: an area of 2 with a totalArea of 8 gives a weight of 0.25; a totalArea of zero
		// gives infinity or NaN.
		weight = GetArea() / totalArea;
	}
}
