/*
 * Defines an abstract Unity component that connects a full set of input handlers to GameInput
 * while it is enabled and disconnects them while it is disabled. Enabling calls RegisterEvents,
 * which passes each of 33 KeyMap entries to GameInput.Register, together with this listener's
 * Priority and the matching virtual handler. Disabling runs the same list through Deregister. Any
 * handler a subclass does not override returns DefaultInputConsumption, so a subclass writes only
 * the handlers it needs. AreEventsRegistered keeps either list from running twice in a row.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using static UnityEngine.InputSystem.InputAction;
using static GameInput;

/// <summary>
/// Base class for game objects that take input. A subclass must supply Priority and
/// DefaultInputConsumption, and overrides only the handlers it reacts to. Each handler gets the
/// Input System CallbackContext and returns a bool to GameInput.
/// </summary>
public abstract class InputListener : MonoBehaviour
{

    /// <summary>Flag for whether or not this listener has registered events.</summary>
    public bool AreEventsRegistered { get; private set; } = false;

    /// <summary>
    /// Passed unchanged with every Register and Deregister call, so it must give the same value on
    /// disable as on enable for the two lists to match. PlayerController returns 7000.
    /// </summary>
    public abstract int Priority { get; }

    /// <summary>
    /// Every handler that is not overridden returns this value, and so do overrides that end with
    /// the base call. PlayerController sets it to false, so only its Interact handler can return
    /// true.
    /// </summary>
    public abstract bool DefaultInputConsumption { get; }

    /// <summary>
    /// Unity calls this each time the component or its object becomes enabled, so a listener
    /// receives input only while enabled. A subclass that overrides it must call base, or nothing
    /// gets registered.
    /// </summary>
    protected virtual void OnEnable() => RegisterEvents();

    /// <summary>
    /// Unity calls this on disable and before destruction, so handlers do not stay with GameInput
    /// after the component goes. An override must call base for the same reason.
    /// </summary>
    protected virtual void OnDisable() => DeregisterEvents();

    /// <summary>Registers actions as this object's events.</summary>
    public virtual void RegisterEvents()
    {
        // The guard lets RegisterEvents be called by hand before OnEnable runs. For example, a
        // manual call followed by enabling registers each handler once, not twice.
        if (AreEventsRegistered)
            return;
        // The handler is passed as a method group on a virtual method, so the delegate calls the
        // subclass override. Overriding OnMoveInput changes what GameInput calls without editing
        // this list.
        GameInput.Register(KeyMap.Move, Priority, OnMoveInput);
        GameInput.Register(KeyMap.Interact, Priority, OnInteractInput);
        GameInput.Register(KeyMap.Run, Priority, OnRunInput);
        GameInput.Register(KeyMap.Flashlight, Priority, OnFlashlightInput);
        GameInput.Register(KeyMap.ViewCams, Priority, OnViewCamsInput);
        GameInput.Register(KeyMap.ViewObjectives, Priority, OnViewObjectivesInput);
        GameInput.Register(KeyMap.ViewInventory, Priority, OnViewInventoryInput);
        GameInput.Register(KeyMap.ViewSketchbook, Priority, OnViewSketchbookInput);
        GameInput.Register(KeyMap.ViewLogbook, Priority, OnViewLogbookInput);
        GameInput.Register(KeyMap.ViewQuestlog, Priority, OnViewQuestlogInput);
        GameInput.Register(KeyMap.Select, Priority, OnSelectInput);
        GameInput.Register(KeyMap.Cancel, Priority, OnCancelInput);
        // The SkipCutscene key goes to OnSkipCutscenesInput. The two names differ by one letter,
        // so search by handler name when tracing it.
        GameInput.Register(KeyMap.SkipCutscene, Priority, OnSkipCutscenesInput);
        GameInput.Register(KeyMap.Pause, Priority, OnPauseInput);
        GameInput.Register(KeyMap.ChangeTab, Priority, OnChangeTabInput);
        GameInput.Register(KeyMap.TabPrevious, Priority, OnTabPreviousInput);
        GameInput.Register(KeyMap.TabNext, Priority, OnTabNextInput);
        GameInput.Register(KeyMap.Console, Priority, OnConsoleInput);
        // The minigame keys come as two sets, L and R, each covering North, South, East and West,
        // followed by MinigameJump.
        GameInput.Register(KeyMap.MinigameLNorth, Priority, OnMinigameLNorthInput);
        GameInput.Register(KeyMap.MinigameLSouth, Priority, OnMinigameLSouthInput);
        GameInput.Register(KeyMap.MinigameLEast, Priority, OnMinigameLEastInput);
        GameInput.Register(KeyMap.MinigameLWest, Priority, OnMinigameLWestInput);
        GameInput.Register(KeyMap.MinigameRNorth, Priority, OnMinigameRNorthInput);
        GameInput.Register(KeyMap.MinigameRSouth, Priority, OnMinigameRSouthInput);
        GameInput.Register(KeyMap.MinigameREast, Priority, OnMinigameREastInput);
        GameInput.Register(KeyMap.MinigameRWest, Priority, OnMinigameRWestInput);
        GameInput.Register(KeyMap.MinigameJump, Priority, OnMinigameJumpInput);
        GameInput.Register(KeyMap.MousePosition, Priority, OnMousePositionInput);
        GameInput.Register(KeyMap.MouseScroll, Priority, OnMouseScrollInput);
        GameInput.Register(KeyMap.MouseClick, Priority, OnMouseClickInput);
        GameInput.Register(KeyMap.UINavigation, Priority, OnUINavigationInput);
        GameInput.Register(KeyMap.Reset, Priority, OnResetInput);
        // The last entry. A key added here needs a matching Deregister line and a virtual handler
        // in the region below.
        GameInput.Register(KeyMap.DeleteSave, Priority, OnDeleteSaveInput);

        // Set only after all 33 Register calls have run, so the flag means the whole list was
        // registered.
        AreEventsRegistered = true;
    }

    /// <summary>Deregisters actions as this object's events.</summary>
    public virtual void DeregisterEvents()
    {
        // Returns early when nothing is registered, so disabling a listener that never registered,
        // or calling DeregisterEvents twice, makes no Deregister calls.
        if (!AreEventsRegistered)
            return;
        // Mirrors RegisterEvents entry for entry, with the same key, Priority and handler. A key
        // left out here would still be registered after the listener is disabled.
        GameInput.Deregister(KeyMap.Move, Priority, OnMoveInput);
        GameInput.Deregister(KeyMap.Interact, Priority, OnInteractInput);
        GameInput.Deregister(KeyMap.Run, Priority, OnRunInput);
        GameInput.Deregister(KeyMap.Flashlight, Priority, OnFlashlightInput);
        GameInput.Deregister(KeyMap.ViewCams, Priority, OnViewCamsInput);
        GameInput.Deregister(KeyMap.ViewObjectives, Priority, OnViewObjectivesInput);
        GameInput.Deregister(KeyMap.ViewInventory, Priority, OnViewInventoryInput);
        GameInput.Deregister(KeyMap.ViewSketchbook, Priority, OnViewSketchbookInput);
        GameInput.Deregister(KeyMap.ViewLogbook, Priority, OnViewLogbookInput);
        GameInput.Deregister(KeyMap.ViewQuestlog, Priority, OnViewQuestlogInput);
        GameInput.Deregister(KeyMap.Select, Priority, OnSelectInput);
        GameInput.Deregister(KeyMap.Cancel, Priority, OnCancelInput);
        GameInput.Deregister(KeyMap.SkipCutscene, Priority, OnSkipCutscenesInput);
        GameInput.Deregister(KeyMap.Pause, Priority, OnPauseInput);
        GameInput.Deregister(KeyMap.ChangeTab, Priority, OnChangeTabInput);
        GameInput.Deregister(KeyMap.TabPrevious, Priority, OnTabPreviousInput);
        GameInput.Deregister(KeyMap.TabNext, Priority, OnTabNextInput);
        GameInput.Deregister(KeyMap.Console, Priority, OnConsoleInput);
        GameInput.Deregister(KeyMap.MinigameLNorth, Priority, OnMinigameLNorthInput);
        GameInput.Deregister(KeyMap.MinigameLSouth, Priority, OnMinigameLSouthInput);
        GameInput.Deregister(KeyMap.MinigameLEast, Priority, OnMinigameLEastInput);
        GameInput.Deregister(KeyMap.MinigameLWest, Priority, OnMinigameLWestInput);
        GameInput.Deregister(KeyMap.MinigameRNorth, Priority, OnMinigameRNorthInput);
        GameInput.Deregister(KeyMap.MinigameRSouth, Priority, OnMinigameRSouthInput);
        GameInput.Deregister(KeyMap.MinigameREast, Priority, OnMinigameREastInput);
        GameInput.Deregister(KeyMap.MinigameRWest, Priority, OnMinigameRWestInput);
        GameInput.Deregister(KeyMap.MinigameJump, Priority, OnMinigameJumpInput);
        GameInput.Deregister(KeyMap.MousePosition, Priority, OnMousePositionInput);
        GameInput.Deregister(KeyMap.MouseScroll, Priority, OnMouseScrollInput);
        GameInput.Deregister(KeyMap.MouseClick, Priority, OnMouseClickInput);
        GameInput.Deregister(KeyMap.UINavigation, Priority, OnUINavigationInput);
        GameInput.Deregister(KeyMap.Reset, Priority, OnResetInput);
        GameInput.Deregister(KeyMap.DeleteSave, Priority, OnDeleteSaveInput);

        // Cleared after every Deregister call, so a later enable registers the full list again.
        AreEventsRegistered = false;
    }

    #region Input Event Methods
    /// <summary>Input event for Move input.</summary>
    public virtual bool OnMoveInput(CallbackContext ctx) => DefaultInputConsumption;
    /// <summary>Input event for Interact input.</summary>
    public virtual bool OnInteractInput(CallbackContext ctx) => DefaultInputConsumption;
    /// <summary>Input event for Run input.</summary>
    public virtual bool OnRunInput(CallbackContext ctx) => DefaultInputConsumption;
    /// <summary>Input event for Flashlight input.</summary>
    public virtual bool OnFlashlightInput(CallbackContext ctx) => DefaultInputConsumption;
    /// <summary>Input event for ViewCams input.</summary>
    public virtual bool OnViewCamsInput(CallbackContext ctx) => DefaultInputConsumption;
    /// <summary>Input event for ViewObjective input.</summary>
    public virtual bool OnViewObjectivesInput(CallbackContext ctx) => DefaultInputConsumption;
    /// <summary>Input event for ViewInventory input.</summary>
    public virtual bool OnViewInventoryInput(CallbackContext ctx) => DefaultInputConsumption;
    /// <summary>Input event for ViewSketchbook input.</summary>
    public virtual bool OnViewSketchbookInput(CallbackContext ctx) => DefaultInputConsumption;
    /// <summary>Input event for ViewLogbook input.</summary>
    public virtual bool OnViewLogbookInput(CallbackContext ctx) => DefaultInputConsumption;
    /// <summary>Input event for ViewQuestlog input.</summary>
    public virtual bool OnViewQuestlogInput(CallbackContext ctx) => DefaultInputConsumption;
    /// <summary>Input event for Select input.</summary>
    public virtual bool OnSelectInput(CallbackContext ctx) => DefaultInputConsumption;
    /// <summary>Called when the Cancel key is pressed.</summary>
    public virtual bool OnCancelInput(CallbackContext ctx) => DefaultInputConsumption;
    /// <summary>Input event for SkipCutscenes input.</summary>
    public virtual bool OnSkipCutscenesInput(CallbackContext ctx) => DefaultInputConsumption;
    /// <summary>Input event for Pause input.</summary>
    public virtual bool OnPauseInput(CallbackContext ctx) => DefaultInputConsumption;
    /// <summary>Input event for ChangeTab input.</summary>
    public virtual bool OnChangeTabInput(CallbackContext ctx) => DefaultInputConsumption;
    /// <summary>Input event for TabPrevious input.</summary>
    public virtual bool OnTabPreviousInput(CallbackContext ctx) => DefaultInputConsumption;
    /// <summary>Input event for TabNext input.</summary>
    public virtual bool OnTabNextInput(CallbackContext ctx) => DefaultInputConsumption;
    /// <summary>Input event for Console input.</summary>
    public virtual bool OnConsoleInput(CallbackContext ctx) => DefaultInputConsumption;
    /// <summary>Input event for MinigameLNorth input.</summary>
    public virtual bool OnMinigameLNorthInput(CallbackContext ctx) => DefaultInputConsumption;
    /// <summary>Input event for MinigameLSouth input.</summary>
    public virtual bool OnMinigameLSouthInput(CallbackContext ctx) => DefaultInputConsumption;
    /// <summary>Input event for MinigameLEast input.</summary>
    public virtual bool OnMinigameLEastInput(CallbackContext ctx) => DefaultInputConsumption;
    /// <summary>Input event for MinigameLWest input.</summary>
    public virtual bool OnMinigameLWestInput(CallbackContext ctx) => DefaultInputConsumption;
    /// <summary>Input event for MinigameRNorth input.</summary>
    public virtual bool OnMinigameRNorthInput(CallbackContext ctx) => DefaultInputConsumption;
    /// <summary>Input event for MinigameRSouth input.</summary>
    public virtual bool OnMinigameRSouthInput(CallbackContext ctx) => DefaultInputConsumption;
    /// <summary>Input event for MinigameREast input.</summary>
    public virtual bool OnMinigameREastInput(CallbackContext ctx) => DefaultInputConsumption;
    /// <summary>Input event for MinigameRWest input.</summary>
    public virtual bool OnMinigameRWestInput(CallbackContext ctx) => DefaultInputConsumption;
    /// <summary>Input event for MinigameJump input.</summary>
    public virtual bool OnMinigameJumpInput(CallbackContext ctx) => DefaultInputConsumption;
    /// <summary>Input event for MousePosition input.</summary>
    public virtual bool OnMousePositionInput(CallbackContext ctx) => DefaultInputConsumption;
    /// <summary>Input event for MouseScroll input.</summary>
    public virtual bool OnMouseScrollInput(CallbackContext ctx) => DefaultInputConsumption;
    /// <summary>Input event for MouseClick input.</summary>
    public virtual bool OnMouseClickInput(CallbackContext ctx) => DefaultInputConsumption;
    /// <summary>Input event for UI Movement input.</summary>
    public virtual bool OnUINavigationInput(CallbackContext ctx) => DefaultInputConsumption;
    /// <summary>Input event for Reset Bindings input.</summary>
    public virtual bool OnResetInput(CallbackContext ctx) => DefaultInputConsumption;
    /// <summary>Input event for DeleteSave input.</summary>
    public virtual bool OnDeleteSaveInput(CallbackContext ctx) => DefaultInputConsumption;
    #endregion
}
