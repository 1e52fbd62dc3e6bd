/*
 * Invokes OnEventTriggered when TriggerEvent is called, but only while CanTriggerEvent is true.
 * Nothing here runs on its own.
 */
using UnityEngine;
using UnityEngine.Events;

public class TriggerWhenEnabled : MonoBehaviour
{
    public bool CanTriggerEvent;
	public UnityEvent OnEventTriggered;

	public void TriggerEvent()
	{
		if (CanTriggerEvent) OnEventTriggered?.Invoke();
	}
}
