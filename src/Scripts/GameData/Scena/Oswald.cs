/*
 * Controls the player character on top of AdventurePC: movement speed, animation naming,
 * flashlight equipping, tripping, hiding, doors, vents, ladder carrying and the choice of which
 * nearby interactable shows its prompt. Update runs the timers and swaps colliders, then takes at
 * most one auto-move branch (hiding spot, vent, vent crawl, doorknob approach, walking through a
 * door) before picking the nearest usable interactable. Base animation names go through
 * CorrectedAction, which adds a state prefix such as "default_" or "withflashlight_". OnActionOver
 * strips that prefix off a finished animation and moves the trip, hiding, interaction and
 * flashlight state machines on. Automated sequences turn OswaldController processing off with
 * SetProcess(false), and each way a sequence ends turns it back on. The scared and terrified flags
 * and CurrentRoom are static and shared.
 */
using EasyUnityInternals;
using ZALRIVAN;
using ZALRIVAN.AI;
using LazyMagic.LazyClasses;
using MoreLinq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

public class Oswald : AdventurePC
{
    /// <summary>
    /// Base action names. CorrectedAction adds a category prefix before they reach the animator,
    /// and OnActionOver splits on '_' and keeps the last part so it can match them again.
    /// </summary>
    public const string ANIM_RUNNING = "run";
    public const string ANIM_STANDINGUP = "standingup";
    public const string ANIM_TRIPANDFALL = "tripandfall";
    public const string ANIM_EQUIP_FLASHLIGHT = "usingflashlight";
    public const string ANIM_INTERACTION = "objectinteraction";
    /// <summary>
    /// Only used with Contains in StartAutoMoveToDoorknob, so any current action whose name
    /// includes "idle" counts as a match.
    /// </summary>
    public const string ANIM_GETTING_CAUGHT = "idle";
    /// <summary>
    /// Standalone names are full animator actions and are set without a category prefix.
    /// </summary>
    public const string STANDALONE_ANIM_LADDER_IDLE = "default_carryingladderidle";
    public const string STANDALONE_ANIM_LADDER_WALK = "default_carryingfoldableladder";
    private const string STANDALONE_ANIM_DOORKNOB_TRANSITION_N = "oswald_doorknobtransitionn";
    private const string STANDALONE_ANIM_DOORKNOB_TRANSITION_W = "oswald_doorknobtransitionw";
    private const string STANDALONE_ANIM_PUSH_DOOR = "oswald_pushdoor";
    private const string STANDALONE_ANIM_PUSH_DOOR_N = "oswald_pushdoorn";
    private const string STANDALONE_ANIM_GLASSDOOR_TRANSITION = "default_glassdoortransitione";
    private const string STANDALONE_ANIM_GLASSDOOR_LOCKED_TRANSITION = "oswald_glassdoortransitionw";
    private const string STANDALONE_ANIM_FIDDLINGWITHFLASHLIGHT = "default_fiddlingflashlight";
    private const string STANDALONE_ANIM_FIDDLINGWITHFLASHLIGHT_LOOP = "default_fiddlingflashlightloop";
    /// <summary>
    /// Inventory key. Ladder-carrying state comes from whether the inventory holds this item, so
    /// adding or removing it switches ladder mode.
    /// </summary>
    private const string LADDER_ITEM_KEY = "Ladder";

    /// <summary>
    /// Category prefixes that CorrectedAction joins to a base action with '_'. For example,
    /// "scared" and "run" give "scared_run".
    /// </summary>
    private const string ACTION_CATEGORY_WITHFLASHLIGHT = "withflashlight";
    private const string ACTION_CATEGORY_WITHFLASHLIGHT_SCARED = "withflashlightscared";
    private const string ACTION_CATEGORY_WITHFLASHLIGHT_TERRIFIED = "withflashlightterrified";
    private const string ACTION_CATEGORY_NORMAL = "default";
    private const string ACTION_CATEGORY_SCARED = "scared";
    private const string ACTION_CATEGORY_TERRIFIED = "terrified";

    /// <summary>
    /// Multiplier used by FootstepNoise.
    /// </summary>
    [SerializeField] private float m_footstepNoise = 1f;
    /// <summary>
    /// Extra speed multiplier that MoveSpeed applies only while the freeSpeedRun timer is running.
    /// The timer lasts m_freeRunSpeedDuration.
    /// </summary>
    [SerializeField] private float m_freeRunSpeed = 1.5f;
    [SerializeField] private float m_freeRunSpeedDuration = 1f;

    /// <summary>
    /// m_runBlock makes CanRun false. It stops run speed, run trails and tripping.
    /// </summary>
    [SerializeField] private bool m_runBlock;
    /// <summary>
    /// Forces run speed and the run animation whatever IsRunning is.
    /// </summary>
    [SerializeField] private bool m_runForced;

    [Tooltip("How much is multiplied to the move speed when running")]
    [SerializeField] private float m_runScale;

    [SerializeField] private Collider m_collider;
    [SerializeField] private FlashlightManager m_flashlightManager;
    [SerializeField] private PickupHandling m_pickupHandling;
    [SerializeField] private ParticleSystem runTrails;

    /// <summary>
    /// Activated by HideInto only when the hiding spot has no special enter animation.
    /// </summary>
    [SerializeField] private GameObject m_hidingHelper;
    [SerializeField] private NavMeshAgent navigationAgent;
    /// <summary>
    /// Swapped every Update. While a door sequence runs, the phased collider is enabled in place of
    /// the normal one.
    /// </summary>
    [SerializeField] private Collider normalCollider;
    [SerializeField] private Collider phasedCollider;
    [SerializeField] private GameObject LadderPrefab;
    [SerializeField] public GameObject LadderCollider;
    [SerializeField] private MixedAudioPlayer oswaldPushDoor;
    [SerializeField] private MixedAudioPlayer oswaldPushDoorN;
    [SerializeField] private WallTypeCheck _WallCheck;

    [SerializeField] public FlashlightShadowBlock flashlightShadowBlock;
    [SerializeField] public MixedAudioPlayer dropLadderSFX;

    [SerializeField] private float heartbeat = 1f;

    /// <summary>
    /// Horizontal offset, in the facing direction, at which DropLadder spawns the ladder.
    /// </summary>
    [SerializeField] private float ladderDropDistance = 0.25f;
    /// <summary>
    /// Arrival distance for the doorknob approach. The chase branch in Update overwrites this field
    /// with 0.1, and that value stays for later approaches.
    /// </summary>
    private float doorknobDistanceThreshold = 0.03f;

    [SerializeField] public List<SpriteRenderer> LightOnCones = new List<SpriteRenderer>();
    [SerializeField] public List<SpriteRenderer> LightOffCones = new List<SpriteRenderer>();
    [SerializeField] public List<SpriteRenderer> LightSelf = new List<SpriteRenderer>();

    /// <summary>
    /// Backing value for the static DontCheckInteractable property.
    /// </summary>
    private bool IsDontCheckInteractable;
    private List<ManagedInteractable> nearbyInteractables;
    private ManagedInteractable nearestInteractable;
    public bool IsFreezeInPlace;
    public bool IsHideAutoMove;
    /// <summary>
    /// Door sequence flags. StartAutoMoveToDoorknob sets IsWalkingToDoorknob. Arrival swaps it for
    /// IsTurningKnob, and a completed knob or glass door animation sets IsWalkingIntoDoor until the
    /// room changes.
    /// </summary>
    public bool IsWalkingToDoorknob;  // go to doorknob.
    public bool IsWalkingToVent;
    public bool IsTurningKnob;    // arrive door knob
    public bool IsWalkingIntoDoor;
    public bool IsCrawlingIntoVent;
    /// <summary>
    /// Written only by code outside this class.
    /// </summary>
    public Vector3 VentOpenAnimStartPosition;
    /// <summary>
    /// Doorknob (or vent) target snapped to the nearest NavMesh point. DoorOpenAnimStartPosition
    /// reads it.
    /// </summary>
    public Vector3 FilteredDoorKnobPosition = Vector3.zero;
    /// <summary>
    /// Lets the south-door fade branch in Update run only once per instance.
    /// </summary>
    private bool _AllowFade = true;

    /// <summary>
    /// Walk-in animation and direction chosen for the current door. Update's walk-into-door branch
    /// reads it every frame.
    /// </summary>
    private DoorWalkAnimInfo doorWalkAnimInfo;

    /// <summary>
    /// Walk-in data per door facing. The x of the Vector2 moves world x and the y moves world z, so
    /// N walks along +z, while E and W share one animation with opposite x.
    /// </summary>
    private readonly DoorWalkAnimInfo walkAnimInfoN = new DoorWalkAnimInfo("oswald_doorwalkinn", new Vector2(0f, 1f));
    private readonly DoorWalkAnimInfo walkAnimInfoE = new DoorWalkAnimInfo("oswald_doorwalkinw", new Vector2(1f, 0f));
    private readonly DoorWalkAnimInfo walkAnimInfoW = new DoorWalkAnimInfo("oswald_doorwalkinw", new Vector2(-1f, 0f));
    private readonly DoorWalkAnimInfo walkAnimInfoS_E = new DoorWalkAnimInfo("default_walk", new Vector2(1f, 0f));
    private readonly DoorWalkAnimInfo walkAnimInfoS_W = new DoorWalkAnimInfo("default_walk", new Vector2(-1f, 0f));

    /// <summary>
    /// Name of the Room-layer collider under the player, refreshed each FixedUpdate. It is empty
    /// when none is hit.
    /// </summary>
    public static string CurrentRoom { get; protected set; }
    /// <summary>
    /// Speed-boost timer. Start creates it already expired, so there is no boost until
    /// EnableTemporarySpeedBoost resets it.
    /// </summary>
    private LazyMagic.LazyClasses.Timer freeSpeedRun;
    /// <summary>
    /// Length of the paused "lying down" hold after a trip. SetTripDuration replaces it, and the
    /// trip handler swaps in a zero-length timer after each recovery.
    /// </summary>
    public LazyMagic.LazyClasses.Timer TripRecoverTimer = new LazyMagic.LazyClasses.Timer(0f, 1f, false);
    public static bool DebugPhaseMode;
    public bool DebugIsCarryingLadder;
    public string defaultIdle;
    public string defaultWalk;
    public static bool CanBeChased { get; set; }

    /// <summary>
    /// Set while approaching an SE or SW door. It is cleared when knob turning is cancelled or the
    /// hand interaction ends without a room change.
    /// </summary>
    [SerializeField]
    public bool usingSouthDoor;
    [SerializeField]
    public bool DebugIgnoreDoors;
    /// <summary>
    /// Static access to the instance flag through GameManager. It reads false and ignores writes
    /// when there is no GameManager or Oswald. While true, Update shows no interaction prompt.
    /// </summary>
    public static bool DontCheckInteractable
    {
        get => SingletonMB<GameManager>.Instance?.Oswald?.IsDontCheckInteractable ?? false;
        set
        {
            if (SingletonMB<GameManager>.Instance && SingletonMB<GameManager>.Instance.Oswald)
                SingletonMB<GameManager>.Instance.Oswald.IsDontCheckInteractable = value;
        }
    }
    /// <summary>
    /// Static, so the scared and terrified states are shared by every instance and reset in Start.
    /// </summary>
    private static bool IsOswaldScared;
    private static bool IsOswaldTerrified;
    [SerializeField] private GameObject flashlightConesParent;

    public bool guaranteeTrip;
    public FlashlightState CurrentFlaslightState;

