/*
 * Turns Input System callbacks for thirty game actions into UnityEvents assigned in the inspector,
 * with an optional minimum hold time before a performed event may fire. Each action handler
 * records the real time its input started in keyStartedTimes. On performed, it fires the action's
 * event only if that record exists and enough time has passed, and it removes the record either
 * way; canceled just drops it. Every frame, Update pushes each action's hold progress into an
 * optional slider and, when invokeUponHeldTimeComplete is set, fires the performed event as soon
 * as the hold completes. The dictionary is the only shared state, so a started callback must come
 * first for either path to fire a performed event.
 */
using System.Collections.Generic;
using NoxLibrary;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// A script used to turn input events into Unity Events.
/// </summary>
public class InputEvents : InputListener
{
    /// <summary>
    /// Base priority type. Priority scales its integer value by priorityMultiplier, and IsPriority
    /// treats any value from a type's own value up to just under ten times it as a variant of that
    /// type.
    /// </summary>
    [SerializeField]
    protected GameInput.ReferencePriorities priority = GameInput.ReferencePriorities.UI;

    /// <summary>
    /// Multiplier applied to the priority's integer value in Priority. For a priority whose value
    /// is 10, the default 9 reports 90, and 1 reports 10.
    /// </summary>
    [SerializeField, Range(1, 9)]
    protected int priorityMultiplier = 9;

    /// <summary>
    /// Measured in seconds of Time.realtimeSinceStartup, which keeps counting when timeScale is
    /// zero. At 0, any performed that follows a started fires at once, and every slider stays at 0.
    /// </summary>
    [Tooltip("A performed event will only be fired if the input was held by at least this amount of time")]
    [SerializeField, Range(0, 5)]
    protected float performedMinimumHeldTime = 0;

    /// <summary>
    /// Only has an effect when performedMinimumHeldTime is above 0, because UpdateSlider reports
    /// zero progress otherwise.
    /// </summary>
    [Tooltip("If true, invokes Performed events as soon as the held time is complete")]
    [SerializeField]
    protected bool invokeUponHeldTimeComplete = false;

    /// <summary>
    /// Every action handler returns this value whatever phase arrived, so with it set this
    /// component consumes all thirty actions, not just those with listeners.
    /// </summary>
    [Tooltip("If true, inputs are consumed by this script, making it also work as an input blocker, even for inputs with no registered events.")]
    [SerializeField]
    protected bool inputConsumption = false;


    /// <summary>
    /// Whether the priority is Unstoppable with a multiplier above 1.
    /// </summary>
    protected bool PriorityUnstoppableMultiplier => IsPriority(GameInput.ReferencePriorities.Unstoppable) && priorityMultiplier > 1;

    /// <summary>
    /// A general check for whether the priority is a certain priority type, or variant (1-9).
    /// </summary>
    private bool IsPriority(GameInput.ReferencePriorities reference)
    {
        // The range is the reference's own integer value up to just under ten times it. For a
        // reference valued 10, values 10 through 99 match and 100 does not, so a zero-valued
        // reference matches nothing.
        return (int)priority >= (int)reference && (int)priority < (int)reference * 10;
    }


    /// <summary>
    /// True only when a minimum hold is set, the same test UpdateSlider makes inline before
    /// computing progress.
    /// </summary>
    protected bool HasHoldTime => performedMinimumHeldTime > 0;


