/*
 * Drives the player character from input each frame. It turns move, run, flashlight and interact
 * actions into character movement, running, flashlight toggling, battery reloads and interactions.
 * Input callbacks mostly set flags and counters, such as the run-held state, how long the
 * flashlight has been held, the mash counter and the movement-held state. Update reads those
 * flags, together with scene-loading, hiding, dialogue and battery state, to move the character
 * and run the hold-to-reload sequence. Update also decides whether the flashlight object is shown.
 * Coroutines add short timing gaps: a delayed run start, a brief lock on interact input and an
 * alternating movement drift.
 */
using System.Collections;
using System.Linq;
using LazyMagic.LazyClasses;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.InputSystem;

public class OswaldController : PlayerController
{
    [SerializeField] private TextBox.Message _Message;

    /// <summary>
    /// Gates the movement, reload and flashlight part of Update and the mash counting in
    /// OnMoveInput and OnRunInput; cleared while a pickup animation plays.
    /// </summary>
    public bool process;
    /// <summary>
    /// Set while a sprite pickup is being played; any move input clears it again, and Update skips
    /// its main processing while it is true.
    /// </summary>
    public bool interacting;

    [SerializeField] private InputBlocker characterInputBlocker;
    [SerializeField] public LayerMask targetMask;
    [SerializeField] public bool forceCantMove;

    /// <summary>
    /// Counts move presses made while running; it decays by one every mashRunInterval seconds and
    /// triggers a stumble once it exceeds 3.
    /// </summary>
    [SerializeField] private int mashRunCtr;
    [SerializeField] private float mashRunTimer;
    [SerializeField] private bool moveHeld;
    [SerializeField] private bool isRunInputHeld;
    
    public OswaldHidingCameraController hidingCamController;
    private Coroutine delayedRunCoroutine;
    private float timeSinceLastMovement;

    private bool reloadingBattery = false;
    private bool hasStartedNoBatteryDialogue = false;
    /// <summary>
    /// Also set while Oswald's animator is on the talk action, and used to hide the flashlight
    /// object.
    /// </summary>
    private bool noBatteryDialogueAnimationActive = false; //We don't want the game constantly trying to loop the oswald low battery liftflashlight idle animation don't we...
    [SerializeField] public Vector3 offset = Vector3.up * 0.01f;
    [SerializeField] private float dist = 0.02f;
    [SerializeField] private float rad = 0.5f;
    [SerializeField] private float mashRunInterval = 2f;

    /// <summary>
    /// Seconds the flashlight button has been held since the press was armed; compared against
    /// MinFlashlightHoldDuration to start a reload.
    /// </summary>
    private float flashlightHeldInputDuration = 0f;
    private bool isHoldingFlashlightInput = false;
    /// <summary>
    /// Time.time of the last flashlight press; a release less than 1 second later counts as a tap
    /// that toggles the flashlight.
    /// </summary>
    private float flashlightButtonStarted = 0.0f;
    /// <summary>
    /// While this timer is running, OnFlashlightInput ignores the button. During scene loads Update
    /// resets it every frame, so it only starts counting once loading ends.
    /// </summary>
    [SerializeField] private Timer flashlightSafeguard = new Timer(1f, 1f, false);

    private bool _AllowInput = true;

    public override int Priority => 7000;
    public override bool DefaultInputConsumption => this.ConsumptionState;
    /// <summary>
    /// Returned by every input handler here as its consumption result; ToggleDefaultConsumption
    /// changes it.
    /// </summary>
    public bool ConsumptionState = true;

    public static event System.Action OnFlashlightButtonPressed;

    public override void ToggleForceCantMove(bool value)
    {
        forceCantMove = value;
    }

    private void Start()
    {
        SetProcess(true);
        hidingCamController = GetComponent<OswaldHidingCameraController>();
    }

    public virtual void SetProcess(bool flag)
    {
        process = flag;
    }

    public static UnityEvent<bool> OnReloadingFlashlight = new UnityEvent<bool>();
    public static bool _Traversing = false;

    // Check if oswald has ran into an object too many times while running
    private void CheckRunMashing()
    {
        mashRunTimer += Time.deltaTime;
        if (mashRunTimer >= mashRunInterval)
        {
            if (mashRunCtr > 0)
            {
                mashRunCtr--;
            }
            mashRunTimer = 0f;
        }
        else if (mashRunCtr > 3)
        {
            mashRunCtr = 0;
            GameManager.Instance.Oswald.DoStumble();
        }
    }