    #region Property Properties
    /// <summary>
    /// Both m_flashlight and Flashlight go through the manager on each access, so swapping the
    /// manager's object changes what these return.
    /// </summary>
    private GameObject m_flashlight => m_flashlightManager.Flashlight;

    /// <summary>
    /// Clamped to the range [1, 2]. Setting 3 stores 2, and setting 0 stores 1.
    /// </summary>
    public float Heartbeat
    {
        get => heartbeat;
        set => heartbeat = Mathf.Clamp(value, 1f, 2f);
    }
    /// <summary>
    /// True during Equipping, Equipped and Unequipping, so transition states already count as
    /// equipped for animation prefixes.
    /// </summary>
    public bool FlashtlightEquipped => CurrentFlaslightState != FlashlightState.Unequipped;
    public bool IsRunning { get; set; }
    public bool IsHoldingInteraction { get; set; }
    public TripStates TripState { get; private set; }
    private bool HasStartedNoBatteryFlickerAnimation;
    public bool IsStumbling => TripState != TripStates.None;
    public AdventureInteractable HidingSpot { get; protected set; }
    public HideState HideState { get; protected set; } = HideState.None;
    public Timer EquipCooldown { get; protected set; }
    public Timer CantInteractAfterMenu { get; protected set; }
    public bool hasStartedReloadAnimation;

    private string OswaldCurrentRoom => CurrentRoom;
    public InteractableHidingSpot AutoMoveTargetHidingSpot { get; protected set; }
    public Vector3 HidingTargetPosition { get; protected set; }
    /// <summary>
    /// True through every stage of the door sequence: walking to the knob, turning it and walking
    /// through.
    /// </summary>
    public bool IsOpeningDoor => IsWalkingIntoDoor || IsTurningKnob || IsWalkingToDoorknob;
    public InteractableDoor TargetInteractableDoor { get; protected set; }
    public VentInteractable TargetInteractableVent { get; protected set; }
    public Vector3 DoorOpenAnimStartPosition => FilteredDoorKnobPosition;
    /// <summary>
    /// DebugIsCarryingLadder forces ladder mode without the inventory item.
    /// </summary>
    public bool IsCarryingLadder => InventorySystem.ContainsItem(LADDER_ITEM_KEY) || DebugIsCarryingLadder;
    #endregion Properties Properties

    #region UtilityFunctions
    public static void SetOswaldScaredState(bool flag) => IsOswaldScared = flag;

    /// <summary>
    /// Clears the scared flag when the night is "Episode 1", when location "PIZ" is paired with an
    /// area containing "(Future)", when location is "SCH", or when a MapSpawnPointTag singleton
    /// exists. Otherwise it sets the flag.
    /// </summary>
    public static void SetOswaldScaredState(string location, string night, string area)
    {
        IsOswaldScared = !(
            night == "Episode 1" ||
            (location == "PIZ" && area.Contains("(Future)")) ||
            location == "SCH" ||
            SingletonMB<MapSpawnPointTag>.Instance != null);
    }
    public static void SetOswaldTerrifiedState(bool flag) => IsOswaldTerrified = flag;

    /// <summary>
    /// Picks terrified when Bonnie is chasing or the terrified flag is set, but only while the save
    /// has no "OswaldTag" interaction. Otherwise it picks scared or default. CorrectedAction uses
    /// it only when the flashlight is not equipped.
    /// </summary>
    private string GetActionCategory
    {
        get
        {
            return ((SingletonMB<BonnieController>.Instance?.IsChasingMode ?? false) || IsOswaldTerrified) && !GameSave.Current.InteractedObjects.Contains("OswaldTag")
                ? ACTION_CATEGORY_TERRIFIED
                : (IsOswaldScared ? ACTION_CATEGORY_SCARED : ACTION_CATEGORY_NORMAL);
        }
    }

    public GameObject Flashlight => m_flashlightManager.Flashlight;
    public FlashlightManager FlashlightManager => m_flashlightManager;

    #region Hide
    /// <summary>
    /// Hiding predicates. CanInteract covers both not hiding and fully hidden, so interaction is
    /// refused only while entering or exiting a spot.
    /// </summary>
    public bool IsNotHiding => HideState == HideState.None;
    public bool IsPickingupObject => customAnimator.Action == CorrectedAction(ANIM_INTERACTION);
    public bool IsHiding => HideState != HideState.None;
    public bool IsHidden => HideState == HideState.Hidden;
    public bool CanInteract => HideState == HideState.None || HideState == HideState.Hidden;
    #endregion

    /// <summary>
    /// Lazily caches the first collider found on this object or its children when none is
    /// serialized.
    /// </summary>
    public virtual Collider GetCollider
    {
        get
        {
            if (!m_collider)
                m_collider = GetComponentInChildren<Collider>();
            return m_collider;
        }
    }

    /// <summary>
    /// Adds the hiding check to the base movement rule, so any hiding state blocks movement.
    /// </summary>
    public override bool CanMove => base.CanMove && !IsHiding;
    public bool CanRun => !m_runBlock;
    public bool IsForcedRun => m_runForced;

    public ManagedInteractable NearestInteractable => nearestInteractable;

    public List<ManagedInteractable> NearbyInteractables => nearbyInteractables ??= new();

    public string currentRoom => CurrentRoom;
    #endregion None Property Function   

    /// <summary>
    /// Run multiplier times boost multiplier. For example, a run scale of 2 and a boost of 1.5 give
    /// 3.
    /// </summary>
    public float RunSpeed => m_runScale * m_freeRunSpeed;

    public void SetVentHidingSpot(AdventureInteractable vent) => HidingSpot = vent;

    public void SetRunBlock(bool flag) => m_runBlock = flag;
    public void SetRunForced(bool flag) => m_runForced = flag;

    /// <summary>
    /// Instantly hides the flashlight and marks it unequipped, with no transition animation.
    /// </summary>
    public void DisableFlashlight()
    {
        CurrentFlaslightState = FlashlightState.Unequipped;
        m_flashlight.SetActive(false);
    }

    /// <summary>
    /// Freezes on the first frame of the interaction animation while facing Spring Bonnie: east if
    /// Bonnie's x is greater than Oswald's, otherwise west.
    /// </summary>
    public void Caught()
    {
        Stop();
        SafeSetAction(CorrectedAction(ANIM_INTERACTION));
        SetFacingDirection(SingletonMB<GameManager>.Instance.SpringBonnie.Position.x - Position.x > 0f ? "E" : "W");
        GetCustomAnimator.Frame = 0;
        GetCustomAnimator.UpdateSprite(false);
        GetCustomAnimator.IsPlaying = false;
    }

    /// <summary>
    /// After base movement, chooses the walk animation. Ladder walk wins, then run when running is
    /// allowed or forced, then the normal move animation. The animator is touched only when the
    /// action actually changes, so a running animation is not restarted every frame.
    /// </summary>
    public override void Move(Vector3 dir, float speed)
    {
        base.Move(dir, speed);

        if (dir != Vector3.zero)
        {
            string targetAction = IsCarryingLadder ? STANDALONE_ANIM_LADDER_WALK : CorrectedAction((IsRunning && CanRun) || m_runForced ? ANIM_RUNNING : animMoving);

            if (targetAction != customAnimator.Action)
            {
                customAnimator.SetAction(targetAction);
                customAnimator.UpdateSprite(true);
            }
        }
    }

    public void SetHidden() => HideState = HideState.Hidden;
    public void SetVisible() => HideState = HideState.None;

    /// <summary>
    /// Multiplies base speed by the run scale (running, allowed and without a ladder, or forced),
    /// by the boost while freeSpeedRun runs, and by the developer speed factor. Forced running
    /// still scales while carrying a ladder.
    /// </summary>
    public override float MoveSpeed
    {
        get => base.MoveSpeed * ((IsRunning && CanRun && !IsCarryingLadder) || m_runForced ? m_runScale : 1f) * (freeSpeedRun != null && freeSpeedRun.isRunning ? m_freeRunSpeed : 1f) * GameManager.DevPlayerSpeed;
        set => base.MoveSpeed = value;
    }

    /// <summary>
    /// Compares against the category-prefixed run name, so it follows the current scared or
    /// flashlight state.
    /// </summary>
    public bool IsCurrentAnimationRunning()
    {
        return customAnimator.Action == CorrectedAction(ANIM_RUNNING);
    }

    #region Unity Override Functions
    /// <summary>
    /// Acts only when the player controller is an OswaldController that is not interacting, and
    /// otherwise does nothing. A trip clears input but keeps the trip animation. A ladder forces
    /// ladder idle. A reload or flashlight-attempt animation halts motion without replacing that
    /// animation. Every other case falls through to base.Stop.
    /// </summary>
    public override void Stop()
    {
        if (SingletonMB<PlayerController>.Instance is OswaldController c && !c.interacting)
        {
            if (IsStumbling)
            {
                c.ClearMoveInput();
                return;
            }

            if (IsCarryingLadder)
            {
                TargetPosition = null;
                Velocity = Vector2.zero;

                if (customAnimator.Action != STANDALONE_ANIM_LADDER_IDLE)
                    customAnimator.SetAction(STANDALONE_ANIM_LADDER_IDLE, FacingDirection);

                SingletonMB<PlayerController>.Instance?.ClearMoveInput();
                return;
            }

            if (hasStartedReloadAnimation || FlashlightSystem.hasStartedTryingToUseFlashlightAnimation)
            {
                TargetPosition = null;
                Velocity = Vector2.zero;

                c.ClearMoveInput();
                return;
            }

            base.Stop();
        }
    }

    /// <summary>
    /// Restarts the boost timer, so MoveSpeed multiplies by m_freeRunSpeed for its duration.
    /// </summary>
    public void EnableTemporarySpeedBoost()
    {
        freeSpeedRun.Reset();
    }

    /// <summary>
    /// Halts motion and input under the same controller condition as Stop, but leaves the current
    /// animation alone.
    /// </summary>
    public void StopMovementOnFlashlightDepleted()
    {
        if (SingletonMB<PlayerController>.Instance is OswaldController c && !c.interacting)
        {
            TargetPosition = null;
            Velocity = Vector2.zero;

            c.ClearMoveInput();
        }
    }

    /// <summary>
    /// Same controller and trip guards as Stop(). Stopping is skipped while a "_talk" animation
    /// plays so it keeps running.
    /// </summary>
    public override void Stop(bool clearInput)
    {
        if (SingletonMB<PlayerController>.Instance is OswaldController c && !c.interacting)
        {
            if (IsStumbling)
            {
                c.ClearMoveInput();
                return;
            }

            if (!GetCustomAnimator.Action.EndsWith("_talk"))
                base.Stop(clearInput);
        }
    }

    /// <summary>
    /// Disables the NavMeshAgent at start. The auto-move methods enable it, and StopNavMesh turns
    /// it off again. Expiring freeSpeedRun here keeps MoveSpeed from applying the boost before it
    /// is requested.
    /// </summary>
    protected override void Start()
    {
        EquipCooldown = new Timer(1f, 1f, false);
        navigationAgent.enabled = false;
        navigationAgent.autoTraverseOffMeshLink = false;
        freeSpeedRun = new Timer(m_freeRunSpeedDuration, 1f, false);
        freeSpeedRun.Expire();
        // Captures the inherited idle and move names for later use, such as restoring the walk in
        // StartAutoMoveToDoorknob.
        defaultIdle = animStop;
        defaultWalk = animMoving;
        IsOswaldScared = IsOswaldTerrified = false;
    }