    /// <summary>
    /// Optional progress bars, one per action. Any left unassigned is skipped by UpdateSlider, but
    /// the auto-invoke check for that action still runs.
    /// </summary>
    [SerializeField]
    protected Slider moveHeldTimeSlider, interactHeldTimeSlider, runHeldTimeSlider, flashlightHeldTimeSlider, viewCamsHeldTimeSlider, viewObjectivesHeldTimeSlider,
    viewInventoryHeldTimeSlider, viewSketchbookHeldTimeSlider, viewLogbookHeldTimeSlider, viewQuestlogHeldTimeSlider, selectHeldTimeSlider, cancelHeldTimeSlider,
    skipCutscenesHeldTimeSlider, pauseHeldTimeSlider, changeTabHeldTimeSlider, tabPreviousHeldTimeSlider, tabNextHeldTimeSlider, consoleHeldTimeSlider,
    minigameLNorthHeldTimeSlider, minigameLSouthHeldTimeSlider, minigameLEastHeldTimeSlider, minigameLWestHeldTimeSlider, minigameRNorthHeldTimeSlider, minigameRSouthHeldTimeSlider,
    minigameREastHeldTimeSlider, minigameRWestHeldTimeSlider, minigameJumpHeldTimeSlider, mousePositionHeldTimeSlider, mouseScrollHeldTimeSlider, mouseClickHeldTimeSlider;


    /// <summary>
    /// Started events fire the moment the input starts, with no hold-time check. Unassigned events
    /// are tolerated by the null-conditional invoke.
    /// </summary>
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onMoveInputStarted;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onInteractInputStarted;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onRunInputStarted;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onFlashlightInputStarted;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onViewCamsInputStarted;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onViewObjectivesInputStarted;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onViewInventoryInputStarted;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onViewSketchbookInputStarted;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onViewLogbookInputStarted;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onViewQuestlogInputStarted;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onSelectInputStarted;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onCancelInputStarted;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onSkipCutscenesInputStarted;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onPauseInputStarted;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onChangeTabInputStarted;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onTabPreviousInputStarted;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onTabNextInputStarted;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onConsoleInputStarted;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onMinigameLNorthInputStarted;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onMinigameLSouthInputStarted;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onMinigameLEastInputStarted;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onMinigameLWestInputStarted;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent oMinigameRNorthInputStarted;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onMinigameRSouthInputStarted;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onMinigameREastInputStarted;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onMinigameRWestInputStarted;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onMinigameJumpInputStarted;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onMousePositionInputStarted;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onMouseScrollInputStarted;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onMouseClickInputStarted;


    /// <summary>
    /// Performed events fire from OnPerformedInput after a long enough hold. With
    /// invokeUponHeldTimeComplete set, UpdateSlider may fire them first, mid-hold. Whichever path
    /// fires first removes the record, so each press fires at most once.
    /// </summary>
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onMoveInputPerformed;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onInteractInputPerformed;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onRunInputPerformed;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onFlashlightInputPerformed;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onViewCamsInputPerformed;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onViewObjectivesInputPerformed;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onViewInventoryInputPerformed;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onViewSketchbookInputPerformed;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onViewLogbookInputPerformed;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onViewQuestlogInputPerformed;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onSelectInputPerformed;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onCancelInputPerformed;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onSkipCutscenesInputPerformed;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onPauseInputPerformed;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onChangeTabInputPerformed;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onTabPreviousInputPerformed;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onTabNextInputPerformed;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onConsoleInputPerformed;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onMinigameLNorthInputPerformed;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onMinigameLSouthInputPerformed;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onMinigameLEastInputPerformed;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onMinigameLWestInputPerformed;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onMinigameRNorthInputPerformed;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onMinigameRSouthInputPerformed;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onMinigameREastInputPerformed;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onMinigameRWestInputPerformed;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onMinigameJumpInputPerformed;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onMousePositionInputPerformed;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onMouseScrollInputPerformed;
    [SerializeField]
    protected UnityEngine.Events.UnityEvent onMouseClickInputPerformed;


    /// <summary>
    /// Holds one entry per action currently held, mapping it to the realtimeSinceStartup value of
    /// its last started callback. An entry means "held since then", and removing it disarms the
    /// performed event for that press.
    /// </summary>
    protected Dictionary<GameInput.KeyMap, float> keyStartedTimes = new Dictionary<GameInput.KeyMap, float>();


