using NoxLibrary;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A monobehaviour to easly run IsRoomLit or IsRoomUnlit event so we don't have to code anything but trigger actions and room prefabs
/// </summary>
public class CurrentRoomLightListener : MonoBehaviour
{
	public UnityEvent IsRoomLit;
	public UnityEvent IsRoomUnlit;

	private bool isRoomLit = false;
	/// <summary>
	/// Keeps Update from comparing against isRoomLit before Start has read it from the room.
	/// </summary>
	private bool NotReady = true;

	/// <summary>
	/// Wait until location manager and current room be available, then get current room light as default status.
	/// </summary>
	/// <returns></returns>
	IEnumerator Start()
	{
        yield return new WaitUntil(() => { return SingletonMB<LocationManager>.Instance && SingletonMB<LocationManager>.Instance.CurrentRoom;    });

		// New room was assigned to LocationManager and script worked weirdly, so I decided to change it and get always the current CurrentRoom instead
		if (isRoomLit = SingletonMB<LocationManager>.Instance.CurrentRoom.IsRoomLit())
		{
			IsRoomLit?.Invoke();
		}
		else
		{
			IsRoomUnlit?.Invoke();
		}
		NotReady = false;
	}

    void Update()
    {
		if (NotReady)
			return;

		// XOR is true only when the cached state differs from the room's, so an event fires once
		// per change, not every frame.
		if (SingletonMB<LocationManager>.Instance && SingletonMB<LocationManager>.Instance.CurrentRoom && isRoomLit ^ SingletonMB<LocationManager>.Instance.CurrentRoom.IsRoomLit())
		{
            // Caching the new state here makes the next frame see no difference.
            if (isRoomLit = SingletonMB<LocationManager>.Instance.CurrentRoom.IsRoomLit())
            {
                IsRoomLit?.Invoke();
            }
            else
            {
                IsRoomUnlit?.Invoke();
            }
        }
    }
}