    /// <summary>
    /// While turning a knob, any new action that is not one of the door transition animations
    /// cancels the door use. It releases the door, clears the south-door flag and returns control
    /// to the player.
    /// </summary>
    protected override void OnActionChanged(string newAction)
    {
        base.OnActionChanged(newAction);

        if (IsTurningKnob
            && !IsWalkingIntoDoor && !newAction.StartsWith("oswald_doorknobtransition") && !newAction.StartsWith(STANDALONE_ANIM_PUSH_DOOR) && !newAction.StartsWith("oswald_glassdoortransition") && !newAction.StartsWith("default_glassdoortransition"))
        {
            IsTurningKnob = false;
            TargetInteractableDoor.isInUse = false;
            usingSouthDoor = false;
            (SingletonMB<PlayerController>.Instance as OswaldController).SetProcess(true);
        }
    }

    /// <summary>
    /// Helpers that flatten one axis, so the doorknob arrival check can compare positions along
    /// only the remaining axes.
    /// </summary>
    private Vector3 zeroY(Vector3 v)
    {
        v.y = 0;
        return v;
    }
    private Vector3 zeroZ(Vector3 v)
    {
        v.z = 0;
        return v;
    }
    private Vector3 zeroX(Vector3 v)
    {
        v.x = 0;
        return v;
    }
    /// <summary>
    /// Timers run first, so cooldowns and the speed boost are current before movement and
    /// interaction logic reads them.
    /// </summary>
    protected virtual void Update()
    {
        EquipCooldown.Run();
        freeSpeedRun.Run();

        #region Sprint Particles
        // Trails follow IsRunning, but they only start while running is not blocked.
        if (runTrails && IsRunning && !runTrails.isPlaying && !m_runBlock)
            runTrails.Play();
        else if (runTrails && !IsRunning && runTrails.isPlaying)
            runTrails.Stop();
        #endregion

        // Only advanced while running, so a recovered or expired timer stays idle.
        if (TripRecoverTimer.isRunning)
            TripRecoverTimer.Run();

        // During any door stage, player input processing is suspended every frame and the phased
        // collider replaces the normal one. DebugPhaseMode keeps the phased collider on otherwise.
        if (IsTurningKnob || IsWalkingIntoDoor || IsWalkingToDoorknob)
        {
            (SingletonMB<PlayerController>.Instance as OswaldController).SetProcess(false);
            phasedCollider.enabled = true;
            normalCollider.enabled = false;
        }
        else if (!DebugPhaseMode)
        {
            normalCollider.enabled = true;
            phasedCollider.enabled = false;
        }

        #region Hiding Spot
        // Auto-move to a hiding spot. Rotation stays frozen while the agent drives position, and
        // the agent radius is shrunk so it can reach tight spots.
        if (IsHideAutoMove)
        {
            GetRigidbody.constraints = RigidbodyConstraints.None;
            GetRigidbody.constraints = RigidbodyConstraints.FreezeRotation;
            navigationAgent.radius = 0.1f;

            if (!navigationAgent.isOnNavMesh)
                Log.Error("[Oswald] Not on NavMesh!");

            // Arrival is within 0.05 units of the target. The hiding spot is told Oswald is in
            // place, the agent is stopped and control is returned.
            if (Vector3.Distance(transform.position, HidingTargetPosition) < 0.5f * .1f)
            {
                AutoMoveTargetHidingSpot.OnInteractIdealPosition(this);
                IsHideAutoMove = false;
                Stop();
                StopNavMesh();
                (SingletonMB<PlayerController>.Instance as OswaldController).SetProcess(true);
            }
            else
            {
                MoveTowardsPosition(HidingTargetPosition);
            }

            // Derives facing from the agent's velocity. The look rotation's y component, negated,
            // is passed to AbsoluteDirection, and the same value is written to the controller's
            // move input.
            if (navigationAgent.isOnNavMesh && Velocity != Vector3.zero && navigationAgent.velocity.sqrMagnitude > Mathf.Epsilon)
            {
                var lookRotation = Quaternion.LookRotation(navigationAgent.velocity.normalized);
                SetFacingDirection(new AbsoluteDirection(-lookRotation.y));
                if (SingletonMB<PlayerController>.Instance is OswaldController controller)
                    controller.MoveInput = new AbsoluteDirection(-lookRotation.y);
            }
        }
        #endregion

        #region Vent
        else if (IsWalkingToVent)
        {
            GetRigidbody.constraints = RigidbodyConstraints.None;
            GetRigidbody.constraints = RigidbodyConstraints.FreezeRotation;
            navigationAgent.radius = 0.01f;

            if (!navigationAgent.isOnNavMesh)
                Log.Error("[Oswald] Not on NavMesh!");

            var targetPosition = TargetInteractableVent.startAndEndPoint.position;
            var curretPosition = transform.position;
            var distanceThreshold = 0f;

            IsWalkingToVent = false;
            TargetInteractableVent.EnterVent();

            if (Vector3.Distance(curretPosition, targetPosition) <= distanceThreshold)
            {
                if (!navigationAgent.hasPath || navigationAgent.velocity.sqrMagnitude == 0)
                {
                    m_flashlight?.SetActive(false);
                    IsWalkingToVent = false;
                    TargetInteractableVent.EnterVent();
                }
            }
            else
            {
                MoveTowardsPosition(VentOpenAnimStartPosition);
                if (navigationAgent.isOnNavMesh && Velocity != Vector3.zero && navigationAgent.velocity.sqrMagnitude > 0)
                    SetFacingDirection(new AbsoluteDirection(navigationAgent.velocity.x));
            }
        }
        #endregion

        #region Ventlift
        else if (IsCrawlingIntoVent)
        {
            // Crawling into a vent makes the body kinematic with Y frozen and hides the
            // flashlight.
            m_flashlight?.SetActive(false);
            GetRigidbody.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;
            GetRigidbody.isKinematic = true;
        }
        #endregion

        #region Door Open Startpoint
        else if (IsWalkingToDoorknob && TripState == TripStates.None)
        {
            // Speed boost for the doorknob approach based on how much depth, rather than width, is
            // left. filter = clamp01(|dz| / clamp(|dx|, 0.01, 1)). For example, dz 0.2 and dx 0.5
            // give 0.4, so walking speed is 1.4 and running speed 2.8. A dx near 0 clamps to 0.01,
            // so the filter reaches 1.
            var filter = Mathf.Clamp01(Mathf.Abs(SingletonMB<GameManager>.Instance.Oswald.transform.position.z - DoorOpenAnimStartPosition.z) / Mathf.Clamp(Mathf.Abs(SingletonMB<GameManager>.Instance.Oswald.transform.position.x - DoorOpenAnimStartPosition.x), .01f, 1f));

            if (IsRunning)
                navigationAgent.speed = 2f + 2f * filter;
            else
                navigationAgent.speed = 1f + filter;

            GetRigidbody.constraints = RigidbodyConstraints.None;
            GetRigidbody.constraints = RigidbodyConstraints.FreezeRotation;
            navigationAgent.radius = 0.01f;

            if (!navigationAgent.isOnNavMesh)
                Log.Error("[Oswald] Not on NavMesh!");

            #region Code Invention

            var target = DoorOpenAnimStartPosition;
            var current = transform.position;

            // Chooses which axes count for arrival. N doors compare only x. Other facings compare
            // x and z. SE and SW also mark the south door.
            if (TargetInteractableDoor.enterAnimFacing == InteractableDoor.EnterAnimFacing.N)
            {
                target = zeroY(zeroZ(DoorOpenAnimStartPosition));
                current = zeroY(zeroZ(transform.position));

            }
            else
            {
                if (TargetInteractableDoor.enterAnimFacing == InteractableDoor.EnterAnimFacing.SE ||
                    TargetInteractableDoor.enterAnimFacing == InteractableDoor.EnterAnimFacing.SW)
                {
                    if (!usingSouthDoor)
                        usingSouthDoor = true;

                    if (FadeCo == null && _AllowFade)
                    {
                        _AllowFade = false;
                        var c = spriteRenderer.color;
                        c.a = 0;
                    }

                    target = zeroY(DoorOpenAnimStartPosition);
                    current = zeroY(transform.position);
                }
                else
                {
                    target = zeroY(DoorOpenAnimStartPosition);
                    current = zeroY(transform.position);
                }
            }

            // During a chase, arrival compares y and z only and uses the looser 0.1 threshold.
            if (SingletonMB<BonnieController>.Instance.IsChasingMode)
            {
                target = zeroX(DoorOpenAnimStartPosition);
                current = zeroX(transform.position);

                doorknobDistanceThreshold = 0.1f;
            }


            #endregion
            // Arrival also needs the agent to have no path or to have stopped. Otherwise it keeps
            // steering toward the target.
            if (Vector3.Distance(current, target) <= doorknobDistanceThreshold)
            {
                if (!navigationAgent.hasPath || navigationAgent.velocity.sqrMagnitude == 0)
                {
                    TargetInteractableDoor.IsDoneTesting = false;

                    m_flashlight?.SetActive(false);
                    // Doors with an explicit end-event component skip the knob animation. Control
                    // returns at once and the door plays its own open animation.
                    if (TargetInteractableDoor.HasComponent<OswaldDoorExplicitAnimationEndEvent>())
                    {
                        IsTurningKnob = false;
                        IsWalkingToDoorknob = false;
                        StopNavMesh();
                        ClearVelocity();
                        (SingletonMB<PlayerController>.Instance as OswaldController)?.SetProcess(true);

                        TargetInteractableDoor.PlayDoorOpenAnimation(false,false);
                    }
                    else
                    {
                        // Otherwise it enters the knob-turning stage. It faces the door, toward
                        // its transform for N doors or the named facing otherwise, and plays the
                        // door animation chosen by GetDoorAnim.
                        IsTurningKnob = true;
                        IsWalkingToDoorknob = false;
                        StopNavMesh();
                        ClearVelocity();
                        if (TargetInteractableDoor.enterAnimFacing == InteractableDoor.EnterAnimFacing.N)
                            PlayerCommands.FaceTowards(TargetInteractableDoor.transform);
                        else
                            PlayerCommands.FaceTowards(TargetInteractableDoor.enterAnimFacing.ToString());

                        SafeSetAction(GetDoorAnim(TargetInteractableDoor));
                    }
                }
            }
            else
            {
                // While still walking, E and W doors force that facing. Other doors face along the
                // sign of the agent's x velocity.
                MoveTowardsPosition(DoorOpenAnimStartPosition);
                if (navigationAgent.isOnNavMesh && Velocity != Vector3.zero && navigationAgent.velocity.sqrMagnitude > 0)
                {
                    if (TargetInteractableDoor.enterAnimFacing == InteractableDoor.EnterAnimFacing.E)
                        SetFacingDirection("E");
                    else if (TargetInteractableDoor.enterAnimFacing == InteractableDoor.EnterAnimFacing.W)
                        SetFacingDirection("W");
                    else
                        SetFacingDirection(new AbsoluteDirection(navigationAgent.velocity.x));
                }
            }
        }
        #endregion

        #region Walking Towards Door
        else if (IsWalkingIntoDoor)
        {
            // Walking through the doorway finishes any flashlight transition and hides it. The
            // body turns kinematic so the scripted walk is not pushed by physics.
            FlashlightTransitionDone();
            m_flashlight?.SetActive(false);

            GetRigidbody.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;
            GetRigidbody.isKinematic = true;

            // Moves by the walk direction each second, with x scaled by SPEED_SCALE_X and the
            // direction's y applied to z. For example, walkAnimInfoN moves +1 z per second.
            transform.position += new Vector3(doorWalkAnimInfo.walkDirection.x * SPEED_SCALE_X, 0f, doorWalkAnimInfo.walkDirection.y) * Time.deltaTime;
            if (doorWalkAnimInfo.walkDirection.x != 0f)
                SetFacingDirection(new AbsoluteDirection(TargetInteractableDoor.enterAnimFacing.ToString()));
        }
        #endregion

        #region Interactables
        // Rebuilds the nearest interactable each frame from the nearby list. Entries that are
        // destroyed, blocked, unfulfilled or persistent-noise are ignored.
        if (NearbyInteractables.Count > 0)
        {
            nearestInteractable = null;

            // Starts at 100, so anything 100 or more units away is never chosen.
            float dist = 100f;
            ManagedInteractable interactable = null;
            foreach (ManagedInteractable managedInteractable in NearbyInteractables)
            {
                if (managedInteractable &&
                    !managedInteractable.isBlocked &&
                    managedInteractable.Reference.ConditionsFulfilled &&
                    managedInteractable.Reference.Identifier != NoiseSystem.PersistentNoiseIdentifier)
                {
                    // While carrying the ladder, only interactables marked as usable with it are
                    // considered.
                    if (IsCarryingLadder && !managedInteractable.InteractableWithLadder)
                        continue;

                    // The first high-priority entry in list order wins at once, whatever its
                    // distance.
                    if (managedInteractable.isHighPriority)
                    {
                        interactable = managedInteractable;
                        break;
                    }

                    float interactibleDistance = Vector3.Distance(Position, managedInteractable.transform.position);
                    if (interactibleDistance < dist)
                    {
                        interactable = managedInteractable;
                        dist = interactibleDistance;
                    }
                }
            }

            if (interactable)
                nearestInteractable = interactable;

            // An entry no longer in proximity is dropped from the list. It still stays the nearest
            // for the rest of this frame unless the door check below clears it.
            if (nearestInteractable && !nearestInteractable.Reference.IsInProximity)
                InteractableOutOfRange(nearestInteractable);

            // Being near any door suppresses every other interaction target.
            if (InteractableDoor.isPlayerNearAnyDoor())
                nearestInteractable = null;
        }
        else
        {
            nearestInteractable = null;
        }

        // Prompts show only when not hiding, when no phone-dialing mechanic singleton exists and
        // when DontCheckInteractable is false. Hiding spots always prompt. During a chase or
        // search, other interactables prompt only when flagged as usable during a chase.
        if (IsNotHiding && !SingletonMB<MechanicPhoneDialing>.Instance && !DontCheckInteractable && nearestInteractable)
        {
            if (nearestInteractable.Reference is InteractableHidingSpot)
            {
                nearestInteractable.SetActiveInteractionPrompt();
            }
            else
            {
                if (SingletonMB<BonnieController>.Instance &&
                    (SingletonMB<BonnieController>.Instance.IsChasingMode || SingletonMB<BonnieController>.Instance.IsSearchingMode))
                {
                    if (nearestInteractable.InteractableDuringChase)
                        nearestInteractable.SetActiveInteractionPrompt();
                }
                else
                {
                    nearestInteractable.SetActiveInteractionPrompt();
                }
            }
        }
        #endregion

        // Mirrors the flashlight by the integer x of the facing vector, so it points the way
        // Oswald faces.
        m_flashlight.transform.localScale = new Vector3((int)customAnimator.FacingDirection.GetVector.x, 1, 1);

        // The ladder collider exists only while carrying the ladder.
        LadderCollider.SetActive(IsCarryingLadder);
    }