    // Delay Oswald's run animation
    private void AddRunDelay()
    {
        if (delayedRunCoroutine == null && GameManager.Instance.Oswald.IsMoving && isRunInputHeld)
        {
            delayedRunCoroutine = StartCoroutine(DelayedRunActivation());
        }

        if (!GameManager.Instance.Oswald.IsMoving)
        {
            timeSinceLastMovement += Time.deltaTime;
            if (timeSinceLastMovement >= noDelayTime)
            {
                GameManager.Instance.Oswald.IsRunning = false;
                if (delayedRunCoroutine != null)
                {
                    StopCoroutine(delayedRunCoroutine);
                    delayedRunCoroutine = null;
                }
            }
        }
    }

    /// <summary>
    /// Hooked to the phone-closed event. If the phone closed during a flashlight transition, it
    /// finishes the transition, re-enables processing and turns the input blocker off, so the
    /// character is not left locked.
    /// </summary>
    void ForceResetFlashlightRun()
    {
        if(GameManager.Instance.Oswald.IsOnFlashlightTransition)
        {
            GameManager.Instance.Oswald.FlashlightTransitionDone();
            SetProcess(true);
            PlayerController.Instance.GetComponent<OswaldController>().ToggleCharacterInputBlockerEnabled(false);
        }    
    }

