/*
 * Replays the result of a finished creaky-door minigame for the current location when enabled. If
 * the location's event id is in the save's completed events, it fires the success event when the
 * id is also in completed tasks, and the failure event otherwise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using LazyMagic.LazyHelpers;

public class AutoCreakyDoorEvent : MonoBehaviour
{
	[SerializeField] private UnityEvent OnEventSuccessful;
	[SerializeField] private UnityEvent OnEventFailed;

	protected virtual void OnEnable()
	{
		if(!SingletonMB<LocationManager>.Instance)
		{
			return;
		}
		// Built exactly as CreakyDoorMinigame builds EVENT_IDENTIFIER, so both read and write the
		// same save entries.
		var event_identifier = StringHelperMethods.Combine(SingletonMB<LocationManager>.Instance.LocationPrefix, "Event_CreakyDoorMinigame", '_');
		if(GameSave.Current.EventsCompleted.Contains(event_identifier))
		{
			// Player completed the event, now trigger based on completion state
			if(GameSave.Current.TasksCompleted.Contains(event_identifier))
			{
				OnEventSuccessful?.Invoke();
			}
			else
			{
				OnEventFailed?.Invoke();
			}
			// Removing the id from both sets keeps the result from replaying on the next enable.
			GameSave.Current.EventsCompleted.Remove(event_identifier);
			GameSave.Current.TasksCompleted.Remove(event_identifier);
		}
	}
}
