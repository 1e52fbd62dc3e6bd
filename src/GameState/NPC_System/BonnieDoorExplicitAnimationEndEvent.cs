/*
 * Extends ExplicitAnimationEndEvent with an extra OnForceStop event for bound listeners.
 */
using UnityEngine.Events;

public class BonnieDoorExplicitAnimationEndEvent : ExplicitAnimationEndEvent
{
	public UnityEvent OnForceStop;
}
