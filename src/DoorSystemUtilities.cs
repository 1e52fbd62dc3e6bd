/*
 * Forwards to InteractableDoor's static LockAll and UnlockAll. The timed overload locks, then
 * calls UnlockAll after the given duration.
 */
using ZALRIVAN;
using UnityEngine;
using UnityEngine.Events;

public class DoorSystemUtilities : MonoBehaviour
{
    public void UnlockAllDoors()
    {
        InteractableDoor.UnlockAll();
    }
    public void LockAllDoors()
    {
        InteractableDoor.LockAll();
    }
    public void LockAllDoors(float duration)
    {
        InteractableDoor.LockAll();
        this.InvokeDelayed(duration, ()=> InteractableDoor.UnlockAll());
    }
}
