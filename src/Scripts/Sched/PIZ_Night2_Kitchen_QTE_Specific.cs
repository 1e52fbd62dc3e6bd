/*
 * Fires OnSuccessEvent on the first frame in which the room is unlit, the player has entered,
 * Oswald has his flashlight equipped and he faces Freddy's head horizontally. It then disables
 * itself, which stops Update, so the event fires only once per enable.
 */
using UnityEngine;
using UnityEngine.Events;

public class PIZ_Night2_Kitchen_QTE_Specific : MonoBehaviour
{
    public UnityEvent OnSuccessEvent;
    public Room Room;

    public Transform FreddyHead;

    public bool PlayerEntered = false;

    public bool RoomIsDark => !Room.IsRoomLit();
    public bool PlayerFacedToTarget
    {
        get
        {
            if (!AdventurePC.Instance || !FreddyHead)
            {
                return false;
            }

            Vector3 vectorToFreddy = FreddyHead.position - AdventurePC.Instance.Position;
            AbsoluteDirection oswaldFacing = new AbsoluteDirection(AdventurePC.Instance.FacingDirection);
            Vector3 oswaldFaceVector = oswaldFacing.GetVector;

            // Only the signs of x are compared, so height differences are ignored. Example: head
            // at x 5 and player at x 2 gives +3, which passes when facing Right. Mathf.Sign
            // returns 1 for 0, so a head at the same x counts as being to the right.
            return (Mathf.Sign(vectorToFreddy.x) == Mathf.Sign(oswaldFaceVector.x));
        }
    }
    public bool PlayerFlashlightIsOn
    {
        get
        {
            return AdventurePC.Instance is Oswald oswald && oswald.FlashtlightEquipped;
        }
    }

    public void SetPlayerEntered(bool flag)
    {
        this.PlayerEntered = flag;
    }

    private void Update()
    {
        if (RoomIsDark && PlayerEntered && PlayerFlashlightIsOn && PlayerFacedToTarget)
        {
            OnSuccessEvent?.Invoke();
            this.enabled = false;
        }
    }
}
