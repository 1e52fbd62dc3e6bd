/*
 * Fires OnLit when the player has a flashlight equipped and faces toward this object along x, and
 * fires OnUnlit when that stops being true. Start also sets the state directly once the player
 * exists, without raising an event. After that, Update raises an event only when the state
 * changes.
 */
using UnityEngine;
using UnityEngine.Events;

public class PlayerFlashlightTracker : MonoBehaviour
{
    public UnityEvent OnLit;
    public UnityEvent OnUnlit;

    private bool isLit = false;

    private bool isFlashlightFacingTracker()
    {
        if (AdventurePC.Instance)
        {
            var adventurePC = AdventurePC.Instance as Oswald;
            if (adventurePC is not null && adventurePC.FlashtlightEquipped == true)
            {
                AbsoluteDirection playerDir = new(adventurePC.FacingDirection);

                Vector2 dir = playerDir.GetVector;

                // Example: a player at x 2 facing right has this object at x 5, and 2 - 5 < 0, so
                // it is lit. Distance and height are ignored, and a facing with dir.x 0 is never
                // lit.
                if ((dir.x > 0 && adventurePC.Position.x - transform.position.x < 0) || (dir.x < 0 && adventurePC.Position.x - transform.position.x > 0))
                    return true;
            }
        }

        return false;
    }

    private void Start()
    {
        this.InvokeDelayed(new WaitUntil(() => AdventurePC.Instance), () => {
            isLit = isFlashlightFacingTracker();
        });
    }

    // Update is called once per frame
    void Update()
    {
        if (!AdventurePC.Instance)
            return;

        if (!isLit && isFlashlightFacingTracker())
        {
            isLit = true;

            OnLit?.Invoke();
            return;
        }
        else if (isLit && !isFlashlightFacingTracker())
        {
            isLit = false;
            OnUnlit?.Invoke();
            return;
        }
    }
}
