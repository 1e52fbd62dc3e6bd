/*
 * Forwards a float to the named method on targetObject through SendMessage.
 */
using UnityEngine;

public class RandomSetValue : MonoBehaviour
{
	[SerializeField]
	private string methodName;

	[SerializeField]
	private GameObject targetObject;

	public void SetValue(float val)
	{
		targetObject.SendMessage(methodName, val);
	}
}
