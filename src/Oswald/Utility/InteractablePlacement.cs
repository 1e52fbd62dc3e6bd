/*
 * Lets subclasses reset the scale to one and the local height to -0.35.
 */
using UnityEngine;

public class InteractablePlacement : MonoBehaviour
{
	protected void Initialize()
	{
		transform.localScale = Vector3.one;
		transform.localPosition = new Vector3(transform.localPosition.x, -0.35f, transform.localPosition.z);
	}
}