    protected override void Update()
    {
        CheckRunMashing();
        AddRunDelay();

        // While a scene loads, the safeguard is held in its reset state, the flashlight hold is
        // dropped and the no-battery flicker is paused. The first frame after loading unpauses the
        // flicker and lets the safeguard run.
        if (SceneFader.Instance?.LoadingScene ?? false)
        {
            flashlightSafeguard.ResetAndSimulateRun();
            isHoldingFlashlightInput = false;

            // Check if flashlight should be disabled during scene loading
            if (!LocationManager.LoadedNightConfig.playerSettings.FlashlightsAlllowed
            && GameManager.Instance.Oswald.FlashtlightEquipped
            && SceneManager.GetActiveScene().name.Contains("Day"))
            {
                GameManager.Instance.Oswald.ForceDisableFlashlight();
            }

            // An empty battery on load leaves the flashlight off and the input blocker disabled.
            if (BatterySystem.Instance.currentBattery <= 0)
            {
                PlayerController.Instance.GetComponent<OswaldController>().ToggleCharacterInputBlockerEnabled(false);
                GameManager.Instance.Oswald.ForceDisableFlashlight();
            }

            bool isFlickerPaused = FlashlightSystem.isNoBatteryFlickerAnimationPaused;
            if (!isFlickerPaused)
            {
                FlashlightSystem.isNoBatteryFlickerAnimationPaused = true;
            }
        }
        else
        {
            FlashlightSystem.isNoBatteryFlickerAnimationPaused = false;
            flashlightSafeguard.Run();
        }

        // Removing before adding keeps exactly one registration even though this runs every frame.
        MechanicPhoneDialing.PhoneClosed.RemoveListener(ForceResetFlashlightRun);
        MechanicPhoneDialing.PhoneClosed.AddListener(ForceResetFlashlightRun);

        // Turning a knob while mid flashlight transition forces the low-battery flashlight state.
        if(GameManager.Instance.Oswald.IsTurningKnob && ( GameManager.Instance.Oswald.IsOnFlashlightTransition))
        {
            GameManager.Instance.Oswald.Forced_FlashlightLowBatteryState();
        }
            

        // Parsed as (fader exists and loading) or captured or not processing or interacting; any
        // of these skips all movement and flashlight handling below.
        if (SceneFader.Instance && SceneFader.Instance.LoadingScene || GameManager.IsOswaldCaptured || !process || interacting)
            return;

        if (AdventurePC.Instance && !GameManager.Instance.Oswald.IsHiding && !GameManager.Instance.Oswald.IsTurningKnob && !GameManager.Instance.Oswald.IsWalkingToDoorknob)
        {
            // Losing window focus or being unable to move clears the input, which sends control
            // into the stop branch below.
            if (!GameManager.Instance.Oswald.CanMove || !Application.isFocused)
                MoveInput = new AbsoluteDirection();

            if (!Application.isFocused)
            {
                GameManager.Instance.Oswald.IsRunning = false;
            }

            if (MoveInput != new AbsoluteDirection() && !forceCantMove)
            {
                // The 2D input maps x to world x and y to world z. Facing follows only the sign of
                // x, so pure up or down input keeps the current facing.
                Vector2 normalized = MoveInput.GetVector;
                GameManager.Instance.Oswald.Move(new Vector3(normalized.x, 0f, normalized.y));
                if (normalized.x != 0f)
                {
                    GameManager.Instance.Oswald.SetFacingDirection(new AbsoluteDirection(Mathf.Sign(normalized.x), 0f, AbsoluteDirectionType.Any));
                }
            }
            else
            {
                // With no usable input the character stops and its rigidbody rotation stays
                // frozen.
                AdventurePC.Instance.Stop();
                GameManager.Instance.Oswald.GetRigidbody.constraints = RigidbodyConstraints.FreezeRotation;
            }
        }
        //This is requiredin case the player loads into a scene with the chase music cued to play, this keeps Bonnie continuously chasing and bugs us out.
        if (LocationManager.Instance && LocationManager.Instance.CurrentRoomName == "Outside Night")
        {
            if (BonnieController.Instance)
            {
                BonnieController.Instance.ForceStopChase();
            }
            AudioManager.Instance.ClearChaseMusic();
        }

        // An active dialogue cancels any flashlight hold. Once no dialogue is shown, the
        // no-battery animation flag is released, unless the animator is still on the talk action
        // in the same frame.
        if (TextBox.Instance)
        {
            if (TextBox.Instance.IsDialogueActive())
            {
                isHoldingFlashlightInput = false;
            }
            else
            {
                noBatteryDialogueAnimationActive = false;
            }

            // Keep track of when Oswald is talking but nothing is setting him to "talk" anymore
            if (GameManager.Instance.Oswald.GetCustomAnimator.Action == "default_talk")
            {
                noBatteryDialogueAnimationActive = true;
            }
        }

        // Keep track of how long Oswald is holding down his flashlight input
        if (isHoldingFlashlightInput)
        {
            flashlightHeldInputDuration += Time.deltaTime;

        }
        else
        {
            // Letting go of the hold clears every reload flag, so the next hold starts the
            // sequence from the beginning.
            reloadingBattery = false;
            FlashlightSystem.isHoldingInput = false;
            hasStartedNoBatteryDialogue = false;
        }

        // See if Oswald has a battery left in his inventory
        System.Collections.Generic.KeyValuePair<string, GameSave.SavedItem> firstBattery = GameSave.Current.GetOwnedItems().FirstOrDefault(x => x.Key.Contains("Battery"));

        // Reload sequence once the hold lasts long enough. With no battery item, the no-battery
        // dialogue plays. On the first qualifying frame with a battery, input timing starts. On
        // later frames, StopTimingInput's progress is polled until it reaches 1.
        if (isHoldingFlashlightInput && flashlightHeldInputDuration >= MinFlashlightHoldDuration)
        {
            if (firstBattery.Value == null)
            {
                playNoBatteryDialogue();
            } else if(!reloadingBattery)
            {
                FlashlightSystem.ReloadingInput();
                reloadingBattery = true;
            } else if (reloadingBattery)
            {
                OnReloadingFlashlight?.Invoke(true);
                BatterySystem.Instance.OnFlashlightReloading?.Invoke();

                float reloadInputStatus = FlashlightSystem.StopTimingInput();

                // Progress of 1 or more completes the reload: every hold and animation flag is
                // reset before the battery is consumed and movement is freed.
                if (reloadInputStatus >= 1)
                {
                    isHoldingFlashlightInput = false;
                    flashlightHeldInputDuration = 0f;
                    GameManager.Instance.Oswald.StopAnim();
                    reloadingBattery = false;
                    FlashlightSystem.isHoldingInput = false;
                    FlashlightSystem.timeStarted = 0;
                    GameManager.Instance.Oswald.hasStartedReloadAnimation = false;
                    OnReloadingFlashlight?.Invoke(false);

                    // Consumed first battery in items data form
                    if (AdventurePC.Instance)
                    {
                        // Equivalent to AllowedFlashlightReload or AllowFlashlightReload, the same
                        // test as IsReloadAllowed.
                        if ((!GameSave.Current.AllowedFlashlightReload
                        && BatterySystem.Instance.AllowFlashlightReload)
                        || GameSave.Current.AllowedFlashlightReload)
                        {
                            // Consume one battery
                            if (firstBattery.Value != null)
                            {
                                string key = GameSave.Current.GetOwnedItems().FirstOrDefault(x => x.Key.Contains("Battery")).Key;
                                // Example: an amount of 3 becomes 2, while an amount of 1 removes
                                // the inventory entry entirely.
                                if (firstBattery.Value.amount <= 1)
                                {
                                    GameSave.Current.GetOwnedItems().Remove(key);
                                }
                                else
                                {
                                    firstBattery.Value.amount--;
                                }

                                ItemGetController.ExplicitInventoryChange?.Invoke("Battery", -1);
                                // Reload flashlight
                                BatterySystem.Instance.AddBatteryBar();
                                BatterySystem.Instance.OnFlashlightReloaded?.Invoke();

                                if (NoiseSystem.Instance != null)
                                {
                                    NoiseSystem.Instance.AddNoise(NoiseType.UsingAnObject);
                                }
                            }
                        }
                    }
                    forceCantMove = false;
                } else
                {
                    // Until progress reaches 1, the fiddling animation starts once per hold and
                    // movement is blocked. The animator's current action is passed along with it.
                    if (firstBattery.Value != null)
                    {
                        if (!GameManager.Instance.Oswald.hasStartedReloadAnimation)
                        {
                            GameManager.Instance.Oswald.hasStartedReloadAnimation = true;
                            string targetAnimation = GameManager.Instance.Oswald.GetCustomAnimator.Action;
                            GameManager.Instance.Oswald.PlayAnimationOnce("default_fiddlingflashlight", targetAnimation);
                            GameManager.Instance.Oswald.Stop();
                            forceCantMove = true;
                        }
                    }
                    else if (!hasStartedNoBatteryDialogue)
                    {
                        playNoBatteryDialogue();
                    }
                }
            }
        }

        // Hiding with an equipped but empty flashlight forces the low-battery state and drops the
        // input blocker.
        if (GameManager.Instance.Oswald.IsHiding && BatterySystem.Instance.currentBattery <= 0f && GameManager.Instance.Oswald.FlashtlightEquipped)
        {
            PlayerController.Instance.GetComponent<OswaldController>().ToggleCharacterInputBlockerEnabled(false);
            GameManager.Instance.Oswald.Forced_FlashlightLowBatteryState();
        }


        // The flashlight object is shown only when it is equipped, no reload is in progress and no
        // no-battery dialogue animation is active; any other combination hides it.
        if(GameManager.Instance.Oswald.FlashtlightEquipped && !reloadingBattery && !noBatteryDialogueAnimationActive)
        {
            GameManager.Instance.Oswald.FlashlightManager.Flashlight.gameObject.SetActive(true);
           
        }
        else if(!GameManager.Instance.Oswald.FlashtlightEquipped || reloadingBattery || noBatteryDialogueAnimationActive)
        {
            GameManager.Instance.Oswald.FlashlightManager.Flashlight.gameObject.SetActive(false);
        }
    

        // Clears the flag that blocks flashlight input once the try-open animation is no longer
        // playing.
        if(GameManager.Instance.Oswald.GetCustomAnimator.Action != "default_tryopenflashlight")
        {
             FlashlightSystem.hasStartedTryingToUseFlashlightAnimation = false;
        }
    }

