/*
 * Fires OnPreviousRoomMatched once LocationManager reports a PreviousRoomName equal to
 * previousRoom. A static Active slot decides whether OnEnable schedules that wait. OnValidate can
 * fill previousRoom from a door's FadeToScene, and Simulate fires the event at once without
 * waiting.
 */
using UnityEngine;
using UnityEngine.Events;

public class AutoEventOnPreviousRoom : MonoBehaviour
{
    /// <summary>
    /// Shared by every instance; it is set only in OnEnable and is never cleared here.
    /// </summary>
    public static AutoEventOnPreviousRoom Active;

	public string previousRoom;

	public UnityEvent OnPreviousRoomMatched;

    private GameObject DoorToCopy;
    private void OnEnable()
	{
		// Does nothing when there is no LocationManager, or when this component is already Active,
		// so re-enabling the active one does not queue a second wait.
		if (!SingletonMB<LocationManager>.Instance ||
                (Active != null && Active == this))
		{
			return;
		}
        Active = this;
		// The condition is re-read from LocationManager, so a later change to previousRoom is
		// still honoured before the match.
		this.InvokeDelayed(
			new WaitUntil(() => SingletonMB<LocationManager>.Instance.PreviousRoomName == previousRoom),
			() => OnPreviousRoomMatched?.Invoke()
		);
	}

    void OnValidate()
    {
        if (DoorToCopy)
        {
            var door = DoorToCopy?.GetComponent<InteractableDoor>();
            if (door != null)
            {
                var currentInteraction = door.GetCurrentInteraction;
                        if (currentInteraction != null && currentInteraction.FadeToScene != string.Empty)
                {
                    // Keeps the text after the last underscore, so "A_B_Hall" gives "Hall". A name
                    // with no underscore is used whole.
                    var parts = currentInteraction.FadeToScene.Split('_');
                    previousRoom = parts[parts.Length-1];
                }
            }
        }
            // Cleared on every validation, whether or not a name was copied.
            DoorToCopy = null;
    }

	private void Simulate()
	{
		OnPreviousRoomMatched?.Invoke();
	}
}
