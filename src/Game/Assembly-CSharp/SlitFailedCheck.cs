/*
 * Each frame, deactivates this object when both failedCheck and jumpscareCheck are non-null, and
 * activates it when failedCheck is null. Destroyed objects count as null under Unity's comparison.
 */
using UnityEngine;

public class SlitFailedCheck : MonoBehaviour
{
	public GameObject failedCheck, jumpscareCheck;

	private void Update()
	{
		if (failedCheck != null)
		{
			if (jumpscareCheck != null)
			{
				gameObject.SetActive(false);
			}
		}
		else
		{
			gameObject.SetActive(true);
		}
	}
}
