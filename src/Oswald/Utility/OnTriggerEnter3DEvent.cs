/*
 * Fires enter and exit UnityEvents for 3D triggers; an empty targetTag lets every collider
 * through, otherwise only colliders with that exact tag count.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnTriggerEnter3DEvent : MonoBehaviour
{
    [SerializeField]
    private string targetTag = string.Empty;
	[SerializeField]
	private UnityEvent OnTriggerEnterEvent, OnTriggerExitEvent;
	
	private void OnTriggerEnter(Collider col)
	{
		if(targetTag != string.Empty && col.tag != targetTag)
			return;
		
		OnTriggerEnterEvent?.Invoke();
	}
	
	private void OnTriggerExit(Collider col)
	{
		if(targetTag != string.Empty && col.tag != targetTag)
			return;
		
		OnTriggerExitEvent?.Invoke();
	}
}
