/*
 * Manages a door the player can go through: it watches the player's proximity, decides when an
 * attempt to open it counts, and drives the door's sprite animator for opening, closing and
 * shaking. Update tracks the proximity trigger and keeps a shared count of doors in range, then
 * calls Interaction every frame. Interaction starts AttemptOpen when the player runs into the door
 * in a matching direction or holds interact. AttemptOpen either rejects the attempt (unusable or
 * locked), runs the base interaction at once (no door animation, carrying a ladder, or
 * do-not-open), or marks the door in use and schedules an auto-walk to the doorknob. Static state
 * shared by every door covers the global lock, the global cooldown duration and the proximity
 * count, and coroutine-held flags stop repeated input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LazyMagic.LazyClasses;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class InteractableDoor : InteractableCommon
{
    /// <summary>
    /// EnterBy holds one of these values. Only Proximity doors are subject to the early return in
    /// OnInteract, and ForceEnter switches to MethodCall for a single call.
    /// </summary>
    public enum EntryType
    {
        Proximity,
        Interaction,
        MethodCall
    }

    public enum EnterAnimType
    {
        Doorknob,
        SlidingGlass,
        FacingUp,
        PullCord,
        Curtain
    }

    /// <summary>
    /// DoesMovementMatch maps SE and SW both to South, so they behave the same when matching
    /// movement input.
    /// </summary>
    public enum EnterAnimFacing
    {
        N,
        E,
        W,
        SE,
        SW,
    }

    public UnityEvent OnAtticDoorEnter;

    #region STATIC
    /// <summary>
    /// Global lock shared by every door and ORed into IsLocked. AttemptOpen and
    /// IsChangeRoomConditionFulfilled read the per-door isLocked field instead, so this flag does
    /// not reach those checks.
    /// </summary>
    public static bool LockedAll = false;

    public static void LockAll()
    {
        LockedAll = true;
    }

    public static void UnlockAll()
    {
        LockedAll = false;
    }

    private static float _GLOBAL_DOOR_INTERACTION_DURATION = 1f;
    /// <summary>
    /// Setting this replaces cooldownTimer on every InteractableDoor found in
    /// AdventureInteractable.adventureInteractables before the value is stored. Doors whose Start
    /// runs later read the stored value there, and doors outside that list keep their old timer.
    /// </summary>
    public static float GLOBAL_DOOR_INTERACTION_DURATION
    {
        get => _GLOBAL_DOOR_INTERACTION_DURATION;
        set
        {
            foreach (var i in AdventureInteractable.adventureInteractables)
            {
                if (i is InteractableDoor d)
                {
                    d.cooldownTimer = new Timer(value, 1f, false);
                }
            }

            _GLOBAL_DOOR_INTERACTION_DURATION = value;
        }
    }

    /// <summary>
    /// Shared by every door, and each listener receives the door that raised it.
    /// OnEnterDoorProximity fires on every frame the player stays in the trigger, not only on
    /// entry.
    /// </summary>
    public static UnityEvent<InteractableDoor> OnTryUseUnusableDoor = new UnityEvent<InteractableDoor>();
    public static UnityEvent<InteractableDoor> OnEnterDoorProximity= new UnityEvent<InteractableDoor>();
    #endregion

    #region Serialized for Proximity Doors
    [SerializeField] private bool playSounds = true;
    #endregion

    #region Editor
    public bool IsDoneTesting;

    public bool isBonnieComing = false;

    [SerializeField] private bool revalidate;
    #endregion

    #region Serialized
    /// <summary>
    /// South doors look up a ChicaEnterSouth child, block press input during the scene fade-in, are
    /// never shaken, and play sounds on AttemptOpen's immediate-interaction path.
    /// </summary>
    [SerializeField] private bool isSouthDoor;

    public string ConnectedRoom;

    [SerializeField] private bool isLocked;

    [SerializeField] private bool doNotTryToOpen;

    [SerializeField] private bool isUnusable;

    [SerializeField] private bool bonnieProximityEndGame;

    public UnityEvent OnDoorExitEvent;
    public UnityEvent LockedEvent;
    public UnityEvent OnDoorUsedByAnimatronicEvent;
    public UnityEvent OnDoorKnobTurnStartEvent;
    public UnityEvent OnDoorKnobTurnEndEvent;
    public UnityEvent OnDoorKnockStartEvent;
    public UnityEvent OnDoorKnockEndEvent;
    public UnityEvent OnDoorOpenStartEvent;
    public UnityEvent OnDoorOpenEndEvent;
    public UnityEvent OnDoorCloseStartEvent;
    public UnityEvent OnDoorCloseEndEvent;
    public UnityEvent OnDoorShake;
    public UnityEvent OnDoorInterval;
    public UnityEvent OnBonnieEnterEvent;
    public UnityEvent OnBonnieCloseEvent;

    /// <summary>
    /// Per-door flag, so numDoorsPlayerInRange is changed only on in/out transitions and each
    /// increment has a matching decrement.
    /// </summary>
    private bool isPlayerInRange;

    #endregion
    
    #region Private
    private Coroutine _shakingDoor;

    private Vector3 _initialDoorPos;
    #endregion

    #region Public
    public int ConnectionIndex;

    public EntryType EnterBy;

    #endregion

    #region Properties
    public bool IsLocked => isLocked || LockedAll;
    public bool IsUnusable => isUnusable;
    public bool BonnieProximityEndGame => bonnieProximityEndGame;

    public void Lock() => isLocked = true;
    public void Unlock() => isLocked = false;
    public void DoNotTryToOpen(bool val) => doNotTryToOpen = val;
    #endregion

    #region Serialized for Interaction Doors
    [SerializeField] private AbsoluteDirectionEnum[] entryDirections;

    [SerializeField] private bool dontTeleportPlayer;

    [SerializeField] private Transform exitPointTransform;

    [SerializeField] private AbsoluteDirectionEnum exitDirection;
    #endregion

    #region Properties for Interaction Doors
    public bool EnterByProximity { get { return EnterBy.Equals(EntryType.Proximity); } }
    public bool EnterByInteraction { get { return EnterBy.Equals(EntryType.Interaction); } }
    public bool EnterByMethodCalls { get { return EnterBy.Equals(EntryType.MethodCall); } }

    /// <summary>
    /// ORs every configured direction into one flag value. An empty array yields None, and the
    /// array must not be null because foreach would throw.
    /// </summary>
    public AbsoluteDirectionEnum EntryDirection
    {
        get
        {
            var dir = AbsoluteDirectionEnum.None;

            foreach (AbsoluteDirectionEnum d in entryDirections)
            {
                dir |= d;
            }

            return dir;
        }
    }

    public Transform ExitPointTransform { get { return exitPointTransform; } }
    public AbsoluteDirectionEnum ExitDirection { get { return exitDirection; } }

        public void PlaySounds(bool val) => playSounds = val;
    #endregion

    #region Methods for Interaction Doors
    private InteractableDoor copyDoorInfo;
    #endregion

    #region Serialized for Animating Doors
    public EnterAnimType enterAnimType;
    public Transform DoorOpenAnimStartPosition;
    public bool NoDoorAnim;
    #endregion

    #region Serialized for Freddy Doors
    [SerializeField] private Transform FreddyPeek;
    #endregion

    #region Serialized
    public string MinimapExploredID;
    #endregion

    #region Private
    private BonnieEnter bonnieEnterAnim;
    private ChicaEnterSouth chicaEnterSouthAnim;
    public EnterAnimFacing enterAnimFacing = EnterAnimFacing.E;
    #endregion

    #region Methods
    public Transform getFreddyTransform() => FreddyPeek;
    public void SetFreddyEnabled(bool flag) => FreddyPeek.gameObject.SetActive(flag);
    public bool IsSouthDoor() => isSouthDoor;

    #endregion

    #region Public
    public float DoorEnterDelay = 0.25f;

    /// <summary>
    /// Built in Start and rebuilt by the GLOBAL_DOOR_INTERACTION_DURATION setter. While it runs,
    /// OnInteract ignores Proximity doors. AttemptOpen resets it on every branch except the
    /// shake-cooldown return.
    /// </summary>
    private Timer cooldownTimer;
    /// <summary>
    /// Set by AttemptOpen's final branch, which makes Interaction ignore this door. AttemptOpen's
    /// rejecting and immediate branches clear it.
    /// </summary>
    public bool isInUse;

    public bool DontTeleportPlayer;
    #endregion

    #region Private
    [SerializeField] private bool DontOverride;

    /// <summary>
    /// Cleared for the length of a DoorInteractCooldown. While false, Interaction ignores input.
    /// </summary>
    private bool _AllowPressInteract = true;
    /// <summary>
    /// Toggled only by TextWarningCooldown.
    /// </summary>
    private bool _AllowWarning = true;
    #endregion

    #region Methods
    /// <summary>
    /// The component is enabled only when a proximity trigger exists, because Update and
    /// Interaction dereference it without checking. A BonnieEnter child is kept only when its
    /// IsChecked is set. If this door is Bonnie's warp exit, Bonnie is forced through it as soon as
    /// the door starts.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        enabled = proximityTrigger != null;
        cooldownTimer = new Timer(GLOBAL_DOOR_INTERACTION_DURATION, 1f, false);
        bonnieEnterAnim = transform.GetComponentInChildren<BonnieEnter>();
        if (bonnieEnterAnim && !bonnieEnterAnim.IsChecked) bonnieEnterAnim = null;
        if (isSouthDoor) chicaEnterSouthAnim = transform.GetComponentInChildren<ChicaEnterSouth>();
        if (SingletonMB<DoorPersistenceManager>.Instance?.IsBonnieWarpExit(this) ?? false) SingletonMB<BonnieController>.Instance?.ForceUseDoor();

        // Blocks press input for the scene fade-in time on south doors. This coroutine is not
        // stored in _Cooldown, so Interaction cannot stop it.
        if (isSouthDoor)
        {
            StartCoroutine(DoorInteractCooldown(SingletonMB<SceneFader>.Instance.GetFadeInAnimationTime));
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Runs after base.OnEnable, so any interactionRange the base assigned is overwritten with
        // zero. Door input is driven by the proximity trigger in Interaction.
        interactionRange = 0;
    }

    /// <summary>
    /// Goes through Oswald's InteractWith rather than calling OnInteract directly. It does nothing
    /// when GameManager or Oswald is missing.
    /// </summary>
    public void Enter()
    {
        if (SingletonMB<GameManager>.Instance && SingletonMB<GameManager>.Instance.Oswald)
            SingletonMB<GameManager>.Instance.Oswald.InteractWith(this);
    }

    /// <summary>
    /// Temporarily reports MethodCall so the Proximity-only guard in OnInteract is skipped if
    /// Oswald.InteractWith reaches it during Enter. The saved mode is restored afterwards.
    /// </summary>
    public void ForceEnter()
    {
        EntryType entrySave = EnterBy;
        EnterBy = EntryType.MethodCall;
        Enter();
        EnterBy = entrySave;
    }

    /// <summary>
    /// Proximity doors return early while the cooldown runs or when the sender is an AdventurePC.
    /// For example, with EnterBy = Proximity and cooldownTimer running, nothing happens, whereas
    /// Interaction and MethodCall doors always continue.
    /// </summary>
    public override void OnInteract(Component sender)
    {
        if (!EnterByInteraction && !EnterByMethodCalls && (cooldownTimer.isRunning || sender is AdventurePC))
            return;
        
        // The connection index and traverse type are stored before base.OnInteract runs, so they
        // are already set for whatever the base interaction triggers.
        if (SingletonMB<LocationManager>.Instance)
        {
            SingletonMB<LocationManager>.Instance.SetDoorConnectionID(ConnectionIndex);
            SingletonMB<LocationManager>.Instance.traverseType = LocationManager.TraverseType.Door;
        }

        // This path passes false, while AttemptOpen's rejecting branches pass true.
        MinimapIconManager.UpdateDoorLockState(this, false);

        base.OnInteract(sender);

        // With sounds off, the method also returns before the fake-Bonnie spawn below.
        if (!playSounds) return;

        // Sounds play at exitPointTransform, so that transform must be assigned whenever
        // playSounds is on. Nothing plays in chase mode or for sliding-glass doors.
        if (!SingletonMB<BonnieController>.Instance.IsChasingMode && enterAnimType != EnterAnimType.SlidingGlass &&
            SoundDatabaseDataScript.TryGetAudioByType(AudioDatabaseType.Environment, "Door Open",
                out AudioClip clip))
        {
            DirectionalAudioSystem.TryCreateSound(exitPointTransform.position, clip, SND_ATTR.ATTR_GLOBAL);
        }
        else if (!SingletonMB<BonnieController>.Instance.IsChasingMode && enterAnimType != EnterAnimType.SlidingGlass &&
                 SoundDatabaseDataScript.TryGetAudioByType(AudioDatabaseType.Environment, "Door Lock",
                     out AudioClip clipLock) && IsLocked)
            DirectionalAudioSystem.TryCreateSound(exitPointTransform.position, clipLock, SND_ATTR.ATTR_GLOBAL);

        SingletonMB<BaseInsanitySystem>.Instance.TrySpawnFakeBonnie();
    }

    /// <summary>
    /// Static count shared by all doors and read by isPlayerNearAnyDoor. Update and OnDestroy
    /// change it only through isPlayerInRange, which keeps the two balanced.
    /// </summary>
    private static int numDoorsPlayerInRange = 0;
    /// <summary>
    /// World-unit limits used by DoesMovementMatch: a depth band of 0.8 and a horizontal half-width
    /// of 0.4 around the door's reference point.
    /// </summary>
    static float horizontalDoorMaxDistance_Z = 0.8f;
    static float horizontalDoorMaxDistance_X = 0.4f;

    /// <summary>
    /// The whole update is skipped during a scene load, when there is no AdventurePC, or when
    /// Oswald is captured and also stumbling during a flashlight transition. While skipped, the
    /// range flag and counter stay frozen.
    /// </summary>
    protected virtual void Update()
    {
        if ((SingletonMB<SceneFader>.Instance && SingletonMB<SceneFader>.Instance.LoadingScene)||
            !AdventurePC.Instance || (GameManager.IsOswaldCaptured && SingletonMB<GameManager>.Instance.Oswald.IsStumbling&& SingletonMB<GameManager>.Instance.Oswald.IsOnFlashlightTransition))
            return;

        if (this.proximityTrigger.IsInTrigger)
        {
            if (!isPlayerInRange)
            {
                isPlayerInRange = true;
                numDoorsPlayerInRange++;
            }
            OnEnterDoorProximity?.Invoke(this);
        }
        else
        {
            if (isPlayerInRange)
            {
                isPlayerInRange = false;
                numDoorsPlayerInRange--;
            }
        }

        // Called every frame whether or not the player is in range. Interaction repeats the
        // trigger check itself.
        this.Interaction();        
    }

    /// <summary>
    /// Without this, destroying a door while the player stands in its trigger would leave the
    /// static count above zero.
    /// </summary>
    public void OnDestroy()
    {
        if (isPlayerInRange)
        {
            isPlayerInRange = false;
            numDoorsPlayerInRange--;
        }
    }

    /// <summary>
    /// Gates are checked in order: pause closing, door in use or Oswald's ignore-doors debug flag,
    /// player controller type, trigger, text box, press cooldown, then stumbling or reloading.
    /// Running that does not match the door's direction falls through to the hold-interact check.
    /// Either trigger restarts a 2-second press cooldown, replacing any running one, before
    /// AttemptOpen, which limits this path to one attempt every 2 seconds.
    /// </summary>
    public void
        Interaction()
    {
        if (SingletonMB<PauseMenu>.Instance.pausePanelClosing) return;

        if (isInUse || SingletonMB<GameManager>.Instance.Oswald.DebugIgnoreDoors)
            return;

        // The player controller singleton must be an OswaldController. For any other type, the
        // method returns.
        var pc = SingletonMB<PlayerController>.Instance as OswaldController;
        if (pc == null) return;
        if (!this.proximityTrigger.IsInTrigger || SingletonMB<TextBox>.Instance.IsInView || !_AllowPressInteract)
            return;

        if (SingletonMB<GameManager>.Instance.Oswald.IsStumbling ||
            SingletonMB<GameManager>.Instance.Oswald.hasStartedReloadAnimation)
            return;

        if (SingletonMB<GameManager>.Instance.Oswald.IsRunning && SingletonMB<GameManager>.Instance.Oswald.CanRun)
        {
            if (DoesMovementMatch(pc.MoveInput.GetVector))
            {
                if (_Cooldown != null)
                    StopCoroutine(_Cooldown);
                _Cooldown = StartCoroutine(DoorInteractCooldown(2f));
                
                AttemptOpen();
                return;
            }
        }

        if (SingletonMB<GameManager>.Instance.Oswald.IsHoldingInteraction)
        {
            if (_Cooldown != null)
                StopCoroutine(_Cooldown);
            _Cooldown = StartCoroutine(DoorInteractCooldown(2f));
            
            AttemptOpen();
        }
    }

    /// <summary>
    /// Clears the press flag for `timer` seconds. If StopCoroutine cuts it short, the flag stays
    /// false until the replacement coroutine started right after it ends.
    /// </summary>
    private IEnumerator DoorInteractCooldown(float timer)
    {
        _AllowPressInteract = false;
        yield return new WaitForSeconds(timer);
        _AllowPressInteract = true;
    }

    public static bool isPlayerNearAnyDoor()
    {
        return numDoorsPlayerInRange > 0;
    }

    /// <summary>
    /// After 3 seconds, re-allows warnings and sets the static
    /// BoxProximityTrigger.allowOnExitTrigger, which affects every box trigger.
    /// </summary>
    private IEnumerator TextWarningCooldown()
    {
        _AllowWarning = false;
        yield return new WaitForSeconds(3f);
        _AllowWarning = true;
        BoxProximityTrigger.allowOnExitTrigger = true;
    }

    private Coroutine _Cooldown;
    private Coroutine _doorshakeCooldown;

    /// <summary>
    /// While _doorshakeCooldown is non-null, about 1 second after this call, AttemptOpen returns
    /// immediately.
    /// </summary>
    public void StartDoorShakeCoolDown()
    {
        _doorshakeCooldown = StartCoroutine(DoorShakeCoolDown());
    }

    private IEnumerator DoorShakeCoolDown()
    {
        yield return new WaitForSeconds(1f);
        _doorshakeCooldown = null;
    }

    /// <summary>
    /// The branch order matters. An unusable door is rejected first. A locked door is rejected only
    /// together with a do-not-open flag, NoDoorAnim or a carried ladder, and otherwise falls
    /// through to the doorknob branch. An unlocked door with one of those conditions runs its
    /// interaction immediately. Anything left, when not already in use, starts the walk to the
    /// doorknob.
    /// </summary>
    public void AttemptOpen()
    {
        var warningFromBonnie = SingletonMB<NavMeshLocations>.Instance ? SingletonMB<NavMeshLocations>.Instance.QueryBonnieDistanceFromDoor(ConnectedRoom) : false;
        if (_doorshakeCooldown != null)
            return;
        var doNotOpen = false;
        // doNotOpen comes from the current interaction, and only when its conditions are
        // fulfilled.
        var interaction = GetCurrentInteraction;
        if (interaction != null && interaction.ConditionsFulfilled)
        {
            doNotOpen = interaction.DoNotTryToOpenDoor;
        }

        if (IsUnusable)
        {
            OnTryUseUnusableDoor?.Invoke(this);
            cooldownTimer.Reset();
            isInUse = false;
            MinimapIconManager.UpdateDoorLockState(this, true);
        }
        else if ((isLocked && doNotTryToOpen) || (isLocked && doNotOpen) ||
                 (isLocked && NoDoorAnim) || (isLocked && SingletonMB<GameManager>.Instance.Oswald.IsCarryingLadder))
        {
            cooldownTimer.Reset();
            isInUse = false;
            // Carrying a ladder rejects the attempt silently, without LockedEvent.
            if (!SingletonMB<GameManager>.Instance.Oswald.IsCarryingLadder)
            {
                LockedEvent?.Invoke();
            }

            MinimapIconManager.UpdateDoorLockState(this, true);
        }
        else if (doNotOpen || NoDoorAnim || SingletonMB<GameManager>.Instance.Oswald.IsCarryingLadder)
        {
            cooldownTimer.Reset();
            interaction = GetCurrentInteraction;
            if (interaction != null && interaction.ConditionsFulfilled)
            {
                // A scene change requests a fast fade and sets the global duration to 1. The
                // duration setter rebuilds every registered door's cooldown timer.
                if (interaction.FadeToScene != string.Empty)
                {
                    SceneFader.FastTransition = true;
                    GLOBAL_DOOR_INTERACTION_DURATION = 1f;
                    SingletonMB<DoorPersistenceManager>.Instance.HasEnteredDoor = true;
                    SingletonMB<LocationManager>.Instance.traverseType = LocationManager.TraverseType.Door;
                    MinimapIconManager.UpdateDoorLockState(this, false);
                }

                // Calls the base directly, so this class's OnInteract guard, connection-index
                // update, sounds and fake-Bonnie spawn are all skipped. Sounds are handled just
                // below, for south doors only.
                base.OnInteract(this);
                if (isSouthDoor && playSounds)
                {
                    if (!SingletonMB<BonnieController>.Instance.IsChasingMode && enterAnimType != EnterAnimType.SlidingGlass &&
                        SoundDatabaseDataScript.TryGetAudioByType(AudioDatabaseType.Environment, "Door Open",
                            out AudioClip clip))
                    {
                        DirectionalAudioSystem.TryCreateSound(exitPointTransform.position, clip, SND_ATTR.ATTR_GLOBAL);
                    }
                    else if (SingletonMB<BonnieController>.Instance.IsChasingMode && enterAnimType != EnterAnimType.SlidingGlass &&
                             SoundDatabaseDataScript.TryGetAudioByType(AudioDatabaseType.Environment, "Os Chased Door Open",
                                 out AudioClip clip2))
                    {
                        DirectionalAudioSystem.TryCreateSound(exitPointTransform.position, clip2, SND_ATTR.ATTR_GLOBAL);
                    }
                }
            }

            isInUse = false;
        }
        else if (!isInUse)
        {
            cooldownTimer.Reset();

            if (!SingletonMB<GameManager>.Instance.Oswald.IsWalkingToDoorknob)
            {
                // Starts the auto-walk 0.2 seconds later, by method name. If Oswald is already
                // walking to the doorknob, no new walk is scheduled, but the door is still marked
                // in use.
                Invoke(nameof(StartAutoMoveAfterDelay), .2f);
            }

            isInUse = true;
        }
    }

    private void StartAutoMoveAfterDelay()
    {
        SingletonMB<GameManager>.Instance.Oswald.StartAutoMoveToDoorknob(this);
    }

    /// <summary>
    /// Tests the per-door isLocked field only, not LockedAll.
    /// </summary>
    public bool IsChangeRoomConditionFulfilled()
    {
        Interaction interaction = GetCurrentInteraction;
        return interaction != null && interaction.ConditionsFulfilled && !isLocked;
    }

    /// <summary>
    /// Unlike AttemptOpen's immediate path, this goes through this class's OnInteract, so the
    /// connection index, traverse type, sounds and fake-Bonnie spawn apply, and so does the
    /// Proximity guard.
    /// </summary>
    public void ChangeToNextRoom()
    {
        Interaction interaction = GetCurrentInteraction;
        if (interaction != null && interaction.ConditionsFulfilled)
        {
            {
                if (interaction.FadeToScene != string.Empty)
                {
                    SceneFader.FastTransition = true;
                    GLOBAL_DOOR_INTERACTION_DURATION = 1f;
                    SingletonMB<DoorPersistenceManager>.Instance.HasEnteredDoor = true;
                }

                OnInteract(this);
            }
        }
    }

    /// <summary>
    /// Re-enables Oswald's processing in both branches. Only when the interaction's conditions are
    /// fulfilled does it also run the base interaction.
    /// </summary>
    public void StartInteraction()
    {
        Interaction interaction = GetCurrentInteraction;
        if (interaction != null && interaction.ConditionsFulfilled)
        {
            (SingletonMB<PlayerController>.Instance as OswaldController).SetProcess(true);
            base.OnInteract(this);
        }
        else
            (SingletonMB<PlayerController>.Instance as OswaldController).SetProcess(true);
    }

    /// <summary>
    /// Latch for the two-argument PlayDoorOpenAnimation, set on first play and cleared by
    /// ResetIsDoorUsed 3 seconds later. That coroutine is started only on the attic path and the
    /// explicit-animation path.
    /// </summary>
    private bool isDoorUsed;

    /// <summary>
    /// Doors whose GameObject name contains "Blocked" animate only for Bonnie. For Bonnie with a
    /// BonnieDoorExplicitAnimationEndEvent, playback runs in reverse when Bonnie's next room is
    /// Oswald's current room and forward otherwise, replacing the `entering` choice.
    /// </summary>
    public void PlayDoorOpenAnimation(bool entering, bool isBonnie)
    {
        if (GetCustomAnimator != null)
        {
            if (isBonnie || !base.name.Contains("Blocked"))
            {
                if (!isDoorUsed)
                {
                    isDoorUsed = true;

                    GetCustomAnimator.PlayInReverse = entering;
                    var exclusiveAnim = new ExplicitAnimationEndEvent.ExplicitAnimationEnd();

                    //new bonnie stuff to load attic night exclusive bonnie anim
                    if (isBonnie)
                    {
                        var bonnieDoorEndAnim = GetComponent<BonnieDoorExplicitAnimationEndEvent>();

                        if (bonnieDoorEndAnim != null)
                        {
                            if(SingletonMB<BonnieController>.Instance.m_nextRoom == Oswald.CurrentRoom)
                            {
                                GetCustomAnimator.PlayInReverse = true;
                            }
                            else
                            {
                                GetCustomAnimator.PlayInReverse = false;
                            }
                            bonnieDoorEndAnim?.LoadAnimationEndEvent(out exclusiveAnim, true);
                            Debug.LogError("Play Animation: 1");
                        }
                    }
                    else
                    {
                        var oswaldDoorEndAnim = GetComponent<OswaldDoorExplicitAnimationEndEvent>(); 

                        if (oswaldDoorEndAnim != null)
                        {
                            oswaldDoorEndAnim?.LoadAnimationEndEvent(out exclusiveAnim, true);
                        }
                    }

                    // On the Attic Night room, a Bonnie entry from another room raises
                    // OnAtticDoorEnter instead of playing any animation.
                    if (SingletonMB<LocationManager>.Instance.CurrentRoomName == "Attic Night" && isBonnie && !SingletonMB<BonnieController>.Instance.IsSameRoom)
                    {

                        OnAtticDoorEnter?.Invoke();
                        Debug.LogError("Play Animation: 2");
                        StartCoroutine(ResetIsDoorUsed(3f));
                        return;

                    }

                    var animator = GetCustomAnimator as VFXPlayer;
                    // Plays only when the animator is a VFXPlayer and an explicit animation name
                    // was loaded. Otherwise this overload plays nothing but still sets the latch.
                    if (animator != null &&
                        exclusiveAnim.animation != string.Empty) //verify if the explicit anim is assigned
                    {
                        animator.enabled = true;
                        animator.SetPlayInLoop(false);
                        animator.ResetElapsedTime();
                        // First() throws on an empty sequence, so the current action must have at
                        // least one direction.
                        animator.SetDirection(animator.GetActionDirections(animator.Action).First(), false);
                        animator.Play(exclusiveAnim.animation);
                        Debug.LogError("Play Animation: 3");

                       
                        StartCoroutine(ResetIsDoorUsed(3f));
                    }
                }
            }
        }

        // Runs after every call, including when nothing was animated.
        StopShakingDoor();
    }

    private IEnumerator ResetIsDoorUsed(float delay)
    {
        yield return new WaitForSeconds(delay);
        isDoorUsed = false;
    }

    /// <summary>
    /// Plays the current action forward from its start. For Bonnie, the enter animation is added
    /// only at her warp exit or on a south door.
    /// </summary>
    public void PlayDoorOpenAnimation(
        bool isBonnie = false)
    {
        if (GetCustomAnimator != null)
        {
            if (isBonnie || !base.name.Contains("Blocked"))
            {
                GetCustomAnimator.PlayInReverse = false;
                GetCustomAnimator.enabled = true;
                var animator = GetCustomAnimator as VFXPlayer;
                if (animator != null)
                {
                    animator.SetPlayInLoop(false);
                    animator.enabled = true;
                    animator.ResetElapsedTime();
                    animator.SetDirection(animator.GetActionDirections(animator.Action).First(), false);
                    animator.Play();
                }
            }
        }

        if (isBonnie)
        {
            if (SingletonMB<DoorPersistenceManager>.Instance.IsBonnieWarpExit(this) || isSouthDoor)
                bonnieEnterAnim?.PlayEnterAnim();
        }

        StopShakingDoor();
    }

    /// <summary>
    /// While Bonnie is coming, curtain and pull-cord doors keep isBonnieComing set. Other types ask
    /// Bonnie's door interaction to close the door, but only when OnBonnieCloseEvent is assigned,
    /// and then clear the flag.
    /// </summary>
    public void CloseDoor()
    {
        if (isBonnieComing)
        {
            if (enterAnimType != EnterAnimType.Curtain && enterAnimType != EnterAnimType.PullCord)
            {
                if (OnBonnieCloseEvent != null)
                    SingletonMB<BonnieController>.Instance.GetSpringBonnie.doorInteraction.BonnieCloseDoor();
                isBonnieComing = false;
            }
        }

        // Closing resets to the animator's first action and plays it in reverse. An error is
        // logged when the animator is missing or is not a VFXPlayer.
        if (GetCustomAnimator != null)
        {
            var animator = GetCustomAnimator as VFXPlayer;
            if (animator != null)
            {
                GetCustomAnimator.PlayInReverse = true;
                animator.SetAction(animator.GetActionNames().First());
                animator.enabled = true;
                animator.ResetElapsedTime();
                animator.SetDirection(animator.GetActionDirections(animator.Action).First(), false);
                animator.Play();
                return;
            }
        }

        Log.Error("Failed to close door, no animator");
    }

    /// <summary>
    /// Plays whatever action is current and does not reset it. After OpenNorthDoorChicaAnimation
    /// this replays the cropped action until CloseDoor switches back to the first one.
    /// </summary>
    public void OpenDoor()
    {
        if (GetCustomAnimator != null)
        {
            var animator = GetCustomAnimator as VFXPlayer;
            if (animator != null)
            {
                GetCustomAnimator.PlayInReverse = false;
                animator.enabled = true;
                animator.ResetElapsedTime();
                animator.SetDirection(animator.GetActionDirections(animator.Action).First(), false);
                animator.Play();
                return;
            }
        }

        Log.Error("Failed to open door, no animator");
    }

    /// <summary>
    /// Switches the animator to the named cropped action before playing forward.
    /// </summary>
    public void OpenNorthDoorChicaAnimation()
    {
        if (GetCustomAnimator != null)
        {
            var animator = GetCustomAnimator as VFXPlayer;
            if (animator != null)
            {
                GetCustomAnimator.PlayInReverse = false;
                animator.enabled = true;
                animator.ResetElapsedTime();
                animator.SetAction("default_openingdoorknobcropped");
                animator.SetDirection(animator.GetActionDirections(animator.Action).First(), false);
                animator.Play();
                return;
            }
        }

        Log.Error("Failed to open door, no animator");
    }

    public void OpenDoorChica()
    {
        // chicaEnterSouthAnim is looked up in Start only for south doors, so this branch relies on
        // that lookup having found a child.
        if (isSouthDoor)
        {
            chicaEnterSouthAnim.PlayAnimation();
            return;
        }
        
        if (GetCustomAnimator != null)
        {
            var animator = GetCustomAnimator as VFXPlayer;
            if (animator != null)
            {
                GetCustomAnimator.PlayInReverse = false;
                animator.enabled = true;
                animator.ResetElapsedTime();
                animator.SetDirection(animator.GetActionDirections(animator.Action).First(), false);
                animator.Play();
                return;
            }
        }

        Log.Error("Failed to open door, no animator");
    }

    /// <summary>
    /// Jumps to the last frame of the current action's South direction and leaves it stopped. For
    /// example, with 12 frames it shows frame 11. The empty-string onAnyActionBegin lets listeners
    /// react as if an action had begun.
    /// </summary>
    public void FullyOpenDoor()
    {
        if (GetCustomAnimator != null)
        {
            GetCustomAnimator.enabled = true;
            GetCustomAnimator.Frame = GetCustomAnimator.GetActionFrameCount(GetCustomAnimator.Action, AbsoluteDirection.South) - 1;
            GetCustomAnimator.IsPlaying = false;
            GetCustomAnimator.UpdateSprite(false);
            GetCustomAnimator.PlayInReverse = false;
            GetCustomAnimator.ResetElapsedTime();
            GetCustomAnimator.onAnyActionBegin?.Invoke("");
        }
    }
    
    /// <summary>
    /// Shows frame 0 with the animator disabled. If a Bonnie explicit end event is mid-play on its
    /// related animation, OnForceStop is raised so that sequence can end.
    /// </summary>
    public void FullyCloseDoor()
    {
        if (GetCustomAnimator != null)
        {
            GetCustomAnimator.enabled = false;
            GetCustomAnimator.Frame = 0;
            GetCustomAnimator.IsPlaying = false;
            GetCustomAnimator.UpdateSprite(false);
            GetCustomAnimator.PlayInReverse = false;
            GetCustomAnimator.ResetElapsedTime();
        }
        var doorEndAnim = GetComponent<BonnieDoorExplicitAnimationEndEvent>();

        if (doorEndAnim != null && doorEndAnim.RelatedAnimator.IsPlaying &&
            doorEndAnim.RelatedAnimator.Action == doorEndAnim.RelatedAnimation)
        {
            doorEndAnim.OnForceStop?.Invoke();
        }
    }

    public void DebugBonnieEnter()
    {
        // A single bool argument resolves to the one-parameter overload, so this plays the door as
        // a non-Bonnie open.
        PlayDoorOpenAnimation(false);
        bonnieEnterAnim?.DebugPlayWalkAnim();
    }

    public void SetUnusable(bool isUnusable)
    {
        this.isUnusable = isUnusable;
    }

    public void DisableDoorAnim(bool flag) => NoDoorAnim = flag;
    /// <summary>
    /// Converts the facing into a direction, then checks the input sign and Oswald's position. For
    /// East or West, upward input needs Oswald's z in (startZ − 0.8, startZ] and |x − startX| &lt;
    /// 0.4. For example, with start (2, 5) and Oswald at (2.3, 4.5), the check passes; at z = 4.1
    /// it fails. Zero vertical input passes outright. North and South doors use the door
    /// transform's x instead, within 0.4 on the side opposite the input.
    /// </summary>
    public virtual bool DoesMovementMatch(Vector2 direction)
    {
        AbsoluteDirectionEnum cashDirection;

        if (enterAnimFacing == EnterAnimFacing.E) cashDirection = AbsoluteDirectionEnum.East;
        else if (enterAnimFacing == EnterAnimFacing.W) cashDirection = AbsoluteDirectionEnum.West;
        else if (enterAnimFacing == EnterAnimFacing.N) cashDirection = AbsoluteDirectionEnum.North;
        else if (enterAnimFacing == EnterAnimFacing.SE || enterAnimFacing == EnterAnimFacing.SW) cashDirection = AbsoluteDirectionEnum.South;
        else return false;

        if (((cashDirection == AbsoluteDirectionEnum.East) && direction.x > 0) || ((cashDirection == AbsoluteDirectionEnum.West) && direction.x < 0))
        {
            if (direction.y > 0)
            {
                // East and West doors read DoorOpenAnimStartPosition here, so it must be assigned
                // for those facings.
                if (SingletonMB<GameManager>.Instance.Oswald.Position.z <= DoorOpenAnimStartPosition.position.z &&
                    SingletonMB<GameManager>.Instance.Oswald.Position.z > DoorOpenAnimStartPosition.position.z - horizontalDoorMaxDistance_Z &&
                    Mathf.Abs(SingletonMB<GameManager>.Instance.Oswald.Position.x - DoorOpenAnimStartPosition.position.x) < horizontalDoorMaxDistance_X)
                {
                    return true;
                }
            }
            else if (direction.y < 0)
            {
                if (SingletonMB<GameManager>.Instance.Oswald.Position.z >= DoorOpenAnimStartPosition.position.z &&
                    SingletonMB<GameManager>.Instance.Oswald.Position.z < DoorOpenAnimStartPosition.position.z + horizontalDoorMaxDistance_Z &&
                    Mathf.Abs(SingletonMB<GameManager>.Instance.Oswald.Position.x - DoorOpenAnimStartPosition.position.x) < horizontalDoorMaxDistance_X)
                {
                    return true;
                }
            }
            else
                return true;
        }
        else if ((cashDirection.HasFlag(AbsoluteDirectionEnum.North) && direction.y > 0) ||
                 (cashDirection.HasFlag(AbsoluteDirectionEnum.South) && direction.y < 0))
        {
            if (direction.x > 0)
            {
                if (SingletonMB<GameManager>.Instance.Oswald.Position.x <= transform.position.x &&
                    SingletonMB<GameManager>.Instance.Oswald.Position.x > transform.position.x - horizontalDoorMaxDistance_X)
                {
                    return true;
                }
            }
            else if (direction.x < 0)
            {
                if (SingletonMB<GameManager>.Instance.Oswald.Position.x >= transform.position.x &&
                    SingletonMB<GameManager>.Instance.Oswald.Position.x < transform.position.x + horizontalDoorMaxDistance_X)
                {
                    return true;
                }
            }
            else
                return true;
        }
        return false;
    }

    public void SetPlaySounds(bool flag) => playSounds = flag;

    public bool CanPlayDoorSounds => playSounds;

    /// <summary>
    /// A locked door, including one under LockedAll, only raises LockedEvent. Otherwise the door
    /// goes through this class's OnInteract with AdventurePC as sender, so the Proximity guard
    /// there applies.
    /// </summary>
    void TestUseDoor() //for testing
    {
        if (IsLocked)
        {
            LockedEvent?.Invoke();
        }
        else if (AdventurePC.Instance)
        {
            cooldownTimer.Reset();
            Interaction interaction = GetCurrentInteraction;
            if (interaction != null && interaction.ConditionsFulfilled)
            {
                if (interaction.FadeToScene != string.Empty)
                {
                    SceneFader.FastTransition = true;
                }

                OnInteract(AdventurePC.Instance);
            }
        }
    }

    /// <summary>
    /// Removes every "DoorTo: " occurrence from the name. For example, "DoorTo: Kitchen" becomes
    /// "Kitchen", and names without it are returned unchanged.
    /// </summary>
    public string GetDoorTargetRoomName()
    {
        return gameObject.name.Replace("DoorTo: ", "");
    }

    /// <summary>
    /// Copies transform values and reference-point positions. The target must already have its own
    /// exit and animation-start transforms wherever the source has them. Trigger settings are
    /// copied only when both triggers are BoxProximityTrigger.
    /// </summary>
    protected static void CopyDoorInfo(InteractableDoor from, InteractableDoor to)
    {
        to.transform.position = from.transform.position;
        to.transform.localScale = from.transform.localScale;
        to.transform.rotation = from.transform.rotation;

        if (from.exitPointTransform)
            to.exitPointTransform.position = from.exitPointTransform.position;
        if (from.DoorOpenAnimStartPosition)
            to.DoorOpenAnimStartPosition.position = from.DoorOpenAnimStartPosition.position;

        var fromTrigger = from.proximityTrigger as BoxProximityTrigger;
        if (fromTrigger != null)
        {
            var toTrigger = to.proximityTrigger as BoxProximityTrigger;
            if (toTrigger != null)
            {
                BoxProximityTrigger.CopyValues(fromTrigger, toTrigger);
            }
        }
    }

    public void SetDoorAtFrameZero()
    {
        var vfxPlayer = GetCustomAnimator as VFXPlayer;
        if (vfxPlayer != null)
        {
            vfxPlayer.SetFrameAndStop(0);
        }
    }
    
    /// <summary>
    /// Searches the scene with FindObjectOfType on each call. It does nothing when there is no
    /// FreddyBlock.
    /// </summary>
    private void TryFreddyPeek()
    {
        FreddyBlock freddy = FindObjectOfType<FreddyBlock>();
        if (freddy)
            freddy.TestFreddyPeek(this);
    }
    
    public bool setRetainFrameFreddyPeak = false;
    
    /// <summary>
    /// South doors never shake. Because _shakingDoor stays set through the interval wait in
    /// ShakingDoor, shakes are spaced at least shakeInterval apart.
    /// </summary>
    public void TryShakeDoor()
    {
        if (isSouthDoor ) return;
        if (_shakingDoor != null) return;
        if (customAnimator != null)
        {
            _shakingDoor = StartCoroutine(ShakingDoor());
        }
    }

    /// <summary>
    /// Bobs the animator's transform vertically by sin(time × shakeFrequency) × shakeAmplitude.
    /// With an amplitude of 0.05, the offset stays within ±0.05. The shake aborts and restores the
    /// position once Bonnie is in Oswald's room. After shakeDuration it restores the position,
    /// raises OnDoorInterval, and holds the coroutine handle for shakeInterval.
    /// </summary>
    IEnumerator ShakingDoor()
    {
        _initialDoorPos = customAnimator.transform.position;
        Vector3 basePosition = _initialDoorPos;
        
        var so = SingletonSO<InteractableDoorShakeSO>.Instance;
        
        var t = 0f;
        OnDoorShake?.Invoke();
        while (t <= so.shakeDuration)
        {
            if (SingletonMB<BonnieController>.Instance.CurrentRoom == Oswald.CurrentRoom)
            {
                StopShakingDoor();
                yield break;
            }

            float offsetY = Mathf.Sin(Time.time * so.shakeFrequency) * so.shakeAmplitude;
            customAnimator.transform.position = basePosition + Vector3.up * offsetY;
            t += Time.deltaTime;
            yield return null;
        }
        
        customAnimator.transform.position = _initialDoorPos;
        OnDoorInterval?.Invoke();

        yield return new WaitForSeconds(SingletonSO<InteractableDoorShakeSO>.Instance.shakeInterval);
        _shakingDoor = null;
    }

    /// <summary>
    /// Restores the position saved when the current shake began. During the interval wait the door
    /// is already back there, so restoring again changes nothing.
    /// </summary>
    public void StopShakingDoor()
    {
        if (_shakingDoor != null)
        {
            StopCoroutine(_shakingDoor);
            _shakingDoor = null;
            customAnimator.transform.position = _initialDoorPos;
        }
    }
    #endregion

}