    /// <summary>
    /// Displays visibly how close you are to activating performed inputs.
    /// </summary>
    private void Update()
    {
        // Runs every frame for all thirty actions, so auto-invoked performed events fire from
        // Update rather than from an input callback, at most one frame after the hold time is
        // reached.
        UpdateSlider(moveHeldTimeSlider, GameInput.KeyMap.Move, onMoveInputPerformed);
        UpdateSlider(interactHeldTimeSlider, GameInput.KeyMap.Interact, onInteractInputPerformed);
        UpdateSlider(runHeldTimeSlider, GameInput.KeyMap.Run, onRunInputPerformed);
        UpdateSlider(flashlightHeldTimeSlider, GameInput.KeyMap.Flashlight, onFlashlightInputPerformed);
        UpdateSlider(viewCamsHeldTimeSlider, GameInput.KeyMap.ViewCams, onViewCamsInputPerformed);
        UpdateSlider(viewObjectivesHeldTimeSlider, GameInput.KeyMap.ViewObjectives, onViewObjectivesInputPerformed);
        UpdateSlider(viewInventoryHeldTimeSlider, GameInput.KeyMap.ViewInventory, onViewInventoryInputPerformed);
        UpdateSlider(viewSketchbookHeldTimeSlider, GameInput.KeyMap.ViewSketchbook, onViewSketchbookInputPerformed);
        UpdateSlider(viewLogbookHeldTimeSlider, GameInput.KeyMap.ViewLogbook, onViewLogbookInputPerformed);
        UpdateSlider(viewQuestlogHeldTimeSlider, GameInput.KeyMap.ViewQuestlog, onViewQuestlogInputPerformed);
        UpdateSlider(selectHeldTimeSlider, GameInput.KeyMap.Select, onSelectInputPerformed);
        UpdateSlider(cancelHeldTimeSlider, GameInput.KeyMap.Cancel, onCancelInputPerformed);
        UpdateSlider(skipCutscenesHeldTimeSlider, GameInput.KeyMap.SkipCutscene, onSkipCutscenesInputPerformed);
        UpdateSlider(pauseHeldTimeSlider, GameInput.KeyMap.Pause, onPauseInputPerformed);
        UpdateSlider(changeTabHeldTimeSlider, GameInput.KeyMap.ChangeTab, onChangeTabInputPerformed);
        UpdateSlider(tabPreviousHeldTimeSlider, GameInput.KeyMap.TabPrevious, onTabPreviousInputPerformed);
        UpdateSlider(tabNextHeldTimeSlider, GameInput.KeyMap.TabNext, onTabNextInputPerformed);
        UpdateSlider(consoleHeldTimeSlider, GameInput.KeyMap.Console, onConsoleInputPerformed);
        UpdateSlider(minigameLNorthHeldTimeSlider, GameInput.KeyMap.MinigameLNorth, onMinigameLNorthInputPerformed);
        UpdateSlider(minigameLSouthHeldTimeSlider, GameInput.KeyMap.MinigameLSouth, onMinigameLSouthInputPerformed);
        UpdateSlider(minigameLEastHeldTimeSlider, GameInput.KeyMap.MinigameLEast, onMinigameLEastInputPerformed);
        UpdateSlider(minigameLWestHeldTimeSlider, GameInput.KeyMap.MinigameLWest, onMinigameLWestInputPerformed);
        UpdateSlider(minigameRNorthHeldTimeSlider, GameInput.KeyMap.MinigameRNorth, onMinigameRNorthInputPerformed);
        UpdateSlider(minigameRSouthHeldTimeSlider, GameInput.KeyMap.MinigameRSouth, onMinigameRSouthInputPerformed);
        UpdateSlider(minigameREastHeldTimeSlider, GameInput.KeyMap.MinigameREast, onMinigameREastInputPerformed);
        UpdateSlider(minigameRWestHeldTimeSlider, GameInput.KeyMap.MinigameRWest, onMinigameRWestInputPerformed);
        UpdateSlider(minigameJumpHeldTimeSlider, GameInput.KeyMap.MinigameJump, onMinigameJumpInputPerformed);
        UpdateSlider(mousePositionHeldTimeSlider, GameInput.KeyMap.MousePosition, onMousePositionInputPerformed);
        UpdateSlider(mouseScrollHeldTimeSlider, GameInput.KeyMap.MouseScroll, onMouseScrollInputPerformed);
        UpdateSlider(mouseClickHeldTimeSlider, GameInput.KeyMap.MouseClick, onMouseClickInputPerformed);
    }