    /// <summary>
    /// Shows the no-battery dialogue unless Bonnie is chasing. It stops the character, zeroes the
    /// hold timers and marks the dialogue as started, so the in-progress reload branch does not
    /// repeat it.
    /// </summary>
    private void playNoBatteryDialogue()
    {
        if (BonnieController.Instance && BonnieController.Instance.IsChasingMode)
        {
            return;
        }

        // Play "no battery left" text
        FlashlightSystem.isHoldingInput = false;
        FlashlightSystem.timeStarted = 0;
        hasStartedNoBatteryDialogue = true;
        GameManager.Instance.Oswald.Stop();
        flashlightHeldInputDuration = 0f;
        isHoldingFlashlightInput = true;
        OnReloadingFlashlight?.Invoke(false); // No battery no battery no battery, it's dead like old man winter

        noBatteryDialogueAnimationActive = true;
        BatterySystem.Instance.ShowDialogue("Reload_NoBattery");

    }

    public override bool OnHoldBreathInput(InputAction.CallbackContext ctx)
    {
        return base.OnHoldBreathInput(ctx);
    }

    /// <summary>
    /// Every move event resets the idle timer used by AddRunDelay. A press made while running and
    /// processing counts toward the stumble counter. Moving also cancels interaction holding and
    /// the pickup interacting flag.
    /// </summary>
    public override bool OnMoveInput(InputAction.CallbackContext ctx)
    {
        timeSinceLastMovement = 0f;

        if (ctx.started && process && GameManager.Instance.Oswald.IsRunning)
        {
            mashRunCtr++;
        }

        moveHeld = ctx.ReadValue<Vector2>() != Vector2.zero;
        GameManager.Instance.Oswald.IsHoldingInteraction = false;
        interacting = false;
        // While hidden, a press pans the hiding camera by the input and a release pans by zero.
        // Performed events in between do not pan.
        if (GameManager.Instance.Oswald.IsHidden && hidingCamController != null)
        {
            if (ctx.started)
                hidingCamController.PanCamera(ctx.ReadValue<Vector2>());
            else if (ctx.canceled)
                hidingCamController.PanCamera(Vector2.zero);
        }

        return base.OnMoveInput(ctx);
    }

