using System.Diagnostics;
using UnityEngine;
using UnityEngine.Events;
using Debug = UnityEngine.Debug;

public class OnAnimationReverseBeginEvent : MonoBehaviour
{
	public CustomAnimator animRef;

	public SerializableDictionary<string, UnityEvent> KeyOnEvents;

	void OnEnable()
	{
		if (animRef && KeyOnEvents != null && KeyOnEvents.Count > 0)
		{
			foreach (var o in KeyOnEvents)
			{
			}
		}
	}

	//kinda ugly temp specific use, probably conflicts with future logic. please dont abuse.
	public void OnAnimBegin(string key)
	{
		// Mirrors OnAnimationBeginEvent, but fires only while the animator plays in reverse.
		if (animRef.IsPlaying && animRef?.PlayInReverse == true)
			KeyOnEvents?[key]?.Invoke();
	}
}
