/*
 * Proximity trigger that fires onTriggerEnter only when the player character is within
 * triggerDistance with the flashlight equipped, and fires onTriggerExit once they move beyond that
 * distance, whether or not the flashlight is on.
 */
using UnityEngine;


public class PIZ_Night2_FreddyHead : ProximityTrigger
{
    protected override void Update()
    {
        if (!AdventurePC.Instance)
        {
            return;
        }

        // At exactly triggerDistance, neither branch changes state.
        if ((AdventurePC.Instance as Oswald).FlashtlightEquipped && !this.IsInTrigger && Vector3.Distance(AdventurePC.Instance.Position, base.transform.position) < this.triggerDistance)
        {
            this.IsInTrigger = true;
            this.onTriggerEnter?.Invoke();
        }
        else if (this.IsInTrigger && Vector3.Distance(AdventurePC.Instance.Position, base.transform.position) > this.triggerDistance)
        {
            this.IsInTrigger = false;
            this.onTriggerExit?.Invoke();
        }
    }
}