    private void MovementDriftValueIfApplicable()
    {
        if(BaseInsanitySystem.Instance.playerInsanityLevel == InsanityLevels.HIGH && moveHeld)
        {
            StartCoroutine(MovementDriftControl());
        }
    }

    private Vector2 tmp_movementDriftValue = Vector2.zero;

    [SerializeField] private float movementDriftControlTimer = 3F;

    /// <summary>
    /// While movement is held, alternates every movementDriftControlTimer seconds between the
    /// insanity drift value and zero. The loop condition is checked only after both waits, so it
    /// always runs at least one full cycle.
    /// </summary>
    IEnumerator MovementDriftControl()
    {
        do
        {
            yield return new WaitForSeconds(movementDriftControlTimer);
            tmp_movementDriftValue = BaseInsanitySystem.Instance.movementDriftValue;
            yield return new WaitForSeconds(movementDriftControlTimer);
            tmp_movementDriftValue = Vector2.zero;
        }
        while(moveHeld);
    }

    /// <summary>
    /// Enables or disables the first InputBlocker found under the GameInput object; does nothing
    /// when there is no GameInput or no blocker.
    /// </summary>
    public void ToggleCharacterInputBlockerEnabled(bool flag)
    {
        InputBlocker _tmp_inputBlocker =   GameInput.Instance?.GetComponentInChildren<InputBlocker>();

        if(_tmp_inputBlocker != null)
        {
            _tmp_inputBlocker.enabled = flag;
        }
    }

    /// <summary>
    /// Seconds run must be held before running starts, and seconds of idle movement before running
    /// is cancelled.
    /// </summary>
    [SerializeField] private float runInputHoldTime = 0.15f;
    [SerializeField] private float noDelayTime = 0.1f;

    /// <summary>
    /// Carrying a ladder always forbids running and returns false. In toggle mode each press flips
    /// running; in hold mode the press only marks run as held and the delayed coroutine starts
    /// running after runInputHoldTime. The return value is the resulting running state.
    /// </summary>
    public override bool OnRunInput(InputAction.CallbackContext ctx)
    {
        if (GameManager.Instance.Oswald.IsCarryingLadder)
        {
            return GameManager.Instance.Oswald.IsRunning = false;
        }

        if (ctx.started && process)
        {
            if (!RunToggleLoader.Instance.GetToggleRun())
            {
                isRunInputHeld = true;
            }
            else
            {
                GameManager.Instance.Oswald.IsRunning = !GameManager.Instance.Oswald.IsRunning;
            }

            if (delayedRunCoroutine == null && moveHeld)
            {
                delayedRunCoroutine = StartCoroutine(DelayedRunActivation());
            }
        }
        else if (ctx.canceled)
        {
            // In hold mode, releasing stops running at once; in toggle mode the release leaves
            // running as toggled. Both modes cancel a pending delayed start.
            if (!RunToggleLoader.Instance.GetToggleRun())
            {
                isRunInputHeld = false;
                GameManager.Instance.Oswald.IsRunning = false;
            }

            if (delayedRunCoroutine != null)
            {
                StopCoroutine(delayedRunCoroutine);
                delayedRunCoroutine = null;
            }
        }

        return GameManager.Instance.Oswald.IsRunning;
    }

    /// <summary>
    /// Example with the 0.15 s default: run is pressed while moving, and if it is still held 0.15 s
    /// later running begins. The handle is cleared so a later press can start a new delay.
    /// </summary>
    private IEnumerator DelayedRunActivation()
    {
        yield return new WaitForSeconds(runInputHoldTime);

        if (isRunInputHeld)
        {
            GameManager.Instance.Oswald.IsRunning = true;
        }

        delayedRunCoroutine = null;
    }

    /// <summary>
    /// 0.25 s while the battery system is missing or reports a battery, otherwise 0, so with no
    /// battery the reload check fires on the first held frame.
    /// </summary>
    float MinFlashlightHoldDuration
    {
        get
        {
            if (BatterySystem.Instance == null || BatterySystem.Instance.HasBattery)
            {
                return 0.25f;
            }
            return 0f;
        }
    }