    /// <summary>
    /// Updates visuals of progress of a hold-released activation.
    /// </summary>
    private void UpdateSlider(Slider slider, GameInput.KeyMap keyMap, UnityEngine.Events.UnityEvent performedEvent)
    {
        // Progress is elapsed real time divided by the hold time, passed to Mathn.Clamp with
        // bounds 0 and 1. With a 2-second hold started at 10.0, a frame at 11.0 gives 0.5 and one
        // at 12.4 gives 1.2, clamped to 1. Without a hold time or a started record, progress is 0,
        // so the bar drops back as soon as the record is removed.
        float progress = performedMinimumHeldTime > 0 && keyStartedTimes.TryGetValue(keyMap, out float startTime) ? Mathn.Clamp((Time.realtimeSinceStartup - startTime) / performedMinimumHeldTime, 0, 1) : 0;
        // The UnityEngine.Object bool check skips sliders that are unassigned or destroyed.
        if (slider) slider.value = progress;
        // Because progress is 0 whenever the hold time is 0, this auto-invoke can only trigger
        // when a minimum hold is configured.
        if (invokeUponHeldTimeComplete && progress >= 1)
        {
            // The record is removed before invoking, so later frames read progress 0 and do not
            // fire again, and the eventual performed callback finds no record and fires nothing.
            keyStartedTimes.Remove(keyMap);
            // Listeners run inside Update; if one throws, the remaining actions after this one are
            // not processed this frame.
            performedEvent?.Invoke();
        }
    }

    /// <summary>
    /// Invokes a started event if it exists.
    /// </summary>
    private void OnStartedInput(GameInput.KeyMap keyMap, UnityEngine.Events.UnityEvent startedEvent)
    {
        // Overwrites any earlier time for the same action, so a repeated start restarts the hold
        // from now rather than keeping the older timestamp.
        keyStartedTimes[keyMap] = Time.realtimeSinceStartup;
        // The started event fires regardless of hold settings, before any performed check.
        startedEvent?.Invoke();
    }

    /// <summary>
    /// Invokes an input performed event if it exists.
    /// </summary>
    private void OnPerformedInput(GameInput.KeyMap keyMap, UnityEngine.Events.UnityEvent performedEvent)
    {
        // Both conditions must hold: a started record must exist, and elapsed real time must be at
        // least the minimum. With a 1-second hold, a press started at 5.0 and performed at 5.6 is
        // rejected, while one performed at 6.0 passes.
        if (keyStartedTimes.TryGetValue(keyMap, out float startTime) && (Time.realtimeSinceStartup - startTime >= performedMinimumHeldTime))
        {
            // Removing the record before invoking means a listener that triggers input handling
            // again for this action sees no pending press.
            keyStartedTimes.Remove(keyMap);
            performedEvent?.Invoke();
        }
        else
        {
            // A performed that comes too early, or with no record, still clears state, so the next
            // press must start over with a fresh started callback.
            keyStartedTimes.Remove(keyMap);
        }
    }

    /// <summary>
    /// Cancels an input without invoking its underlying event.
    /// </summary>
    private void OnCanceledInput(GameInput.KeyMap keyMap)
    {
        // Drops the pending press, so the slider falls to 0 on the next Update and any later
        // performed for this press is ignored.
        keyStartedTimes.Remove(keyMap);
    }


