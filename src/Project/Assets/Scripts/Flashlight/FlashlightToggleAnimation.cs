/*
 * Hooks one frame of one action on the target animator. When that frame fires and the player is
 * Oswald, it activates the on or off timing object according to whether the flashlight is
 * equipped; Toggle never deactivates either object.
 */
using UnityEngine;

public class FlashlightToggleAnimation : MonoBehaviour
{
    [SerializeField] private string actionAssociated;
    [SerializeField] private int targetFrame;
    [SerializeField] private CustomAnimator targetAnimator;

    [SerializeField] private GameObject toggleOnTimingEvent;
    [SerializeField] private GameObject toggleOffTimingEvent;

    protected void Start()
    {
        if (actionAssociated != string.Empty && targetAnimator)
        {
            targetAnimator.OnFrameExtend(actionAssociated, targetFrame, delegate { if (AdventurePC.Instance is Oswald oswal) Toggle(oswal.FlashtlightEquipped); });
        }
    }

    public void Toggle(bool flag)
    {
        if (flag)
        {
            toggleOnTimingEvent.SetActive(true);
        }
        else
        {
            toggleOffTimingEvent.SetActive(true);
        }
    }
}
