/*
 * When a 2D collider leaves this trigger, it optionally filters by tag, optionally sends
 * messageToSend to the exiting object, and then fires OnTriggerExit.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnTriggerExit2DEvent : MonoBehaviour
{
	[SerializeField] private UnityEvent OnTriggerExit;

	[SerializeField] private bool detectByTag = false;
    [SerializeField] private string tagToDetect;
    [SerializeField] private bool sendMessage = false;
    [SerializeField] private string messageToSend;

    private void OnTriggerExit2D(Collider2D collision)
	{
        // With detectByTag off, every exiting collider passes; with it on, only an exact tag match
        // does.
        if (detectByTag && tagToDetect != collision.tag)
		{
			// return if we are detecting by tag & the tags don't match
			return;
		}

        if (sendMessage)
        {
            collision.SendMessage(messageToSend);
        }

		OnTriggerExit?.Invoke();
	}
}
