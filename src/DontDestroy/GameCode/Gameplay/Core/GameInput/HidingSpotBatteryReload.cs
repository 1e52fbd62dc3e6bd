/*
 * Lets the player reload the flashlight battery through a minigame, but only after staying in the
 * linked hiding spot for the full delay. The hiding spot's enter and exit events set the hiding
 * flag and the entry time. The flashlight handler then forwards press and release to the minigame.
 * Any interact input clears the minigame, and a finished reload raises an object-use noise.
 * Subscriptions are added in OnEnable and removed in OnDisable, so both serialized references must
 * be assigned before the component is enabled.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

public class HidingSpotBatteryReload : InputListener
{
    [SerializeField]
    private bool IsHiding;
    [SerializeField]
    private float TimeHidden;

    /// <summary>
    /// Seconds spent hidden before input is forwarded; entering at t=10 allows the reload from
    /// t=11.5.
    /// </summary>
    private float delay = 1.5f;

    [SerializeField]
    private MinigameFlashlightReload Reload;

    [SerializeField]
    private InteractableHidingSpot HidingSpot;

    public override int Priority => 8000;
    public override bool DefaultInputConsumption => false;

    protected override void OnEnable()
    {
        base.OnEnable();
        HidingSpot.OnEnterEvent.AddListener(OnHide);
        HidingSpot.OnExitEvent.AddListener(OnExit);
        Reload.OnComplete += MakeNoise;
    }

    protected override void OnDisable()
    {
        HidingSpot.OnEnterEvent.RemoveListener(OnHide);
        HidingSpot.OnExitEvent.RemoveListener(OnExit);
        Reload.OnComplete -= MakeNoise;
        base.OnDisable();
    }

    private void OnHide()
    {
        IsHiding = true;
        // Uses scaled Time.time, so a zero time scale holds back the delay.
        TimeHidden = Time.time;
    }

    private void OnExit()
    {
        IsHiding = false;
    }

    private void MakeNoise()
    {
        SingletonMB<NoiseSystem>.Instance.AddNoise(NoiseType.UsingAnObject);
    }

    private bool CompletelyHidden
    {
        get
        {
            return IsHiding && (Time.time - TimeHidden) >= delay;
        }
    }

    public override bool OnFlashlightInput(InputAction.CallbackContext ctx)
    {
        if(CompletelyHidden && this.gameObject.activeSelf)
        {
            if(ctx.started)
            {
                Reload.StartInput();
            }
            else if(ctx.canceled)
            {
                Reload.ReleaseInput();
            }
            // Returns true for every phase while fully hidden, including performed, even though
            // only started and canceled reach the minigame.
            return true;
        }

        return false;
    }

    public override bool OnInteractInput(InputAction.CallbackContext ctx)
    {
        // Clears on every interact phase, hidden or not, and always returns false.
        Reload.Clear();
        return false;
    }
}