    /// <summary>
    /// True only in scenes whose name contains "Night1" when flashlights are not allowed or the
    /// flashlight custom event has not ended.
    /// </summary>
    bool FlashlightDisabled
    {
        get
        {
            return (!(bool)LocationManager.LoadedNightConfig.playerSettings.FlashlightsAlllowed
            || !(bool)LocationManager.LoadedNightConfig.playerSettings.FlashlightCustomEventEnd)
            && SceneManager.GetActiveScene().name.Contains("Night1");
        }
    }

    /// <summary>
    /// True in scenes whose name contains "Day" when flashlights are not allowed; a press then only
    /// shows the disabled dialogue.
    /// </summary>
    bool FlashlightUseOnDay
    {
        get => !(bool)LocationManager.LoadedNightConfig.playerSettings.FlashlightsAlllowed
            && SceneManager.GetActiveScene().name.Contains("Day");
    }

    bool IsReloadAllowed
    {
        get => !GameSave.Current.AllowedFlashlightReload && BatterySystem.Instance.AllowFlashlightReload
                || GameSave.Current.AllowedFlashlightReload;
    }

    /// <summary>
    /// While Bonnie exists and is neither chasing nor searching, the button first tries a vent
    /// traversal. A current vent traverses and then still falls through to flashlight handling,
    /// whereas traversing from a hiding spot returns straight away. _Traversing stays true after a
    /// traversal, which skips further traversal attempts here until it is set false.
    /// </summary>
    public override bool OnFlashlightInput(InputAction.CallbackContext ctx)
    {
        if (BonnieController.Instance && !BonnieController.Instance.IsChasingMode && !BonnieController.Instance.IsSearchingMode)
        {
            if (ManagedInteractable.currentVent && !_Traversing)
            {
                if (ManagedInteractable.currentVent.IsTraversableHidingSpot &&
                    ManagedInteractable.currentVent.allowInteraction &&
                    ManagedInteractable.currentVent.allowTraverseInteraction)
                {
                    ManagedInteractable.currentVent.traverseVent?.Invoke();
                    _Traversing = true;
                }
            }
            else if (!GameManager.Instance.Oswald.IsNotHiding && !_Traversing)
            {
                if (GameManager.Instance.Oswald.NearestInteractable.Reference.TryGetComponent(out ManagedInteractable managedInteractable))
                {
                    if (managedInteractable.IsTraversableHidingSpot &&
                        managedInteractable.allowInteraction &&
                        managedInteractable.allowTraverseInteraction)
                    {
                        managedInteractable.traverseVent?.Invoke();
                        _Traversing = true;
                        return DefaultInputConsumption;
                    }
                }
            }
        }

        // Any of these states ignores the button entirely, including while the post-load safeguard
        // timer runs.
        if (flashlightSafeguard.isRunning
            || GameManager.Instance.Oswald.IsWalkingToDoorknob
            || GameManager.Instance.Oswald.IsTurningKnob
            || GameManager.Instance.Oswald.IsWalkingIntoDoor
            || SceneFader.Instance.LoadingScene
            || FlashlightUseListener.DisableFlashlightButton
            || GameManager.Instance.Oswald.IsHiding
            || PauseMenu.Instance.PausePanelActive
            || !GameManager.Instance.Oswald.isActiveAndEnabled
            || FlashlightSystem.hasStartedTryingToUseFlashlightAnimation
            || GameManager.Instance.Oswald.IsCarryingLadder
            || GameManager.Instance == null
            || GameManager.Instance.Oswald == null
            || FlashlightDisabled)
        {
            return DefaultInputConsumption;
        }

        // A press records its time and, where reloading is allowed, arms the hold that Update
        // times for a reload.
        if (ctx.started && ctx.ReadValueAsButton() == true)
        {

            flashlightButtonStarted = Time.time;

            if (FlashlightUseOnDay)
            {
                BatterySystem.Instance?.ShowDialogue("Flashlight_Disabled");
            }
            else if (IsReloadAllowed)
            {
                isHoldingFlashlightInput = true;
                flashlightHeldInputDuration = 0f;
            }
        }

        // A release toggles the flashlight and resets all reload state when it comes less than 1
        // second after the press, or at any time when the flashlight is not disabled and reloading
        // is not allowed. Example: press at 10.0 s and release at 10.4 s toggles; release at 11.5
        // s with reload allowed does not.
        if (ctx.canceled && (Time.time - flashlightButtonStarted) < 1f
        || ctx.canceled && !FlashlightDisabled && !IsReloadAllowed)
        {

            FlashlightSystem.isHoldingInput = false;
            FlashlightSystem.timeStarted = 0;
            reloadingBattery = false;

            OnReloadingFlashlight?.Invoke(false);

            GameManager.Instance.Oswald.ToggleFlashlight();

            GameManager.Instance.Oswald.hasStartedReloadAnimation = false;
            forceCantMove = false;
            flashlightHeldInputDuration = 0f;
            isHoldingFlashlightInput = false;
            hasStartedNoBatteryDialogue = false;
            if (GameManager.Instance.Oswald.CurrentFlaslightState == Oswald.FlashlightState.Equipped || GameManager.Instance.Oswald.CurrentFlaslightState == Oswald.FlashlightState.Unequipping)
            {
                BatterySystem.Instance.OnFlashlightReloadCancelled?.Invoke();
            }
        }
        return DefaultInputConsumption;
    }