    /// <summary>
    /// Reported to the InputListener base as the product of multiplier and type value. For a type
    /// valued 10 and multiplier 3 this is 30.
    /// </summary>
    public override int Priority => priorityMultiplier * (int)priority;
    /// <summary>
    /// Exposes the inspector flag to the base class. Each handler below also returns it directly.
    /// </summary>
    public override bool DefaultInputConsumption => inputConsumption;

    /// <summary>
    /// Every action handler follows this pattern: the context's started, performed and canceled
    /// flags pick one helper, checked in that order, so only one runs per callback.
    /// </summary>
    public override bool OnMoveInput(InputAction.CallbackContext ctx)
    {
        // The same KeyMap key is passed to all three helpers, so the started record, the hold
        // check and the cancel all address one dictionary entry.
        if (ctx.started) OnStartedInput(GameInput.KeyMap.Move, onMoveInputStarted);
        else if (ctx.performed) OnPerformedInput(GameInput.KeyMap.Move, onMoveInputPerformed);
        else if (ctx.canceled) OnCanceledInput(GameInput.KeyMap.Move);

        // Returned even when the callback matched none of the three phases and nothing was
        // recorded or fired.
        return DefaultInputConsumption;
    }

    public override bool OnInteractInput(InputAction.CallbackContext ctx)
    {
        // The Interact press is timed and gated exactly like Move, so with a hold time the
        // listeners in onInteractInputPerformed wait for a long enough press.
        if (ctx.started) OnStartedInput(GameInput.KeyMap.Interact, onInteractInputStarted);
        else if (ctx.performed) OnPerformedInput(GameInput.KeyMap.Interact, onInteractInputPerformed);
        else if (ctx.canceled) OnCanceledInput(GameInput.KeyMap.Interact);

        return DefaultInputConsumption;
    }

