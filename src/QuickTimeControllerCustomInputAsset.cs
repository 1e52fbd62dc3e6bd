/*
 * Quick-time controller variant that returns true from every listed input override, at a fixed
 * priority of 500000. It feeds the queue only through OnQTEInput. With DefaultInputConsumption
 * true, the inherited ProcessQuickTime also reports true for non-started phases.
 */
using UnityEngine.InputSystem;

public class QuickTimeControllerCustomInputAsset : QuickTimeController
{
    /// <summary>
    /// Fixed, so IsHigherPriority has no effect on this variant.
    /// </summary>
    public override int Priority => 500000;

    public override bool DefaultInputConsumption => true;

    /// <summary>
    /// This variant returns true from movement as well as from every other listed override.
    /// </summary>
    public override bool OnMoveInput(InputAction.CallbackContext ctx)
    {
        return DefaultInputConsumption;
    }

    /// <summary>
    /// These overrides bypass ProcessQuickTime, so interact, run and flashlight no longer drive the
    /// queue here as they do in the base class.
    /// </summary>
    public override bool OnInteractInput(InputAction.CallbackContext ctx)
    {
        return DefaultInputConsumption;
    }
    public override bool OnRunInput(InputAction.CallbackContext ctx)
    {
        return DefaultInputConsumption;
    }

    public override bool OnFlashlightInput(InputAction.CallbackContext ctx)
    {
        return DefaultInputConsumption;
    }
    public override bool OnViewCamsInput(InputAction.CallbackContext ctx)
    {
        return DefaultInputConsumption;
    }

    public override bool OnViewObjectivesInput(InputAction.CallbackContext ctx)
    {
        return DefaultInputConsumption;
    }

    public override bool OnSelectInput(InputAction.CallbackContext ctx)
    {
        return DefaultInputConsumption;
    }

    public override bool OnCancelInput(InputAction.CallbackContext ctx)
    {
        return DefaultInputConsumption;
    }

    public override bool OnSkipCutscenesInput(InputAction.CallbackContext ctx)
    {
        return DefaultInputConsumption;
    }

    public override bool OnPauseInput(InputAction.CallbackContext ctx)
    {
        return DefaultInputConsumption;
    }

    public override bool OnChangeTabInput(InputAction.CallbackContext ctx)
    {
        return DefaultInputConsumption;
    }

    public override bool OnTabPreviousInput(InputAction.CallbackContext ctx)
    {
        return DefaultInputConsumption;
    }

    public override bool OnTabNextInput(InputAction.CallbackContext ctx)
    {
        return DefaultInputConsumption;
    }

    public override bool OnConsoleInput(InputAction.CallbackContext ctx)
    {
        return DefaultInputConsumption;
    }

    public override bool OnMinigameLNorthInput(InputAction.CallbackContext ctx)
    {
        return DefaultInputConsumption;
    }

    public override bool OnMinigameLSouthInput(InputAction.CallbackContext ctx)
    {
        return DefaultInputConsumption;
    }

    public override bool OnMinigameLEastInput(InputAction.CallbackContext ctx)
    {
        return DefaultInputConsumption;
    }

    public override bool OnMinigameLWestInput(InputAction.CallbackContext ctx)
    {
        return DefaultInputConsumption;
    }

    public override bool OnMinigameRNorthInput(InputAction.CallbackContext ctx)
    {
        return DefaultInputConsumption;
    }

    public override bool OnMinigameRSouthInput(InputAction.CallbackContext ctx)
    {
        return DefaultInputConsumption;
    }

    public override bool OnMinigameREastInput(InputAction.CallbackContext ctx)
    {
        return DefaultInputConsumption;
    }

    public override bool OnMinigameRWestInput(InputAction.CallbackContext ctx)
    {
        return DefaultInputConsumption;
    }

    public override bool OnMinigameJumpInput(InputAction.CallbackContext ctx)
    {
        return DefaultInputConsumption;
    }

    /// <summary>
    /// Mouse position is taken as well, so no listed input is left false here.
    /// </summary>
    public override bool OnMousePositionInput(InputAction.CallbackContext ctx)
    {
        return DefaultInputConsumption;
    }

    /// <summary>
    /// The only path into the queue for this variant. The result of ProcessQuickTime is discarded,
    /// and a paused game still blocks the input.
    /// </summary>
    public void OnQTEInput(InputAction.CallbackContext ctx)
    {
        ProcessQuickTime(ctx);
    }
}