    public override bool OnViewCamsInput(InputAction.CallbackContext ctx)
    {
        return DefaultInputConsumption;
    }

    /// <summary>
    /// Input is ignored during the 50 ms lock after the previous call, and while the "Don't get
    /// caught!" objective is active with Bonnie within 1 unit. Calls that return false early skip
    /// starting a new lock.
    /// </summary>
    public override bool OnInteractInput(InputAction.CallbackContext ctx)
    {
        if (!_AllowInput)
            return false;

        if (ObjectiveSystem.Instance.currentObjective == "Don't get caught!" && Vector3.Distance(BonnieController.Instance.GetSpringBonnie.Position, GameManager.Instance.Oswald.Position) < 1f)
            return false;

        // Holding becomes true on press and performed phases and false on release; MicroInputDelay
        // also clears it after the lock.
        GameManager.Instance.Oswald.IsHoldingInteraction = !ctx.canceled;
        isRunInputHeld = false;
        // With a ladder carried, a press drops it unless the nearest interactable accepts ladder
        // interactions.
        if (ctx.started && AdventurePC.Instance
            && GameManager.Instance.Oswald.IsCarryingLadder && PauseMenu.Instance.IsPausePanelCleared
            && (!GameManager.Instance.Oswald.NearestInteractable ||
                !GameManager.Instance.Oswald.NearestInteractable.InteractableWithLadder)
            && process)
        {
            if (AdventurePC.Instance is Oswald os)
                os.DropLadder();
        }
        else if (ctx.started && AdventurePC.Instance && GameManager.Instance.Oswald.CanInteract && PauseMenu.Instance.IsPausePanelCleared && !GameManager.Instance.Oswald.IsPickingupObject && GameManager.Instance.Oswald.NearestInteractable && !GameManager.Instance.Oswald.NearestInteractable.isBlocked && !GameManager.Instance.Oswald.IsStumbling && !MechanicPhoneDialing.IsOpeningPhone && !SceneFader.Instance.LoadingScene && process && !isHoldingFlashlightInput)
        {
            AdventureInteractable nearest = GameManager.Instance.Oswald.NearestInteractable.Reference;
            // Hiding spots go straight to the interaction unless their managed component fully
            // disables them.
            if (nearest is InteractableHidingSpot)
            {
                nearest.TryGetComponent(out ManagedInteractable mInt);
                if (mInt.fullyDisableInteractable)
                {
                    return false;
                }
                else
                {
                    AdventurePC.Instance?.InteractWith(nearest);
                }


            }
            else if (nearest is AdventureInteractable interactable)
            {
                if (AdventurePC.Instance is Oswald oswald)
                {
                    // Sprite pickups turn the character toward the item, clear movement and play
                    // the pickup animation. Processing is switched off, so Update stops moving the
                    // character until SetProcess(true) is called again.
                    if (interactable.HasComponent<SpritePickup>())
                    {

                        Vector3 vector = interactable.Position - oswald.Position;
                        if (vector.x != 0f)
                        {
                            oswald.SetFacingDirection(new AbsoluteDirection(vector.x, 0f, AbsoluteDirectionType.Any));
                        }
                        interacting = true;
                        ClearMoveInput();
                        oswald.SetObjectInteraction(interactable);
                        oswald.PlayObjectInteraction();
                        SetProcess(false);
                    }
                    else if (nearest.TryGetComponent(out ManagedInteractable mInt))
                    {
                        if (mInt.fullyDisableInteractable
                            || !mInt.allowInteraction
                            || mInt.isGeneratorDisabled
                            )
                        {
                            return false;
                        }
                        else if (mInt.ignoreInventorySlider_InstantlyConsume)
                        {
                            oswald.InteractWith(nearest);
                        }
                        else if (mInt.CheckItemRequired() && !mInt.useSliderDuringDialogueSequence)
                        {
                            if (!InventorySlider.Instance.SliderActive())
                            {
                                mInt.ActivateInventorySliderAtThisInteractable(false);
                            }
                            else
                            {
                                TryUseItem(mInt, oswald, nearest);
                            }
                        }
                        else if (mInt.waitingOnSliderSelection)
                        {
                            TryUseItem(mInt, oswald, nearest);
                        }
                        else
                        {
                            oswald.InteractWith(nearest);
                        }

                    }
                    else
                    {
                        oswald.InteractWith(nearest);
                    }
                }
                else
                {
                    AdventurePC.Instance?.InteractWith(nearest);

                }
            }

        }
        else if (ctx.started && GameManager.Instance && GameManager.Instance.Oswald.IsHidden && BaseMinigame.ActiveMinigame == null && GameManager.Instance.Oswald.HidingSpot)
        {
            GameManager.Instance.Oswald.HidingSpot.OnInteract(GameManager.Instance.Oswald);
        }
        StartCoroutine(MicroInputDelay());

        return DefaultInputConsumption;
    }

