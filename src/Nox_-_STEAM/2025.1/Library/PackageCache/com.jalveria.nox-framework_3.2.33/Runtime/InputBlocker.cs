/*
 * Answers every player input action while enabled with a matching public flag, so the flags decide
 * which actions are blocked. It does this as an input listener whose per-action handlers each
 * return their own flag. Each flag starts true, so a new blocker answers true for every action
 * until individual flags are cleared in the Inspector or from code. Its ordering value is the
 * serialized priority category scaled by a 1–9 multiplier, and the Priority* properties let
 * subclasses test which category band the blocker belongs to. On enable, it also clears the player
 * controller's held move input when it outranks that controller.
 */
using UnityEngine;
using System;
using UnityEngine.InputSystem;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class InputBlocker : InputListener
{ // input blockers should also block reset and save deletion
    /// <summary>
    /// Each of these properties tests the raw serialized category against one reference band
    /// through IsPriority. They ignore the multiplier, unlike the Priority property below.
    /// </summary>
    protected bool PriorityEnvironment { get => IsPriority(GameInput.ReferencePriorities.Environment); }
    protected bool PriorityDefault { get => IsPriority(GameInput.ReferencePriorities.Default); }
    protected bool PriorityCharacter { get => IsPriority(GameInput.ReferencePriorities.Character); }
    protected bool PriorityUI { get => IsPriority(GameInput.ReferencePriorities.UI); }
    protected bool PriorityScreen { get => IsPriority(GameInput.ReferencePriorities.Screen); }
    protected bool PriorityDebug { get => IsPriority(GameInput.ReferencePriorities.Debug); }
    protected bool PriorityUnstoppable { get => IsPriority(GameInput.ReferencePriorities.Unstoppable); }
    /// <summary>
    /// This one also needs a multiplier above 1. At multiplier 1, an Unstoppable blocker reports
    /// false here while PriorityUnstoppable stays true.
    /// </summary>
    protected bool PriorityUnstoppableMultiplier { get => IsPriority(GameInput.ReferencePriorities.Unstoppable) && priorityMultiplier > 1; }

    [SerializeField]
    protected GameInput.ReferencePriorities priority = GameInput.ReferencePriorities.UI;
    /// <summary>
    /// The Range attribute keeps Inspector edits between 1 and 9. The default of 9 gives the
    /// largest Priority this category can produce.
    /// </summary>
    [SerializeField, Range(1, 9)]
    protected int priorityMultiplier = 9;
    /// <summary>
    /// The lower bound is inclusive and the upper bound exclusive at ten times the reference. For
    /// example, if a reference value were 10, categories 10 through 99 would match and 100 would
    /// not.
    /// </summary>
    private bool IsPriority(GameInput.ReferencePriorities reference) { return (int)priority >= (int)reference && (int)priority < (int)reference * 10; }

    /// <summary>
    /// This is the scaled value used for ordering. For example, with a category value of 10,
    /// multiplier 9 gives 90 and multiplier 1 gives 10.
    /// </summary>
    public override int Priority { get => priorityMultiplier * (int)priority; }
    /// <summary>
    /// Fixed at false, so what this blocker answers for each action comes from the per-action
    /// overrides below.
    /// </summary>
    public override bool DefaultInputConsumption { get => false; }

    protected override void OnEnable()
    { // if the player controller is already active, stop the player's movement (this is to accomodate for when the blocker is only making the player stop while their are gaining control)
        // Base enabling runs before the move check.
        base.OnEnable();
        // Unity's implicit bool on the singleton is false for a missing or destroyed controller.
        // The comparison uses scaled Priority values, so a blocker with equal priority leaves the
        // move input alone.
        if (BlockMove && SingletonMB<PlayerController>.Instance && Priority > SingletonMB<PlayerController>.Instance.Priority)
            SingletonMB<PlayerController>.Instance.ClearMoveInput();
    }

    /// <summary>
    /// Each handler ignores the callback context and returns its flag. The flags are read on every
    /// call, so changing one at runtime takes effect on the next input.
    /// </summary>
    public override bool OnMoveInput(InputAction.CallbackContext ctx) => BlockMove;
    public override bool OnInteractInput(InputAction.CallbackContext ctx) => BlockInteract;
    public override bool OnRunInput(InputAction.CallbackContext ctx) => BlockRun;
    public override bool OnFlashlightInput(InputAction.CallbackContext ctx) => BlockFlashlight;
    public override bool OnViewCamsInput(InputAction.CallbackContext ctx) => BlockViewCams;
    public override bool OnViewObjectivesInput(InputAction.CallbackContext ctx) => BlockViewObjectives;
    public override bool OnViewInventoryInput(InputAction.CallbackContext ctx) => BlockViewInventory;
    public override bool OnViewSketchbookInput(InputAction.CallbackContext ctx) => BlockSketchbook;
    public override bool OnViewLogbookInput(InputAction.CallbackContext ctx) => BlockLogbook;
    public override bool OnViewQuestlogInput(InputAction.CallbackContext ctx) => BlockQuestlog;
    public override bool OnSelectInput(InputAction.CallbackContext ctx) => BlockSelect;
    public override bool OnCancelInput(InputAction.CallbackContext ctx) => BlockCancel;
    public override bool OnSkipCutscenesInput(InputAction.CallbackContext ctx) => BlockSkipCutscene;
    public override bool OnPauseInput(InputAction.CallbackContext ctx) => BlockPause;
    public override bool OnChangeTabInput(InputAction.CallbackContext ctx) => BlockChangeTab;
    public override bool OnTabPreviousInput(InputAction.CallbackContext ctx) => BlockTabPrevious;
    public override bool OnTabNextInput(InputAction.CallbackContext ctx) => BlockTabNext;
    public override bool OnConsoleInput(InputAction.CallbackContext ctx) => BlockConsole;
    public override bool OnMinigameLNorthInput(InputAction.CallbackContext ctx) => BlockMinigameLNorth;
    public override bool OnMinigameLSouthInput(InputAction.CallbackContext ctx) => BlockMinigameLSouth;
    public override bool OnMinigameLEastInput(InputAction.CallbackContext ctx) => BlockMinigameLEast;
    public override bool OnMinigameLWestInput(InputAction.CallbackContext ctx) => BlockMinigameLWest;
    public override bool OnMinigameRNorthInput(InputAction.CallbackContext ctx) => BlockMinigameRNorth;
    public override bool OnMinigameRSouthInput(InputAction.CallbackContext ctx) => BlockMinigameRSouth;
    public override bool OnMinigameREastInput(InputAction.CallbackContext ctx) => BlockMinigameREast;
    public override bool OnMinigameRWestInput(InputAction.CallbackContext ctx) => BlockMinigameRWest;
    public override bool OnMinigameJumpInput(InputAction.CallbackContext ctx) => BlockMinigameJump;
    public override bool OnMousePositionInput(InputAction.CallbackContext ctx) => BlockMousePosition;
    public override bool OnMouseScrollInput(InputAction.CallbackContext ctx) => BlockMouseScroll;
    public override bool OnMouseClickInput(InputAction.CallbackContext ctx) => BlockMouseClick;
    public override bool OnUINavigationInput(InputAction.CallbackContext ctx) => BlockUINavigation;
    /// <summary>
    /// Reset and save deletion are answered through flags the same way as every other action.
    /// </summary>
    public override bool OnResetInput(InputAction.CallbackContext ctx) => BlockReset;
    public override bool OnDeleteSaveInput(InputAction.CallbackContext ctx) => BlockDeleteSave;

    /// <summary>
    /// All flags are public and default to true. To let one action through while the blocker is
    /// enabled, clear only its flag.
    /// </summary>
    public bool BlockMove = true;
    public bool BlockInteract = true;
    public bool BlockRun = true;
    public bool BlockFlashlight = true;
    public bool BlockViewCams = true;
    public bool BlockViewObjectives = true;
    public bool BlockViewInventory = true;
    public bool BlockSelect = true;
    public bool BlockSketchbook = true;
    public bool BlockLogbook = true;
    public bool BlockQuestlog = true;
    public bool BlockCancel = true;
    public bool BlockSkipCutscene = true;
    public bool BlockPause = true;
    public bool BlockChangeTab = true;
    public bool BlockTabPrevious = true;
    public bool BlockTabNext = true;
    public bool BlockConsole = true;
    public bool BlockMinigameLNorth = true;
    public bool BlockMinigameLSouth = true;
    public bool BlockMinigameLEast = true;
    public bool BlockMinigameLWest = true;
    public bool BlockMinigameRNorth = true;
    public bool BlockMinigameRSouth = true;
    public bool BlockMinigameREast = true;
    public bool BlockMinigameRWest = true;
    public bool BlockMinigameJump = true;
    /// <summary>
    /// Even pointer movement is answered as blocked by default, unless this flag is cleared.
    /// </summary>
    public bool BlockMousePosition = true;
    public bool BlockMouseScroll = true;
    public bool BlockMouseClick = true;
    public bool BlockUINavigation = true;
    public bool BlockReset = true;
    public bool BlockDeleteSave = true;
}