    public override bool OnRunInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started) OnStartedInput(GameInput.KeyMap.Run, onRunInputStarted);
        else if (ctx.performed) OnPerformedInput(GameInput.KeyMap.Run, onRunInputPerformed);
        else if (ctx.canceled) OnCanceledInput(GameInput.KeyMap.Run);

        return DefaultInputConsumption;
    }

    public override bool OnFlashlightInput(InputAction.CallbackContext ctx)
    {
        // Flashlight shares the single performedMinimumHeldTime with every other action; holds
        // cannot be set per action.
        if (ctx.started) OnStartedInput(GameInput.KeyMap.Flashlight, onFlashlightInputStarted);
        else if (ctx.performed) OnPerformedInput(GameInput.KeyMap.Flashlight, onFlashlightInputPerformed);
        else if (ctx.canceled) OnCanceledInput(GameInput.KeyMap.Flashlight);

        return DefaultInputConsumption;
    }

    public override bool OnViewCamsInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started) OnStartedInput(GameInput.KeyMap.ViewCams, onViewCamsInputStarted);
        else if (ctx.performed) OnPerformedInput(GameInput.KeyMap.ViewCams, onViewCamsInputPerformed);
        else if (ctx.canceled) OnCanceledInput(GameInput.KeyMap.ViewCams);

        return DefaultInputConsumption;
    }

    public override bool OnViewObjectivesInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started) OnStartedInput(GameInput.KeyMap.ViewObjectives, onViewObjectivesInputStarted);
        else if (ctx.performed) OnPerformedInput(GameInput.KeyMap.ViewObjectives, onViewObjectivesInputPerformed);
        else if (ctx.canceled) OnCanceledInput(GameInput.KeyMap.ViewObjectives);

        return DefaultInputConsumption;
    }

    public override bool OnViewInventoryInput(InputAction.CallbackContext ctx)
    {
        // With invokeUponHeldTimeComplete set, onViewInventoryInputPerformed may fire from Update
        // while the input is still held, before any performed callback arrives.
        if (ctx.started) OnStartedInput(GameInput.KeyMap.ViewInventory, onViewInventoryInputStarted);
        else if (ctx.performed) OnPerformedInput(GameInput.KeyMap.ViewInventory, onViewInventoryInputPerformed);
        else if (ctx.canceled) OnCanceledInput(GameInput.KeyMap.ViewInventory);

        return DefaultInputConsumption;
    }

    public override bool OnViewSketchbookInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started) OnStartedInput(GameInput.KeyMap.ViewSketchbook, onViewSketchbookInputStarted);
        else if (ctx.performed) OnPerformedInput(GameInput.KeyMap.ViewSketchbook, onViewSketchbookInputPerformed);
        else if (ctx.canceled) OnCanceledInput(GameInput.KeyMap.ViewSketchbook);

        return DefaultInputConsumption;
    }

    public override bool OnViewLogbookInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started) OnStartedInput(GameInput.KeyMap.ViewLogbook, onViewLogbookInputStarted);
        else if (ctx.performed) OnPerformedInput(GameInput.KeyMap.ViewLogbook, onViewLogbookInputPerformed);
        else if (ctx.canceled) OnCanceledInput(GameInput.KeyMap.ViewLogbook);

        return DefaultInputConsumption;
    }

    public override bool OnViewQuestlogInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started) OnStartedInput(GameInput.KeyMap.ViewQuestlog, onViewQuestlogInputStarted);
        else if (ctx.performed) OnPerformedInput(GameInput.KeyMap.ViewQuestlog, onViewQuestlogInputPerformed);
        else if (ctx.canceled) OnCanceledInput(GameInput.KeyMap.ViewQuestlog);

        return DefaultInputConsumption;
    }

    public override bool OnSelectInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started) OnStartedInput(GameInput.KeyMap.Select, onSelectInputStarted);
        else if (ctx.performed) OnPerformedInput(GameInput.KeyMap.Select, onSelectInputPerformed);
        else if (ctx.canceled) OnCanceledInput(GameInput.KeyMap.Select);

        return DefaultInputConsumption;
    }

    public override bool OnCancelInput(InputAction.CallbackContext ctx)
    {
        // Cancel here is an action name. Its canceled phase still goes to OnCanceledInput like
        // every other action, rather than to onCancelInputPerformed.
        if (ctx.started) OnStartedInput(GameInput.KeyMap.Cancel, onCancelInputStarted);
        else if (ctx.performed) OnPerformedInput(GameInput.KeyMap.Cancel, onCancelInputPerformed);
        else if (ctx.canceled) OnCanceledInput(GameInput.KeyMap.Cancel);

        return DefaultInputConsumption;
    }

    public override bool OnSkipCutscenesInput(InputAction.CallbackContext ctx)
    {
        // This handler uses the KeyMap.SkipCutscene key, which is also the key Update polls for
        // skipCutscenesHeldTimeSlider, so the slider tracks this press.
        if (ctx.started) OnStartedInput(GameInput.KeyMap.SkipCutscene, onSkipCutscenesInputStarted);
        else if (ctx.performed) OnPerformedInput(GameInput.KeyMap.SkipCutscene, onSkipCutscenesInputPerformed);
        else if (ctx.canceled) OnCanceledInput(GameInput.KeyMap.SkipCutscene);

        return DefaultInputConsumption;
    }

    public override bool OnPauseInput(InputAction.CallbackContext ctx)
    {
        // Pause timing uses realtimeSinceStartup, so a hold that continues while timeScale is zero
        // still completes.
        if (ctx.started) OnStartedInput(GameInput.KeyMap.Pause, onPauseInputStarted);
        else if (ctx.performed) OnPerformedInput(GameInput.KeyMap.Pause, onPauseInputPerformed);
        else if (ctx.canceled) OnCanceledInput(GameInput.KeyMap.Pause);

        return DefaultInputConsumption;
    }

    public override bool OnChangeTabInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started) OnStartedInput(GameInput.KeyMap.ChangeTab, onChangeTabInputStarted);
        else if (ctx.performed) OnPerformedInput(GameInput.KeyMap.ChangeTab, onChangeTabInputPerformed);
        else if (ctx.canceled) OnCanceledInput(GameInput.KeyMap.ChangeTab);

        return DefaultInputConsumption;
    }

    public override bool OnTabPreviousInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started) OnStartedInput(GameInput.KeyMap.TabPrevious, onTabPreviousInputStarted);
        else if (ctx.performed) OnPerformedInput(GameInput.KeyMap.TabPrevious, onTabPreviousInputPerformed);
        else if (ctx.canceled) OnCanceledInput(GameInput.KeyMap.TabPrevious);

        return DefaultInputConsumption;
    }

    public override bool OnTabNextInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started) OnStartedInput(GameInput.KeyMap.TabNext, onTabNextInputStarted);
        else if (ctx.performed) OnPerformedInput(GameInput.KeyMap.TabNext, onTabNextInputPerformed);
        else if (ctx.canceled) OnCanceledInput(GameInput.KeyMap.TabNext);

        return DefaultInputConsumption;
    }

    public override bool OnConsoleInput(InputAction.CallbackContext ctx)
    {
        // Console presses start a record like any other action, so a started with no later
        // performed or canceled leaves its entry in keyStartedTimes until the next press
        // overwrites it.
        if (ctx.started) OnStartedInput(GameInput.KeyMap.Console, onConsoleInputStarted);
        else if (ctx.performed) OnPerformedInput(GameInput.KeyMap.Console, onConsoleInputPerformed);
        else if (ctx.canceled) OnCanceledInput(GameInput.KeyMap.Console);

        return DefaultInputConsumption;
    }

    public override bool OnMinigameLNorthInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started) OnStartedInput(GameInput.KeyMap.MinigameLNorth, onMinigameLNorthInputStarted);
        else if (ctx.performed) OnPerformedInput(GameInput.KeyMap.MinigameLNorth, onMinigameLNorthInputPerformed);
        else if (ctx.canceled) OnCanceledInput(GameInput.KeyMap.MinigameLNorth);

        return DefaultInputConsumption;
    }

    public override bool OnMinigameLSouthInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started) OnStartedInput(GameInput.KeyMap.MinigameLSouth, onMinigameLSouthInputStarted);
        else if (ctx.performed) OnPerformedInput(GameInput.KeyMap.MinigameLSouth, onMinigameLSouthInputPerformed);
        else if (ctx.canceled) OnCanceledInput(GameInput.KeyMap.MinigameLSouth);

        return DefaultInputConsumption;
    }

    public override bool OnMinigameLEastInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started) OnStartedInput(GameInput.KeyMap.MinigameLEast, onMinigameLEastInputStarted);
        else if (ctx.performed) OnPerformedInput(GameInput.KeyMap.MinigameLEast, onMinigameLEastInputPerformed);
        else if (ctx.canceled) OnCanceledInput(GameInput.KeyMap.MinigameLEast);

        return DefaultInputConsumption;
    }

    public override bool OnMinigameLWestInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started) OnStartedInput(GameInput.KeyMap.MinigameLWest, onMinigameLWestInputStarted);
        else if (ctx.performed) OnPerformedInput(GameInput.KeyMap.MinigameLWest, onMinigameLWestInputPerformed);
        else if (ctx.canceled) OnCanceledInput(GameInput.KeyMap.MinigameLWest);

        return DefaultInputConsumption;
    }

    public override bool OnMinigameRNorthInput(InputAction.CallbackContext ctx)
    {
        // The started event for this action comes from the R-north started field declared above,
        // while the performed event comes from onMinigameRNorthInputPerformed, which is the one
        // Update polls.
        if (ctx.started) OnStartedInput(GameInput.KeyMap.MinigameRNorth, oMinigameRNorthInputStarted);
        else if (ctx.performed) OnPerformedInput(GameInput.KeyMap.MinigameRNorth, onMinigameRNorthInputPerformed);
        else if (ctx.canceled) OnCanceledInput(GameInput.KeyMap.MinigameRNorth);

        return DefaultInputConsumption;
    }

    public override bool OnMinigameRSouthInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started) OnStartedInput(GameInput.KeyMap.MinigameRSouth, onMinigameRSouthInputStarted);
        else if (ctx.performed) OnPerformedInput(GameInput.KeyMap.MinigameRSouth, onMinigameRSouthInputPerformed);
        else if (ctx.canceled) OnCanceledInput(GameInput.KeyMap.MinigameRSouth);

        return DefaultInputConsumption;
    }

    public override bool OnMinigameREastInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started) OnStartedInput(GameInput.KeyMap.MinigameREast, onMinigameREastInputStarted);
        else if (ctx.performed) OnPerformedInput(GameInput.KeyMap.MinigameREast, onMinigameREastInputPerformed);
        else if (ctx.canceled) OnCanceledInput(GameInput.KeyMap.MinigameREast);

        return DefaultInputConsumption;
    }

    public override bool OnMinigameRWestInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started) OnStartedInput(GameInput.KeyMap.MinigameRWest, onMinigameRWestInputStarted);
        else if (ctx.performed) OnPerformedInput(GameInput.KeyMap.MinigameRWest, onMinigameRWestInputPerformed);
        else if (ctx.canceled) OnCanceledInput(GameInput.KeyMap.MinigameRWest);

        return DefaultInputConsumption;
    }

    public override bool OnMinigameJumpInput(InputAction.CallbackContext ctx)
    {
        // Jump follows the same three-phase pattern. Its slider, minigameJumpHeldTimeSlider, is
        // filled by Update from the record this handler makes.
        if (ctx.started) OnStartedInput(GameInput.KeyMap.MinigameJump, onMinigameJumpInputStarted);
        else if (ctx.performed) OnPerformedInput(GameInput.KeyMap.MinigameJump, onMinigameJumpInputPerformed);
        else if (ctx.canceled) OnCanceledInput(GameInput.KeyMap.MinigameJump);

        return DefaultInputConsumption;
    }

    public override bool OnMousePositionInput(InputAction.CallbackContext ctx)
    {
        // Mouse position goes through the same hold logic as the buttons, so its performed event
        // is also subject to performedMinimumHeldTime and needs a prior started record.
        if (ctx.started) OnStartedInput(GameInput.KeyMap.MousePosition, onMousePositionInputStarted);
        else if (ctx.performed) OnPerformedInput(GameInput.KeyMap.MousePosition, onMousePositionInputPerformed);
        else if (ctx.canceled) OnCanceledInput(GameInput.KeyMap.MousePosition);

        return DefaultInputConsumption;
    }

    public override bool OnMouseScrollInput(InputAction.CallbackContext ctx)
    {
        // Scroll input is timed from its started callback like a button. A performed without a
        // record, or one that comes too early, only clears state.
        if (ctx.started) OnStartedInput(GameInput.KeyMap.MouseScroll, onMouseScrollInputStarted);
        else if (ctx.performed) OnPerformedInput(GameInput.KeyMap.MouseScroll, onMouseScrollInputPerformed);
        else if (ctx.canceled) OnCanceledInput(GameInput.KeyMap.MouseScroll);

        return DefaultInputConsumption;
    }

    public override bool OnMouseClickInput(InputAction.CallbackContext ctx)
    {
        // Last of the thirty handlers. As with the rest, consumption depends only on
        // inputConsumption, not on whether any event fired.
        if (ctx.started) OnStartedInput(GameInput.KeyMap.MouseClick, onMouseClickInputStarted);
        else if (ctx.performed) OnPerformedInput(GameInput.KeyMap.MouseClick, onMouseClickInputPerformed);
        else if (ctx.canceled) OnCanceledInput(GameInput.KeyMap.MouseClick);

        return DefaultInputConsumption;
    }
}
