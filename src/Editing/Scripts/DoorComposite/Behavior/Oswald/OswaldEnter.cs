/*
 * Drives Oswald entering through a door. PlayEnterAnim fires StartEnterEvent only when the
 * previous room's name contains the sibling door's target room, and FinishEntering fires
 * EndEnterEvent. While enabled, it listens for SpringBonnie.OnOswaldCaught and deactivates itself.
 */
using MoreMountains.Feedbacks;
using UnityEngine;
using UnityEngine.Events;

// behavior class for oswald getting in and out of any door
public class OswaldEnter : MonoBehaviour
{
    [SerializeField]
    private VFXPlayer EnterVFX;
    [SerializeField]
    private UnityEvent StartEnterEvent;
    [SerializeField]
    private UnityEvent EndEnterEvent;

    public void OnEnable()
    {
        SpringBonnie.OnOswaldCaught += OnOswaldCaught;
    }

    public void OnDisable()
    {
        SpringBonnie.OnOswaldCaught -= OnOswaldCaught;
    }

    public void PlayEnterAnim()
    {
        // The door is searched among the parent's children, so this object must share a parent
        // with an InteractableDoor.
        var myDoor = transform.parent.GetComponentInChildren<InteractableDoor>();
        if (!myDoor)
        {
            Log.Error("Misplaced Oswald Enter Object!");
            return;
        }

        // The null check runs first so Contains is never called on a null name; with no previous
        // room nothing fires.
        if (SingletonMB<LocationManager>.Instance.PreviousRoomName != null && SingletonMB<LocationManager>.Instance.PreviousRoomName.Contains(myDoor.GetDoorTargetRoomName()))
        {
            StartEnterEvent.Invoke();
        }
        
    }

    private void OnOswaldCaught()
    {
        gameObject.SetActive(false); // For safety
    }

    public void FinishEntering()
    {
        EndEnterEvent.Invoke();
    }
}