    /// <summary>
    /// Names are lowercased before lookup. If the play-once animation is missing nothing changes.
    /// If only the return animation is missing, the play-once animation still plays and an error is
    /// logged.
    /// </summary>
    public override void PlayAnimationOnce(string playOnceAnimation, string returnAnimation)
    {
        playOnceAnimation = playOnceAnimation.ToLower();
        returnAnimation = returnAnimation.ToLower();

        if (customAnimator && customAnimator.GetActionNames().Contains(playOnceAnimation))
        {
            customAnimator.SetAction(playOnceAnimation, FacingDirection);

            if (customAnimator.GetActionNames().Contains(returnAnimation))
                customAnimator.Enqueue(returnAnimation, customAnimator.FacingDirection);
            else
                Log.Error($"[Oswald] Could not find returnAnimation {returnAnimation} for {name}");
        }
        else
        {
            Log.Error($"[Oswald] Could not find playOnceAnimation {playOnceAnimation} for {name}");
        }
    }

    /// <summary>
    /// Copies the agent's desired velocity into its actual velocity with x scaled by SPEED_SCALE_X,
    /// matching the horizontal scaling used by the scripted door walk.
    /// </summary>
    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        if (navigationAgent.isActiveAndEnabled && navigationAgent.hasPath)
            navigationAgent.velocity = new Vector3(navigationAgent.desiredVelocity.x * SPEED_SCALE_X, navigationAgent.desiredVelocity.y, navigationAgent.desiredVelocity.z);

        // Outside hiding, the sprite is shown only when a 0.1-radius sphere cast from 1 unit up
        // hits the Floor layer within 3 units.
        if (!IsHiding)
            spriteRenderer.enabled = Physics.SphereCast(Position + Vector3.up, .1f, Vector3.down, out var _, 3, 1 << LayerMask.NameToLayer("Floor"));

