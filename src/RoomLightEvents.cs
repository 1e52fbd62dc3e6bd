/*
 * Fires a lights-on or lights-off UnityEvent for one named room. Start fires it once, from
 * LocationManager's lit state combined with the global generator flag. All enabled handlers also
 * sit in a static list, from which InvokeEvent can be called again later.
 */
using UnityEngine;
using UnityEngine.Events;

using System.Collections.Generic;
using MoreMountains.Feedbacks;

public class RoomLightEvents : MonoBehaviour
{
	/// <summary>
	/// Holds enabled handlers only: OnEnable adds and OnDisable removes.
	/// </summary>
	public static List<RoomLightEvents> ActiveEventHandlers = new List<RoomLightEvents>();

	private Room RelatedRoom;

	[SerializeField]
	private string RelatedRoomName;

	[SerializeField]
	private UnityEvent OnLightsOnEvent;

	[SerializeField]
	private UnityEvent OnLightsOffEvent;

	private bool IsRoomLit
	{
		get
		{
			return SingletonMB<LocationManager>.Instance.IsRoomLit(RelatedRoomName);
		}
	}

    private bool IsGeneratorUp
    {
        get
        {
            return Room.GeneratorFlag;
        }
    }

	private void OnEnable()
	{
		ActiveEventHandlers.Add(this);
	}

	private void OnDisable()
	{
		ActiveEventHandlers.Remove(this);
	}

	// Start is called before the first frame update
	void Start()
    {
        // Lights count as on only when the room is lit and Room.GeneratorFlag is set; either one
        // false fires the off event.
        InvokeEvent(SingletonMB<LocationManager>.Instance.IsRoomLit(RelatedRoomName) && Room.GeneratorFlag);
	}

	/// <summary>
	/// Exactly one of the two events fires per call.
	/// </summary>
	public void InvokeEvent(bool on)
	{
		if (on)
		{
            OnLightsOnEvent?.Invoke();
			return;
		} OnLightsOffEvent?.Invoke();
    }

    void OnValidate()
	{
		// Turns an assigned room into its name and then drops the reference, so only
		// RelatedRoomName persists.
		if (RelatedRoom)
		{
			RelatedRoomName = RelatedRoom.name;
			RelatedRoom = null;
		}
	}
}