    /// <summary>
    /// Uses unscaled time, so the 50 ms lock also ends while the game's time scale is zero.
    /// </summary>
    IEnumerator MicroInputDelay()
    {
        _AllowInput = false;
        yield return new WaitForSecondsRealtime(.05f);

        GameManager.Instance.Oswald.IsHoldingInteraction = false;
        _AllowInput = true;
    }

    /// <summary>
    /// A matching, usable selected item runs its matching use event, or a plain interaction if
    /// there is none, and then consumes the item and closes the slider. A non-matching item runs
    /// its mismatch event if one exists; otherwise the slider stays open with the can't-use text.
    /// </summary>
    public void TryUseItem(ManagedInteractable MInt, Oswald oswald, AdventureInteractable nearest)
    {
        InventorySliderUseItemEvents itemEvent;
        if (MInt.CompareItems(InventorySlider.Instance.SelectedItem().ItemId) && InventorySlider.Instance.CanUse())
        {
            itemEvent = MInt.GetCorrectItemUseEvents(InventorySlider.Instance.SelectedItem().ItemId, true);
            if (itemEvent == null)
            {
                oswald.InteractWith(nearest);
            }
            else
            {
                if (itemEvent.useItemInteractable)
                {
                    oswald.InteractWith(itemEvent.useItemInteractable);
                }
                itemEvent.useItemEvent?.Invoke();
            }
            InventorySlider.Instance.UseItem();
            InventorySlider.Instance.DisableInventorySlider();
        }
        else
        {
            itemEvent = MInt.GetCorrectItemUseEvents(InventorySlider.Instance.SelectedItem().ItemId, false);
            if (itemEvent == null)
            {
                InventorySlider.Instance.DisplayCantUseText();
            }
            else
            {
                InventorySlider.Instance.DisableInventorySlider();
                if (itemEvent.useItemInteractable)
                {
                    oswald.InteractWith(itemEvent.useItemInteractable);
                }
                itemEvent.useItemEvent?.Invoke();
            }
        }
    }
    /// <summary>
    /// Waits until a TextBox exists, then stops the player, closes any menu and shows the stored
    /// message with a 0.25 s blocker delay. It also turns off the proximity trigger's exit handling
    /// first.
    /// </summary>
    public void DisplayDangerousDoorMessage()
    {
        EasyUnityInternals.EasySingleton.GetInstance.InvokeDelayed(new WaitUntil(() => TextBox.Instance), () =>
        {
            BoxProximityTrigger.allowOnExitTrigger = false;
            AdventurePC.Instance?.Stop();
            MenuController.Instance?.CloseMenu();
            TextBox.Instance.overrideBlockerDelay = 0.25f;
            TextBox.Show(_Message, true, true);
        });

    }

    /// <summary>
    /// Moves a talking animator back to idle and, when the flashlight is equipped, clears the
    /// dialogue flag so Update shows the flashlight again. An empty battery forces the low-battery
    /// flashlight state.
    /// </summary>
    public void ForceSetFlashlightCones()
    {
        if (GameManager.Instance.Oswald.GetCustomAnimator.Action == "default_talk")
        {
            GameManager.Instance.Oswald.GetCustomAnimator.Action = "default_idle";
        }

        if (GameManager.Instance.Oswald.FlashtlightEquipped)
        {
            noBatteryDialogueAnimationActive = false;
        }
        if (BatterySystem.Instance.currentBattery <= 0f)
        {
            GameManager.Instance.Oswald.Forced_FlashlightLowBatteryState();
        }
    }

    public void ToggleDefaultConsumption(bool flag)
    {
        ConsumptionState = flag;
    }
}