        // The same cast against the Room layer names the current room after the collider it hits.
        if (Physics.SphereCast(Position + Vector3.up, .1f, Vector3.down, out RaycastHit hitInfo, 3, 1 << LayerMask.NameToLayer("Room")))
        {
            CurrentRoom = hitInfo.collider.name;
        }
        else
        {
            CurrentRoom = string.Empty;
        }
    }
    #endregion

    #region Hiding
    /// <summary>
    /// Records the spot and enters the Hiding state first, so the state changes even when the early
    /// return below is taken.
    /// </summary>
    public void HideInto(InteractableHidingSpot hidingSpot)
    {
        HidingSpot = hidingSpot;
        HideState = HideState.Hiding;

        // A spot whose special animation is still playing is not re-entered. The nearby list and
        // audio are left untouched.
        if (hidingSpot.HasSpecialAnimation && hidingSpot.SpecialAnimation.IsPlaying)
            return;

        hidingSpot.EnterSFX?.PlayAudio();

        // Clears prompts so nothing else can be targeted while hiding.
        NearbyInteractables.Clear();

        // Spots with a special enter animation are handled by the spot itself. Randomized plays a
        // random clip forwards, Events fires the enter event, and other types play the enter clip,
        // or the alternate one with a 50/50 roll when an alternate is set.
        if (hidingSpot.HasSpecialAnimation && hidingSpot.SpecialAnimationType != InteractableHidingSpot.SpecialAnimType.ExitOnly)
        {
            if (hidingSpot.SpecialAnimationType == InteractableHidingSpot.SpecialAnimType.Randomized)
            {
                hidingSpot.SpecialAnimation.PlayInReverse = false;
                hidingSpot.SpecialAnimation.PlayRandom();
            }
            else if (hidingSpot.SpecialAnimationType == InteractableHidingSpot.SpecialAnimType.Events)
            {
                hidingSpot.InvokeEnterEvent();
            }
            else
            {
                hidingSpot.SpecialAnimation.PlayInReverse = false;

                if (!string.IsNullOrWhiteSpace(hidingSpot.EnterAnimStringAlt))
                {
                    if (UnityEngine.Random.value > 0.5f)
                        hidingSpot.SpecialAnimation.Play(hidingSpot.EnterAnimString);
                    else
                        hidingSpot.SpecialAnimation.Play(hidingSpot.EnterAnimStringAlt);
                }
                else
                {
                    hidingSpot.SpecialAnimation.Play(hidingSpot.EnterAnimString);
                }
            }

            // Switches to Hidden at once rather than waiting for the animation. Camera panning is
            // enabled only after the spot's animation and event have both finished.
            EndHiding();

            EasySingleton.GetInstance.InvokeDelayed(
                new WaitUntil(() => !hidingSpot.SpecialAnimation.IsPlaying && !hidingSpot.IsEventRunning),
                () =>
                {
                    OswaldController oc = SingletonMB<PlayerController>.Instance as OswaldController;
                    if (oc != null && oc.hidingCamController != null) oc.hidingCamController.AllowPanCamera();
                }
            );
            return;
        }

        // Without a special enter animation, the hiding helper object takes over.
        m_hidingHelper.SetActive(true);
    }

    /// <summary>
    /// Plays the stand-up animation in reverse from its last frame, so Oswald visibly sits down
    /// into the spot.
    /// </summary>
    public void StartHiding()
    {
        var hide = CorrectedAction(ANIM_STANDINGUP);

        SafeSetAction(hide);
        customAnimator.PlayInReverse = true;
        customAnimator.Frame = customAnimator.GetActionFrameCount(customAnimator.Action, customAnimator.Direction) - 1;
        customAnimator.UpdateSprite(false);
        customAnimator.IsPlaying = true;
    }

    /// <summary>
    /// Completes hiding. The reverse playback is turned off, the flashlight is hidden, and the
    /// spot's own ManagedInteractable is added to the nearby list so pressing interact targets it
    /// for unhiding.
    /// </summary>
    public void EndHiding()
    {
        ClearVelocity();
        HideState = HideState.Hidden;
        HidingSpot.UpdateInteractionIcon();
        GetCustomAnimator.PlayInReverse = false;
        m_flashlight.SetActive(false);

        ManagedInteractable manInt = HidingSpot.GetComponent<ManagedInteractable>();
        if (manInt != null) NearbyInteractables.Add(manInt);
    }

    //HideState
    public void UnHide()
    {
        // Unhiding runs only from the Hidden state and only for an InteractableHidingSpot. It is
        // refused while the spot's special animation or event is still running.
        var baseInteractable = HidingSpot;
        if (baseInteractable is InteractableHidingSpot hideSpot && HideState == HideState.Hidden)
        {
            if ((hideSpot.HasSpecialAnimation && hideSpot.SpecialAnimation.IsPlaying) || hideSpot.IsEventRunning)
                return;

            // A held breath or inhale in progress is released before leaving.
            if (SingletonMB<BreathingSystem>.Instance != null)
            {
                if (SingletonMB<BreathingSystem>.Instance.isHoldingBreath || SingletonMB<BreathingSystem>.Instance.isInInhaleSequence)
                {
                    BreathingSystem.OnReleaseBreath?.Invoke();
                }
            }

            // Snaps the visible room's tracker to the exit point and turns off hiding-camera
            // panning.
            if (SingletonMB<LocationManager>.Instance.VisibleRoom)
            {
                SingletonMB<LocationManager>.Instance.VisibleRoom.Tracker.SnapTo(hideSpot.ExitPoint.position, 0.4f);

                OswaldController oc = SingletonMB<PlayerController>.Instance as OswaldController;
                if (oc != null && oc.hidingCamController != null) oc.hidingCamController.DisablePanCamera();
            }

            hideSpot.ExitSFX?.PlayAudio();

            // Exiting blocks movement and interaction until one of the two completion paths below
            // resets the state.
            HideState = HideState.Exiting;

            // Spots with a special exit animation reset the state in a callback once the animation
            // and event end. The flashlight object and cones are restored to match the equipped
            // state.
            if (hideSpot.HasSpecialAnimation && hideSpot.SpecialAnimationType != InteractableHidingSpot.SpecialAnimType.EnterOnly)
            {
                if (hideSpot.SpecialAnimationType == InteractableHidingSpot.SpecialAnimType.Randomized)
                {
                    hideSpot.SpecialAnimation.PlayInReverse = true;
                    hideSpot.SpecialAnimation.PlayRandom();
                }
                else if (hideSpot.SpecialAnimationType == InteractableHidingSpot.SpecialAnimType.Events)
                    hideSpot.InvokeExitEvent();
                else
                {
                    hideSpot.SpecialAnimation.PlayInReverse = false;
                    hideSpot.SpecialAnimation.Play(hideSpot.ExitAnimString);
                }

                EasySingleton.GetInstance.InvokeDelayed(new WaitUntil(
                    () => !hideSpot.SpecialAnimation.IsPlaying && !hideSpot.IsEventRunning
                ), () => {
                    HidingSpot = null;
                    HideState = HideState.None;
                    NearbyInteractables.Clear();
                    ManagedInteractable.TestRange();
                    m_flashlight.SetActive(FlashtlightEquipped);
                    flashlightConesParent.SetActive(FlashtlightEquipped);
                });

                return;
            }

            // Plain exit plays only the last six frames of the stand-up animation. For example,
            // with 10 frames it starts at frame 4. OnActionOver's stand-up case then finishes the
            // exit.
            var hide = CorrectedAction(ANIM_STANDINGUP);

            SafeSetAction(hide);
            customAnimator.PlayInReverse = false;
            customAnimator.Frame = customAnimator.GetActionFrameCount(hide, customAnimator.Direction) - 6;
            customAnimator.UpdateSprite(true);
            customAnimator.IsPlaying = true;

            // Queues idle facing away from the spot: east when Oswald is to its right, west
            // otherwise.
            customAnimator.Enqueue(CorrectedAction(animStop), Position.x - HidingSpot.Position.x > 0.0f ? "E" : "W");
            NearbyInteractables.Clear();
        }
    }

    /// <summary>
    /// Shows the sprite and animator again, then plays the same six-frame stand-up exit as UnHide.
    /// </summary>
    private void ShowPlayerAfterHiding()
    {
        GetSpriteRenderer.enabled = true;
        GetCustomAnimator.enabled = true;

        var hide = CorrectedAction(ANIM_STANDINGUP);

        SafeSetAction(hide);
        customAnimator.PlayInReverse = false;
        customAnimator.Frame = customAnimator.GetActionFrameCount(hide, customAnimator.Direction) - 6;
        customAnimator.UpdateSprite(true);
        customAnimator.IsPlaying = true;

        customAnimator.Enqueue(CorrectedAction(animStop), Position.x - HidingSpot.Position.x > 0.0f ? "E" : "W");
        NearbyInteractables.Clear();
    }

    /// <summary>
    /// Returns to the category-adjusted idle.
    /// </summary>
    public void OnInteractionOver()
    {
        SafeSetAction(CorrectedAction(animStop));
    }

    #endregion

    #region Stumble
    /// <summary>
    /// Replaces the recovery timer, so the next trip lies down for this duration.
    /// </summary>
    public void SetTripDuration(float duration) => TripRecoverTimer = new Timer(duration);

    /// <summary>
    /// Handles a finished animation by its last '_' segment. For example,
    /// "withflashlightscared_run" becomes "run" and "default_usingflashlight" becomes
    /// "usingflashlight".
    /// </summary>
    public void OnActionOver(string action)
    {
        action = action.Split('_')[^1];
        switch (action)
        {
            case ANIM_RUNNING:
                // Each completed run cycle gets a stumble roll.
                OnChanceForStumble();
                break;
            case ANIM_INTERACTION:
                OnInteractionOver();
                break;
            case ANIM_TRIPANDFALL:
                // At the end of a fall, the trip holds on the previous frame with the animator
                // paused. Bonnie starts chasing if she is in the same room, not already chasing or
                // searching, chasing is allowed and god mode is off.
                if (TripState == TripStates.Stumbling)
                {
                    TripState = TripStates.Hold;
                    --customAnimator.Frame;
                    customAnimator.IsPlaying = false;

                    if (SingletonMB<BonnieController>.Instance && SingletonMB<BonnieController>.Instance.IsSameRoom && !SingletonMB<BonnieController>.Instance.IsChasingMode && !SingletonMB<BonnieController>.Instance.IsSearchingMode && CanBeChased && !GameManager.IsGodeMode)
                        SingletonMB<BonnieController>.Instance.SetState(BonnieState.Chasing, true);

                    // When the recovery timer finishes, a trip still in Hold resumes the animator,
                    // which moves on to the stand-up queued by DoStumble. A trip already changed
                    // by StandUp or another path is left alone.
                    TripRecoverTimer.ResetAndSimulateRun();
                    this.InvokeDelayed(new WaitUntil(() => !TripRecoverTimer.isRunning), () =>
                    {
                        if (TripState == TripStates.Hold)
                        {
                            TripState = TripStates.StandingUp;
                            customAnimator.ResetElapsedTime();
                            customAnimator.IsPlaying = true;
                            TripRecoverTimer = new Timer(0f);
                        }
                    });
                }
                break;
            // Finishing stand-up always returns control. After a trip it restores the fallback
            // controller's move input and run state unless a text box is in view, then ends the
            // trip.
            case ANIM_STANDINGUP:
                (SingletonMB<PlayerController>.Instance as OswaldController).SetProcess(true);
                if (IsStumbling)
                {
                    if (SingletonMB<PlayerController>.Instance is OswaldController oswaldController && oswaldController != null)
                    {
                        if (SingletonMB<TextBox>.Instance && !SingletonMB<TextBox>.Instance.IsInView)
                        {
                            oswaldController.MoveInput = new AbsoluteDirection(SingletonMB<OswaldControllerFallback>.Instance.MoveInput);
                            IsRunning = SingletonMB<OswaldControllerFallback>.Instance.PlayerRun;
                        }
                    }
                    TripState = TripStates.None;
                }

                // Completes a plain hiding exit: collider and physics come back, the spot is
                // forgotten, proximity is retested and the flashlight object matches the equipped
                // state.
                if (HideState.Equals(HideState.Exiting))
                {
                    (SingletonMB<PlayerController>.Instance as OswaldController).SetProcess(true);
                    GetCollider.enabled = true;
                    GetRigidbody.isKinematic = false;
                    HidingSpot = null;
                    HideState = HideState.None;
                    NearbyInteractables.Clear();
                    ManagedInteractable.TestRange();
                    m_flashlight.SetActive(FlashtlightEquipped);
                }
                break;
            // The equip and unequip animation ends the flashlight transition and restores control
            // and idle.
            case ANIM_EQUIP_FLASHLIGHT:
                FlashlightTransitionDone();
                (SingletonMB<PlayerController>.Instance as OswaldController).SetProcess(true);
                Stop(false);
                SafeSetAction(CorrectedAction(animStop));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// True only while an equip or unequip animation is in progress.
    /// </summary>
    public bool IsOnFlashlightTransition => CurrentFlaslightState == FlashlightState.Equipping || CurrentFlaslightState == FlashlightState.Unequipping;

    /// <summary>
    /// Forces the flashlight off without any animation. Disable events are enabled on its
    /// AutoOnDisableEvent first, and then the low-battery callback fires.
    /// </summary>
    public void Forced_FlashlightLowBatteryState()
    {
        CurrentFlaslightState = FlashlightState.Unequipped;

        AutoOnDisableEvent ss = m_flashlight.GetComponent<AutoOnDisableEvent>();
        if (ss != null) ss.SetDisableEvent(true);

        m_flashlight?.SetActive(CurrentFlaslightState == FlashlightState.Equipped);
        if (m_flashlightManager.Light2DComponent != null)
        {
            m_flashlightManager.Light2DComponent.enabled = CurrentFlaslightState == FlashlightState.Equipped;
        }
        m_flashlightManager.OnFlashlightLow?.Invoke();
    }

    /// <summary>
    /// Object and light are on only in the Equipping state. Any other state, including Equipped,
    /// turns them off and calls TurnOff.
    /// </summary>
    public void SetFlashlightState()
    {
        m_flashlight?.SetActive(CurrentFlaslightState == FlashlightState.Equipping);
        if (m_flashlightManager.Light2DComponent != null)
        {
            m_flashlightManager.Light2DComponent.enabled = CurrentFlaslightState == FlashlightState.Equipping;
        }

        if (CurrentFlaslightState == FlashlightState.Equipping)
        {
            m_flashlightManager.TurnOn();
        }
        else
        {
            m_flashlightManager.TurnOff();
        }
    }
    /// <summary>
    /// Settles a transition state into its end state. Equipped and Unequipped are left unchanged.
    /// </summary>
    public void FlashlightTransitionDone()
    {
        switch (CurrentFlaslightState)
        {
            case FlashlightState.Equipping:
                CurrentFlaslightState = FlashlightState.Equipped;

                break;
            case FlashlightState.Unequipping:
                CurrentFlaslightState = FlashlightState.Unequipped;
                break;
        }
    }

    /// <summary>
    /// Toggles to the opposite of the equipped state.
    /// </summary>
    public void ToggleFlashlight() => ToggleFlashlight(!FlashtlightEquipped);

    public void ToggleFlashlight(bool value)
    {
        // Refused while hiding, cooling down, tripping, already in a transition or carrying the
        // ladder. The value argument is not consulted beyond this point; the branch follows the
        // current state.
        if (IsHiding || EquipCooldown.isRunning || IsStumbling || IsOnFlashlightTransition || IsCarryingLadder)
            return;

        // Restarts the equip cooldown, so another toggle within the cooldown is refused.
        EquipCooldown.Reset();
        EquipCooldown.Run();
        if (FlashtlightEquipped)
        {
            // Unequipping stops movement, disables control and plays the use animation.
            // OnActionOver's "usingflashlight" case then settles the state and restores control.
            Stop(false);
            CurrentFlaslightState = FlashlightState.Unequipping;
            (SingletonMB<PlayerController>.Instance as OswaldController).SetProcess(false);
            SafeSetAction("default_usingflashlight");
            if (SingletonMB<NoiseSystem>.Instance) SingletonMB<NoiseSystem>.Instance.AddNoise(NoiseType.UsingAnObject);
        }
        else if (SingletonMB<BatterySystem>.Instance.HasBattery || LocationManager.LoadedNightConfig.playerSettings.UnlimitedBattery)
        {
            // Equipping needs a battery or unlimited battery in the night settings. Each
            // successful equip adds one to the saved use count.
            Stop(false);
            CurrentFlaslightState = FlashlightState.Equipping;
            GameSave.Current.FlashLightUseCount++;
            (SingletonMB<PlayerController>.Instance as OswaldController).SetProcess(false);
            SafeSetAction("default_usingflashlight");
            if (SingletonMB<NoiseSystem>.Instance) SingletonMB<NoiseSystem>.Instance.AddNoise(NoiseType.UsingAnObject);
        }
    }

    /// <summary>
    /// With no battery, plays the equip animation as an attempt. It sets the flicker cooldown flag
    /// and fires the no-battery flicker event one second later.
    /// </summary>
    public void NoBatteryFlashlightFlicker()
    {
        FlashlightSystem.NoBatteryFlickerIsCoolingDown = true;
        CurrentFlaslightState = FlashlightState.Equipping;
        (SingletonMB<PlayerController>.Instance as OswaldController).SetProcess(false);
        SafeSetAction("default_usingflashlight");
        if (SingletonMB<NoiseSystem>.Instance) SingletonMB<NoiseSystem>.Instance.AddNoise(NoiseType.UsingAnObject);
        this.InvokeDelayed(1f, () => SingletonMB<BatterySystem>.Instance.OnNoBatteryFlicker?.Invoke());

        StartCoroutine(FlashlightFlickerCooldown());
    }

    /// <summary>
    /// Polls every 0.5 seconds until FlashlightSystem.NoBatteryFlashlightDuration is reached, then
    /// force-disables the flashlight unless a transition is running. A duration of 2 takes four
    /// waits. It quits early when the flicker animation is paused.
    /// </summary>
    private IEnumerator DisableNoBatteryFlashlightFlicker()
    {
        var timer = 0f;
        var hasEnded = false;
        while (!FlashlightSystem.isNoBatteryFlickerAnimationPaused && !hasEnded)
        {
            if (timer < FlashlightSystem.NoBatteryFlashlightDuration)
            {
                yield return new WaitForSeconds(0.5f);
                timer += 0.5f;
            }
            else
            {
                hasEnded = true;

                if (!IsOnFlashlightTransition)
                    ForceDisableFlashlight();

                yield return null;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Each time the cooldown flag is set, waits the cooldown time and clears it. The loop never
    /// ends on its own.
    /// </summary>
    private IEnumerator FlashlightFlickerCooldown()
    {
        while (true)
        {
            if (FlashlightSystem.NoBatteryFlickerIsCoolingDown)
            {
                yield return new WaitForSeconds(FlashlightSystem.NoBatteryFlickerCooldownTime);
                FlashlightSystem.NoBatteryFlickerIsCoolingDown = false;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Unlike ToggleFlashlight, this skips the hiding, trip and ladder guards. It only avoids Stop
    /// while the door walk-in animation plays, so the walk is not interrupted.
    /// </summary>
    public void ForceDisableFlashlight()
    {
        if (GetCustomAnimator.Action != doorWalkAnimInfo.animString)
            Stop(false);

        EquipCooldown?.Reset();
        EquipCooldown?.Run();
        if (FlashtlightEquipped)
        {
            CurrentFlaslightState = FlashlightState.Unequipping;
            (SingletonMB<PlayerController>.Instance as OswaldController).SetProcess(false);
            SafeSetAction("default_usingflashlight");
            if (SingletonMB<NoiseSystem>.Instance)
                SingletonMB<NoiseSystem>.Instance.AddNoise(NoiseType.UsingAnObject);
        }
    }

    /// <summary>
    /// Second-roll threshold by attempt index. With only key 0, the clamp below always selects 30.
    /// </summary>
    private static readonly Dictionary<int, float> minPercentStumbleByAttempt = new()
    {
        { 0, 30f },
    };
    private static int[] minAttemptsRequiredForStumble => minPercentStumbleByAttempt.Keys.ToArray();
    private int attemptStumble = 0;

    /// <summary>
    /// Rolled when a run cycle ends, and skipped during scripted hide and door movement.
    /// </summary>
    public void OnChanceForStumble()
    {
        if (IsHideAutoMove || IsWalkingToDoorknob || IsWalkingIntoDoor) return;

        // Base chance comes from the night config, or 10 without one, plus the insanity offset. An
        // unlit room without the flashlight adds the configured increase, or 25 by default.
        float stumbleChance = LocationManager.LoadedNightConfig?.playerSettings.OswaldStumbleChance ?? 10f;
        stumbleChance += SingletonMB<BaseInsanitySystem>.Instance.addTrippingOffset;

        if (!SingletonMB<LocationManager>.Instance.IsCurrentRoomLit() && !FlashtlightEquipped)
            stumbleChance += LocationManager.LoadedNightConfig?.playerSettings.OswaldUnlitRoomStumbleChanceIncrease ?? 25f;

        // Two rolls on 1–100. With chance 35, a first roll of 20 passes, and a second roll of 12
        // is under 30, so Oswald trips. guaranteeTrip skips both rolls and is cleared by the trip.
        if (guaranteeTrip || UnityEngine.Random.Range(1f, 100f) <= stumbleChance)
        {
            ++attemptStumble;

            if (guaranteeTrip || UnityEngine.Random.Range(1f, 100f) < minPercentStumbleByAttempt[Mathf.Clamp(attemptStumble - 1, 0, minAttemptsRequiredForStumble.Length - 1)])
            {
                attemptStumble = 0;
                guaranteeTrip = false;
                DoStumble();
            }
        }
    }

    /// <summary>
    /// Puts Oswald straight into the lying pose, paused on the last fall frame in Hold. No recovery
    /// timer is started here, so StandUp or StraightStandUp must end it.
    /// </summary>
    public void LayDown()
    {
        TripState = TripStates.Hold;
        (SingletonMB<PlayerController>.Instance as OswaldController).SetProcess(false);
        Stop(false);
        ClearVelocity();
        SafeSetAction(CorrectedAction(ANIM_TRIPANDFALL));
        customAnimator.IsPlaying = false;
        customAnimator.Frame = customAnimator.GetActionFrameCount(customAnimator.Action, customAnimator.Direction) - 1;
        customAnimator.UpdateSprite(true);
    }

    /// <summary>
    /// No trip when something lies within 0.2 units ahead at 0.1 height in the facing direction,
    /// while carrying the ladder or when running is blocked.
    /// </summary>
    public void DoStumble()
    {
        if
            (Physics.Raycast(
                transform.position + new Vector3(0.0f, .1f, 0.0f),
                FacingDirection == AbsoluteDirectionEnum.West ? -transform.right : transform.right,
                .2f))
            return;

        if (IsCarryingLadder
            || !CanRun)
            return;

        // Reports the three trip achievements with a value of 1 each.
        AchievementHook.SetAchievementAcquired("Big Kid", 1);
        AchievementHook.SetAchievementAcquired("Toddler", 1);
        AchievementHook.SetAchievementAcquired("Baby", 1);

        SingletonMB<OswaldStumbleBeginListener>.Instance?.ReceiveEvent();

        TripState = TripStates.Stumbling;
        (SingletonMB<PlayerController>.Instance as OswaldController).SetProcess(false);
        Stop(false);
        ClearVelocity();
        SafeSetAction(CorrectedAction(ANIM_TRIPANDFALL));
        // Queues stand-up and idle behind the fall. The fall's end handler pauses on Hold until
        // the recovery timer lets the queue continue.
        customAnimator.Enqueue(CorrectedAction(ANIM_STANDINGUP), customAnimator.FacingDirection);
        customAnimator.Enqueue(CorrectedAction(animStop), customAnimator.FacingDirection);
    }

    public void ClearVelocity() => Velocity = Vector3.zero;

    /// <summary>
    /// Ends a trip at once by playing stand-up from frame 0, without taking control away from the
    /// player.
    /// </summary>
    public void StraightStandUp()
    {
        TripState = TripStates.StandingUp;
        TripRecoverTimer.Expire();
        customAnimator.IsPlaying = true;
        customAnimator.Frame = 0;
        customAnimator.ResetElapsedTime();
        SafeSetAction(CorrectedAction(ANIM_STANDINGUP));
        customAnimator.Enqueue(CorrectedAction(animStop), customAnimator.FacingDirection);
        customAnimator.UpdateSprite(true);
    }

    /// <summary>
    /// Takes control away and plays stand-up. A delay of 0 or more holds the first frame for that
    /// long before playing and queuing idle, so the default of 0 still goes through the delayed
    /// path. A negative delay plays at once.
    /// </summary>
    public void StandUp(float delay = 0f)
    {
        (SingletonMB<PlayerController>.Instance as OswaldController).SetProcess(false);
        TripState = TripStates.StandingUp;
        TripRecoverTimer.Expire();
        customAnimator.IsPlaying = true;
        ClearVelocity();
        if (delay >= 0f)
        {
            SafeSetAction(CorrectedAction(ANIM_STANDINGUP));
            customAnimator.Frame = 0;
            customAnimator.UpdateSprite(true);
            customAnimator.IsPlaying = false;
            this.InvokeDelayed(delay, () =>
            {
                customAnimator.ResetElapsedTime();
                customAnimator.IsPlaying = true;
                customAnimator.Enqueue(CorrectedAction(animStop), customAnimator.FacingDirection);
            });
        }
        else
        {
            SafeSetAction(CorrectedAction(ANIM_STANDINGUP));
            customAnimator.Enqueue(CorrectedAction(animStop), customAnimator.FacingDirection);
        }
    }

    /// <summary>
    /// Only resets the trip state. ResetStumbleState also gives control back.
    /// </summary>
    public void ClearStumbleState() => TripState = TripStates.None;

    public void ResetStumbleState()
    {
        TripState = TripStates.None;
        (SingletonMB<PlayerController>.Instance as OswaldController).SetProcess(true);
    }
    #endregion

    /// <summary>
    /// While hiding, every interaction goes to the hiding spot, which handles leaving it.
    /// </summary>
    public override bool InteractWith(IInteractable interactable)
    {
        if (IsHiding && HidingSpot)
        {
            HidingSpot.OnInteract(this);
            return true;
        }
        else
        {
            var aint = interactable as AdventureInteractable;
            // During a chase, interactables not marked as usable during a chase are refused, as is
            // the persistent noise source.
            if (aint && SingletonMB<BonnieController>.Instance && SingletonMB<BonnieController>.Instance.IsChasingMode
                && aint.HasComponent<ManagedInteractable>()
                && !aint.GetComponent<ManagedInteractable>().InteractableDuringChase)
                return false;

            if (aint && aint.Identifier == NoiseSystem.PersistentNoiseIdentifier)
                return false;

            if (base.InteractWith(interactable))
            {
                if (aint)
                {
                    // Movement stops when the current interaction has dialogue lines. Oswald then
                    // turns toward the target by the sign of the x offset, and keeps his facing
                    // when x is equal.
                    var interaction = aint.GetCurrentInteraction;
                    if (interaction != null && interaction.Dialogue != null && interaction.Dialogue.Count > 0)
                        Stop();
                }
                var dir = interactable.Position - Position;
                if (dir.x != 0f)
                    SetFacingDirection(new AbsoluteDirection(dir.x));

                return true;
            }
        }
        return false;
    }

    #region Object Interaction
    /// <summary>
    /// First step of a pickup. It stores the target and gives the pickup display the target's
    /// sprite when it has a renderer.
    /// </summary>
    public void SetObjectInteraction(AdventureInteractable interactable)
    {
        toBeInteracted = interactable;
        var interactedRenderer = toBeInteracted?.GetSpriteRenderer;
        if (interactedRenderer)
            m_pickupHandling.SetSprite(toBeInteracted.GetSpriteRenderer.sprite);
    }

    /// <summary>
    /// Second step: plays the interaction animation once and then returns to idle.
    /// </summary>
    public void PlayObjectInteraction()
    {
        PlayAnimationOnce(CorrectedAction(ANIM_INTERACTION), CorrectedAction(animStop));
    }

    /// <summary>
    /// Final step: performs the stored interaction, hides the target's sprite if its SpritePickup
    /// asks for that on pickup, and clears the stored target.
    /// </summary>
    public void ConsumeObjectInteraction()
    {
        if (toBeInteracted != null)
            InteractWith(toBeInteracted);

        if (toBeInteracted != null)
        {
            var spritePickup = toBeInteracted.GetComponent<SpritePickup>();
            if (spritePickup != null && spritePickup.forceHideOnPickup && toBeInteracted.GetSpriteRenderer)
            {
                spritePickup.onPickup?.Invoke();
                toBeInteracted.GetSpriteRenderer.enabled = false;
            }
        }

        toBeInteracted = null;
    }

    /// <summary>
    /// Builds the animator action name. Ladder idle or walk override stop and move. With the
    /// flashlight equipped, the prefix is terrified during a chase, scared when scared, otherwise
    /// plain, and a trip drops the emotion. Without it, GetActionCategory's prefix is used when the
    /// animator has that action, falling back to "default_".
    /// </summary>
    public override string CorrectedAction(string newAction)
    {
        if (IsCarryingLadder)
        {
            if (newAction == animStop)
                return STANDALONE_ANIM_LADDER_IDLE;

            if (newAction == ANIM_RUNNING || newAction == animMoving)
                return STANDALONE_ANIM_LADDER_WALK;
        }

        if (FlashtlightEquipped)
        {
            if (SingletonMB<BonnieController>.Instance && SingletonMB<BonnieController>.Instance.IsChasingMode && !IsStumbling)
                return ACTION_CATEGORY_WITHFLASHLIGHT_TERRIFIED + "_" + newAction;

            if (IsOswaldScared && !IsStumbling)
                return ACTION_CATEGORY_WITHFLASHLIGHT_SCARED + "_" + newAction;

            return ACTION_CATEGORY_WITHFLASHLIGHT + "_" + newAction;
        }

        var categorizedAction = GetActionCategory + "_" + newAction;
        return GetCustomAnimator.HasAction(categorizedAction) ? categorizedAction : ACTION_CATEGORY_NORMAL + "_" + newAction;
    }

    /// <summary>
    /// Adds once per interactable and never the persistent noise source.
    /// </summary>
    public void InteractableInRange(ManagedInteractable interactable)
    {
        if (interactable.Reference.Identifier != NoiseSystem.PersistentNoiseIdentifier && !NearbyInteractables.Contains(interactable))
            NearbyInteractables.Add(interactable);
    }

    public void InteractableOutOfRange(ManagedInteractable interactable)
    {
        NearbyInteractables.Remove(interactable);
    }

    /// <summary>
    /// Static helper that empties the list on GameManager's Oswald.
    /// </summary>
    public static void CleanInteractables()
    {
        SingletonMB<GameManager>.Instance.Oswald.NearbyInteractables.Clear();
    }
    #endregion Object Interaction

    #region Unity Events
    /// <summary>
    /// Editor aid. Two blue lines run 5 units along the facing x, tilted by the sort config's
    /// z-per-x slope in both z directions, with a small sphere marking the position.
    /// </summary>
    protected void OnDrawGizmos()
    {
        var sortConfig = SingletonSO<SortLayerRangeConfig>.Instance;
        if (sortConfig != null)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawLine(Position, Position + (spriteRenderer.flipX ? Vector3.left : Vector3.right) * 5f + sortConfig.deltaZperX * 5f * Vector3.forward);
            Gizmos.DrawLine(Position, Position + (spriteRenderer.flipX ? Vector3.left : Vector3.right) * 5f + sortConfig.deltaZperX * 5f * Vector3.back);
        }

        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(Position, 0.05f);
    }

    /// <summary>
    /// Saves the animator's facing with GameManager when disabled.
    /// </summary>
    protected override void OnDisable()
    {
        Log.Message("[Oswald] Disabled");
        base.OnDisable();
        SingletonMB<GameManager>.Instance?.CachedDirection(customAnimator);
    }

    /// <summary>
    /// Re-enabling cancels any trip in progress with its animation and restores input from the
    /// fallback controller. Trails are stopped, and a half-done flashlight transition is settled
    /// with control returned.
    /// </summary>
    protected override void OnEnable()
    {
        Log.Message("[Oswald] Enabled");
        base.OnEnable();

        if (IsStumbling)
        {
            TripState = TripStates.None;
            customAnimator.Action = CorrectedAction(StopAnimName);
            (SingletonMB<PlayerController>.Instance as OswaldController).SetProcess(true);
            (SingletonMB<PlayerController>.Instance as OswaldController).MoveInput = new AbsoluteDirection(SingletonMB<OswaldControllerFallback>.Instance.MoveInput);
            IsRunning = SingletonMB<OswaldControllerFallback>.Instance.PlayerRun;
        }

        runTrails.Stop();

        if (IsOnFlashlightTransition)
        {
            (SingletonMB<PlayerController>.Instance as OswaldController).SetProcess(true);
            FlashlightTransitionDone();
        }
    }

    /// <summary>
    /// Adds noise of 8.333333 times the footstep multiplier times delta. A delta of 0.12 with a
    /// multiplier of 1 adds about 1.
    /// </summary>
    public void FootstepNoise(float delta)
    {
        SingletonMB<NoiseSystem>.Instance.AddNoise(8.333333f * m_footstepNoise * delta);
    }
    #endregion Unity Events

    /// <summary>
    /// Pose prefabs and their lazily created instances, used by the PlaceDoorOpen methods.
    /// </summary>
    [SerializeField] private GameObject PoseDoorOpenEPrefab;
    GameObject PoseDoorOpenEInst;

    [SerializeField] private GameObject PoseDoorOpenWPrefab;
    GameObject PoseDoorOpenWInst;

    [SerializeField] private GameObject PoseDoorOpenNPrefab;
    GameObject PoseDoorOpenNInst;

    /// <summary>
    /// Target stored between SetObjectInteraction and ConsumeObjectInteraction.
    /// </summary>
    private AdventureInteractable toBeInteracted;

    #region Door Animation
    /// <summary>
    /// Checked by the south-door branch in Update and cleared when FadeOutOswaldSprite finishes.
    /// </summary>
    private Coroutine FadeCo;

    /// <summary>
    /// Forwarders for animation-timed door events. Each does nothing when there is no target door.
    /// </summary>
    public void OpenDoor() => TargetInteractableDoor?.OpenDoor();
    public void OnTurningDoorKnobStart() => TargetInteractableDoor?.OnDoorKnobTurnStartEvent?.Invoke();
    public void OnTurningDoorKnockingStart() => TargetInteractableDoor?.OnDoorKnockStartEvent?.Invoke();

    /// <summary>
    /// Fires the open-start event, then plays the door's opening animation.
    /// </summary>
    public void OnOpeningGlassDoor()
    {
        TargetInteractableDoor?.OnDoorOpenStartEvent?.Invoke();
        TargetInteractableDoor.PlayDoorOpenAnimation(false);
    }

    /// <summary>
    /// End of the glass-door animation. If the room change is allowed, Oswald walks through, and
    /// after the enter delay (0 for doors without animation) the room changes and control returns
    /// unless Oswald has been captured.
    /// </summary>
    public void OnEnteringGlassDoor()
    {
        TargetInteractableDoor?.OnDoorCloseEndEvent?.Invoke();
        if (TargetInteractableDoor.IsChangeRoomConditionFulfilled())
        {
            StopNavMesh();
            IsWalkingIntoDoor = true;

            doorWalkAnimInfo = GetDoorWalkInAnim(TargetInteractableDoor.enterAnimFacing);
            GetCustomAnimator.SetAction(doorWalkAnimInfo.animString);
            SetFacingDirection(new AbsoluteDirection(TargetInteractableDoor.enterAnimFacing.ToString()));

            var doorEnterDelay = TargetInteractableDoor.NoDoorAnim ? 0f : TargetInteractableDoor.DoorEnterDelay;

            this.InvokeDelayed(doorEnterDelay, () =>
            {
                if (GameManager.IsOswaldCaptured)
                    return;
                GetRigidbody.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;
                GetRigidbody.isKinematic = false;
                IsWalkingIntoDoor = false;
                IsTurningKnob = false;
                TargetInteractableDoor.ChangeToNextRoom();
                (SingletonMB<PlayerController>.Instance as OswaldController).SetProcess(true);
            });
            return;
        }
        else
        {
            // If not allowed, the door runs its own interaction. It is released 0.1 seconds later
            // through a captured reference, so a retarget in between does not release the wrong
            // door.
            IsTurningKnob = false;
            StopNavMesh();
            TargetInteractableDoor.StartInteraction();
            var targetDoor = TargetInteractableDoor;
            EasySingleton.GetInstance.InvokeDelayed(0.1f, () =>
            {
                if (targetDoor)
                    targetDoor.isInUse = false;
            });
        }
        // Reached only without a room change. It restores the flashlight to match the equipped
        // state.
        SingletonMB<GameManager>.Instance.Oswald.Flashlight.SetActive(SingletonMB<GameManager>.Instance.Oswald.FlashtlightEquipped);
    }

    /// <summary>
    /// Knock and knob animations end the same way after firing their own end events.
    /// </summary>
    public void OnTurningDoorKnockingEnd()
    {
        TargetInteractableDoor?.OnDoorKnockEndEvent?.Invoke();
        OnDoorHandInteractionDone();
    }
    public void OnTurningDoorknobDone()
    {
        TargetInteractableDoor?.OnDoorKnobTurnEndEvent?.Invoke();
        OnDoorHandInteractionDone();
    }

    /// <summary>
    /// A locked door fires its locked event, marks the minimap icon locked, releases the door and
    /// returns control with the flashlight restored.
    /// </summary>
    private void OnDoorHandInteractionDone()
    {
        if (TargetInteractableDoor.IsLocked)
        {
            IsTurningKnob = false;
            TargetInteractableDoor.LockedEvent?.Invoke();
            MinimapIconManager.UpdateDoorLockState(TargetInteractableDoor, true);
            TargetInteractableDoor.isInUse = false;
            StopNavMesh();
            (SingletonMB<PlayerController>.Instance as OswaldController).SetProcess(true);
            SingletonMB<GameManager>.Instance.Oswald.Flashlight.SetActive(SingletonMB<GameManager>.Instance.Oswald.FlashtlightEquipped);
        }
        else
        {
            if (TargetInteractableDoor.IsChangeRoomConditionFulfilled())
            {
                // An explicit end-event door plays its own open animation instead of the scripted
                // walk-in.
                if (TargetInteractableDoor.HasComponent<OswaldDoorExplicitAnimationEndEvent>())
                {
                    IsTurningKnob = false;
                    IsWalkingToDoorknob = false;
                    IsWalkingIntoDoor = false;
                    Stop();
                    StopNavMesh();
                    (SingletonMB<PlayerController>.Instance as OswaldController)?.SetProcess(true);

                    TargetInteractableDoor.PlayDoorOpenAnimation(false, false);
                }
                else
                {
                    // Otherwise the door opens and Oswald walks in along the facing's direction.
                    // After the enter delay the room changes, unless Oswald was captured in
                    // between.
                    StopNavMesh();
                    IsWalkingIntoDoor = true;

                    doorWalkAnimInfo = GetDoorWalkInAnim(TargetInteractableDoor.enterAnimFacing);
                    GetCustomAnimator.SetAction(doorWalkAnimInfo.animString);

                    TargetInteractableDoor.PlayDoorOpenAnimation(false);

                    var doorEnterDelay = TargetInteractableDoor.NoDoorAnim ? 0f : TargetInteractableDoor.DoorEnterDelay;

                    this.InvokeDelayed(doorEnterDelay, () =>
                    {
                        if (GameManager.IsOswaldCaptured)
                            return;
                        GetRigidbody.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;
                        GetRigidbody.isKinematic = false;
                        IsWalkingIntoDoor = false;
                        IsTurningKnob = false;
                        TargetInteractableDoor.ChangeToNextRoom();
                        (SingletonMB<PlayerController>.Instance as OswaldController).SetProcess(true);
                    });
                }

                // Resets the wall check before returning on every room-change path.
                _WallCheck.ResetToDefault();
                return;
            }
            else
            {
                // Room change not allowed: same handling as the glass-door case.
                IsTurningKnob = false;
                StopNavMesh();
                TargetInteractableDoor.StartInteraction();
                var targetDoor = TargetInteractableDoor;
                EasySingleton.GetInstance.InvokeDelayed(0.1f, () =>
                {
                    if (targetDoor)
                        targetDoor.isInUse = false;
                });
            }

            SingletonMB<GameManager>.Instance.Oswald.Flashlight.SetActive(SingletonMB<GameManager>.Instance.Oswald.FlashtlightEquipped);

            if (usingSouthDoor)
                usingSouthDoor = false;
        }
    }

    /// <summary>
    /// Cancels every automated movement flag and the agent. Unlike DebugStopAutoMove, it does not
    /// return control.
    /// </summary>
    public void StopAutoMove()
    {
        IsHideAutoMove = false;
        IsWalkingToDoorknob = false;
        IsTurningKnob = false;
        IsWalkingIntoDoor = false;
        StopNavMesh();
    }
    #endregion Door Animation

    #region  FadeOut
    /// <summary>
    /// During a chase, before the "OswaldTag" interaction, Oswald pushes doors with a sound if they
    /// are unlocked. Otherwise knob doors use the west or north knob transition, and glass doors
    /// use the open or locked transition. Unknown types fall back to the knob transition.
    /// </summary>
    private string GetDoorAnim(InteractableDoor door)
    {
        var isChasingMode = SingletonMB<BonnieController>.Instance.IsChasingMode;
        var result = STANDALONE_ANIM_DOORKNOB_TRANSITION_W;

        switch (door.enterAnimType)
        {
            case InteractableDoor.EnterAnimType.Doorknob:
            default:
                if (isChasingMode && !GameSave.Current.InteractedObjects.Contains("OswaldTag"))
                {
                    if (!door.IsLocked)
                        oswaldPushDoor?.PlayAudio();
                    result = STANDALONE_ANIM_PUSH_DOOR;
                }
                else
                {
                    result = STANDALONE_ANIM_DOORKNOB_TRANSITION_W;
                }
                break;
            case InteractableDoor.EnterAnimType.FacingUp:
                if (isChasingMode && !GameSave.Current.InteractedObjects.Contains("OswaldTag"))
                {
                    if (!door.IsLocked)
                        oswaldPushDoorN?.PlayAudio();
                    result = STANDALONE_ANIM_PUSH_DOOR_N;
                }
                else
                {
                    result = STANDALONE_ANIM_DOORKNOB_TRANSITION_N;
                }

                break;
            case InteractableDoor.EnterAnimType.SlidingGlass:
                if (isChasingMode && !GameSave.Current.InteractedObjects.Contains("OswaldTag"))
                {
                    if (!door.IsLocked)
                        oswaldPushDoor?.PlayAudio();
                    result = STANDALONE_ANIM_PUSH_DOOR;
                }
                else
                {
                    if (!door.IsLocked)
                        result = STANDALONE_ANIM_GLASSDOOR_TRANSITION;
                    else
                        result = STANDALONE_ANIM_GLASSDOOR_LOCKED_TRANSITION;
                }
                break;
        }

        return result;
    }

    /// <summary>
    /// Unlisted facings fall back to the east walk-in.
    /// </summary>
    private DoorWalkAnimInfo GetDoorWalkInAnim(InteractableDoor.EnterAnimFacing enterAnimFacing)
    {
        switch (enterAnimFacing)
        {
            case InteractableDoor.EnterAnimFacing.E:
                return walkAnimInfoE;
            case InteractableDoor.EnterAnimFacing.W:
                return walkAnimInfoW;
            case InteractableDoor.EnterAnimFacing.N:
                return walkAnimInfoN;
            case InteractableDoor.EnterAnimFacing.SE:
                return walkAnimInfoS_E;
            case InteractableDoor.EnterAnimFacing.SW:
                return walkAnimInfoS_W;
            default:
                return walkAnimInfoE;
        }
    }
    /// <summary>
    /// Lerps the sprite color over FadeLength seconds, sets the end color exactly once time runs
    /// out and clears FadeCo.
    /// </summary>
    private IEnumerator FadeOutOswaldSprite(Color StartColour, Color EndColour, float FadeLength)
    {
        var time = 0.0f;
        while (time < FadeLength)
        {
            spriteRenderer.color = Color.Lerp(StartColour, EndColour, time / FadeLength);
            time += Time.deltaTime;
            yield return null;
        }
        spriteRenderer.color = EndColour;

        FadeCo = null;
    }

    /// <summary>
    /// Changes only alpha and keeps the current RGB.
    /// </summary>
    private void SetOswaldAlpha(float Value)
    {
        spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, Value);
    }
    #endregion FadeOut

    #region AutoMove
    public void Reset()
    {
    }


    /// <summary>
    /// Resets the wall check when passing through a doorway.
    /// </summary>
    public void PlayerWalkingThroughDoor()
    {
        _WallCheck.ResetToDefault();
    }

    /// <summary>
    /// Turns the agent on if needed and gives it the destination. Own velocity is zeroed so the
    /// agent's velocity, copied in FixedUpdate, moves the character.
    /// </summary>
    public override void MoveTowardsPosition(Vector3 targetPos)
    {
        if (!navigationAgent.enabled)
            navigationAgent.enabled = true;

        navigationAgent.SetDestination(targetPos);
        Velocity = Vector3.zero;
    }

    /// <summary>
    /// Cycling the agent off and on drops any previous path before the hiding auto-move starts in
    /// Update.
    /// </summary>
    public void StartAutoMoveToHidingSpot(InteractableHidingSpot hidingSpot)
    {
        navigationAgent.enabled = false;
        navigationAgent.enabled = true;
        IsHideAutoMove = true;
        AutoMoveTargetHidingSpot = hidingSpot;
        HidingTargetPosition = hidingSpot.AnimStartPosition.position;
    }

    public void StartAutoMoveToDoorknob(InteractableDoor interactableDoor)
    {
        // Leaves a paused or "idle"-named action for the walk so the approach is animated.
        if (customAnimator.Action.Contains(ANIM_GETTING_CAUGHT))
        {
            customAnimator.Action = CorrectedAction(defaultWalk);
            customAnimator.IsPlaying = true;
        }

        navigationAgent.enabled = false;
        navigationAgent.enabled = true;

        IsWalkingToDoorknob = true;
        // The target is snapped to the nearest NavMesh point so the agent can reach it.
        FilteredDoorKnobPosition = NavMeshAIHelper.GrabNearestPosition(interactableDoor.DoorOpenAnimStartPosition.position);
        TargetInteractableDoor = interactableDoor;

        (SingletonMB<PlayerController>.Instance as OswaldController).SetProcess(false);
        (SingletonMB<PlayerController>.Instance as OswaldController).ClearMoveInput();
        (SingletonMB<PlayerController>.Instance as OswaldController).ClearMoveInput();
        ClearVelocity();

        // Faces the approach point for N doors, otherwise the door's named facing.
        if (interactableDoor.enterAnimFacing == InteractableDoor.EnterAnimFacing.N)
            PlayerCommands.FaceTowards(interactableDoor.DoorOpenAnimStartPosition);
        else
            PlayerCommands.FaceTowards(interactableDoor.enterAnimFacing.ToString());
    }
    public void StartAutoMoveToVent(VentInteractable ventInteractable)
    {
        navigationAgent.enabled = true;

        IsWalkingToVent = true;
        // Stores the vent point in the same field the door approach uses.
        FilteredDoorKnobPosition = NavMeshAIHelper.GrabNearestPosition(ventInteractable.startAndEndPoint.position);
        TargetInteractableVent = ventInteractable;

        (SingletonMB<PlayerController>.Instance as OswaldController).SetProcess(false);
        (SingletonMB<PlayerController>.Instance as OswaldController).ClearMoveInput();
        (SingletonMB<PlayerController>.Instance as OswaldController).ClearMoveInput();
        ClearVelocity();
    }

    /// <summary>
    /// Disabling the agent also ends its current path.
    /// </summary>
    public void StopNavMesh() => navigationAgent.enabled = false;

    /// <summary>
    /// Clears every auto-move flag and also returns control to the player.
    /// </summary>
    public void DebugStopAutoMove()
    {
        navigationAgent.enabled = false;
        IsHideAutoMove = false;
        IsWalkingToDoorknob = false;
        IsTurningKnob = false;
        IsWalkingIntoDoor = false;
        (SingletonMB<PlayerController>.Instance as OswaldController).SetProcess(true);
    }

    /// <summary>
    /// Creates the pose object once and then only moves it to Oswald's position.
    /// </summary>
    public void PlaceDoorOpenE()
    {
        if (PoseDoorOpenEInst == null)
            PoseDoorOpenEInst = Instantiate(PoseDoorOpenEPrefab);
        PoseDoorOpenEInst.transform.position = gameObject.transform.position;
    }

    public void PlaceDoorOpenW()
    {
        if (PoseDoorOpenWInst == null)
            PoseDoorOpenWInst = Instantiate(PoseDoorOpenWPrefab);
        PoseDoorOpenWInst.transform.position = gameObject.transform.position;
    }

    public void PlaceDoorOpenN()
    {
        if (PoseDoorOpenNInst == null)
            PoseDoorOpenNInst = Instantiate(PoseDoorOpenNPrefab);
        PoseDoorOpenNInst.transform.position = gameObject.transform.position;
    }

    /// <summary>
    /// Refused near any door. The ladder is placed ladderDropDistance ahead (x - 0.25 when facing
    /// west with the default) and 0.01 lower in z, and one ladder is removed from the save, which
    /// ends ladder mode.
    /// </summary>
    public void DropLadder()
    {
        if (InteractableDoor.isPlayerNearAnyDoor())
            return;

        if (IsCarryingLadder)
        {
            var pos = transform.position;
            pos.z -= .01f;
            pos.x += ladderDropDistance * new AbsoluteDirection(FacingDirection).GetVector.x;
            GameSave.Current.AddOwnedAmount(LADDER_ITEM_KEY, -1);
            Instantiate(LadderPrefab, pos, Quaternion.identity);
            dropLadderSFX.PlayAudio();
            Stop();
        }
    }

    /// <summary>
    /// Only stops movement.
    /// </summary>
    public void ActionToPlay(string anim)
    {
        Stop();
    }

    /// <summary>
    /// Returns control, stops without clearing input and sets idle.
    /// </summary>
    public void StopAnim()
    {
        (SingletonMB<PlayerController>.Instance as OswaldController).SetProcess(true);
        Stop(false);
        SafeSetAction(CorrectedAction(animStop));
    }
    #endregion AutoMove

    /// <summary>
    /// Animation name plus planar walk direction for entering a door.
    /// </summary>
    private struct DoorWalkAnimInfo
    {
        public string animString;
        public Vector2 walkDirection;

        public DoorWalkAnimInfo(string animString, Vector2 walkDirection)
        {
            this.animString = animString;
            this.walkDirection = walkDirection;
        }
    }

    /// <summary>
    /// Equipping and Unequipping last for the use animation. FlashlightTransitionDone moves them to
    /// Equipped or Unequipped.
    /// </summary>
    public enum FlashlightState
    {
        Unequipped = 0,
        Equipping = 1,
        Equipped = 2,
        Unequipping = 3,
    }

    /// <summary>
    /// A trip runs None, Stumbling, Hold (paused while the recovery timer runs), StandingUp, then
    /// back to None when stand-up ends.
    /// </summary>
    public enum TripStates
    {
        None = 0,
        Stumbling = 1,
        Hold = 2,
        StandingUp = 3,
    }
}
