/*
 * On a 2D trigger entry, optionally filters by tag, optionally sends a named message to the other
 * collider's object, then fires OnTriggerEnter.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnTriggerEnter2DEvent : MonoBehaviour
{
	[SerializeField]
	private UnityEvent OnTriggerEnter;
	
	[SerializeField]
	private bool detectByTag;
	[SerializeField]
	private string tagToDetect;
	[SerializeField]
	private bool sendMessage;
	[SerializeField]
	private string messageToSend;
	
	private void OnTriggerEnter2D(Collider2D col)
	{
		if(detectByTag && tagToDetect != col.tag)
			return;
		
		if(sendMessage)
			col.SendMessage(messageToSend);
		OnTriggerEnter?.Invoke();
	}
}
