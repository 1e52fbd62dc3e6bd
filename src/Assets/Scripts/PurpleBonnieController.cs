/*
 * Drives a hiding enemy as a singleton state machine. Each state (Idling, Hiding, GrabOswald,
 * Stunned) loads a queue of actions, and Update works on the head of that queue each frame:
 * EndOfAction heads are dequeued the frame they run, and Duration heads are dequeued when
 * m_actionTimer runs out. Hiding-spot lists announce their spots through static events; the
 * controller then rolls m_appearChance to hide in a random spot or stay idle. State changes are
 * ignored until EnableAI has been called, and TryRun is the only path out of Uninitialized. The
 * utility class wraps these calls for scene hooks, and the small classes at the end hold spot and
 * search-tag data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZALRIVAN;
using LazyMagic.LazyClasses;
using UnityEngine;
using UnityEngine.AI;

public class PurpleBonnieController : SingletonMB<PurpleBonnieController>, IAnimatronicController
{
    #region [Serializable Data]
    /// <summary>
    /// Fallback range for any state missing from m_detectRangeSet; Hiding has no entry by default,
    /// so it gets this value.
    /// </summary>
    public const float DEFAULT_DETECT_RANGE = 0.5f;
    public bool HasOswaldHostage = false;
    /// <summary>
    /// Serialized, so values set in the inspector replace these initial entries.
    /// </summary>
    [SerializeField] private SerializableDictionary<PurpleBonnieState, float> m_detectRangeSet = new SerializableDictionary<PurpleBonnieState, float>()
    {
        { PurpleBonnieState.Uninitialized, DEFAULT_DETECT_RANGE },
        { PurpleBonnieState.Idling, DEFAULT_DETECT_RANGE },
        { PurpleBonnieState.GrabOswald, DEFAULT_DETECT_RANGE },
        { PurpleBonnieState.Stunned, DEFAULT_DETECT_RANGE },
    };

    public PurpleBonnie PurpleBonnie;

    [SerializeField] private bool m_detectionDisabled = false;
    [SerializeField] private AudioClip m_runningFromOther;
    [SerializeField] private AudioClip m_entered;
    [SerializeField] private MixedAudioPlayer m_seen;
    [SerializeField] private AudioClipRandomizer m_searchAudio;
    [SerializeField] private NavMeshQueryFilter filter_walkable;
    [SerializeField] private float m_noiseMultiplier = 20f;
    /// <summary>
    /// Start overwrites this inspector value with one derived from the saved difficulty setting.
    /// </summary>
    [Range(0, 1)][SerializeField] private float m_appearChance = 0.4f;
    [SerializeField] private bool m_canHide = true;
    #endregion [Serializable Data]

    #region [Runtime Data]
    private PurpleBonnieState m_currentState = PurpleBonnieState.Uninitialized;
    /// <summary>
    /// SetState puts this to Ready; Update stops movement once in Ready and then switches it to
    /// Process.
    /// </summary>
    private ZALRIVAN.AIStateMode m_currentStateMode;

    private Timer m_pauseTimer;
    private Timer m_stateTimer;

    private string m_currentRoom = null;
    /// <summary>
    /// The spot most recently chosen by UpdateHiding; entering Idling reactivates its original
    /// objects.
    /// </summary>
    private PurpleBonnieHidingSpot m_hidingSpot = null;
    /// <summary>
    /// The spot's type enum cast to int, used to index the per-type arrays on PurpleBonnie
    /// (sprites, hiding sprites, proximity triggers, capture effects), so those arrays must follow
    /// the enum order.
    /// </summary>
    private int m_hidingSpotTypeIndex = 0;

    private int m_searchCounter = 0;

    private bool m_isVisible = false;
    private bool m_blockingCapture = false;
    private bool m_sameRoom = false;
    private bool m_creatingNoise = false;
    private bool m_aiEnabled = false;

    /// <summary>
    /// Times the head action; it is rebuilt each time actions are loaded and each time a Duration
    /// action is initialized.
    /// </summary>
    private Timer m_actionTimer;
    #endregion [Runtime Data]

    private bool showDebugOverlay = false;

    /// <summary>
    /// Index 0 is the current action; the priority methods insert at the front, so pushed actions
    /// run before the displaced ones.
    /// </summary>
    private List<AIActionInfo> m_queuedActions = new List<AIActionInfo>();

    /// <summary>
    /// Start replaces both masks with ones built from the layer names "Floor" and "Room".
    /// </summary>
    [SerializeField] private LayerMask floor_layer;
    [SerializeField] private LayerMask room_layer;

    #region [Unity Functions]
    /// <summary>
    /// Registers with LocationManager for the object's lifetime; OnDestroy removes it again.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        LocationManager.ACTIVE_ANIMATRONIC_CONTROLLERS.Add(this);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        LocationManager.ACTIVE_ANIMATRONIC_CONTROLLERS.Remove(this);
    }

    /// <summary>
    /// Returns the range stored for state, or DEFAULT_DETECT_RANGE when the key is missing; for
    /// example, Hiding gives 0.5 unless the inspector adds an entry.
    /// </summary>
    public float ToDetectRange(PurpleBonnieState state, ref SerializableDictionary<PurpleBonnieState, float> collection)
    {
        if (collection.TryGetValue(state, out var range))
        {
            return range;
        }

        return DEFAULT_DETECT_RANGE;
    }

    public float IdleStateDetectRange() => ToDetectRange(PurpleBonnieState.Idling, ref m_detectRangeSet);

    public float GrabOswaldStateDetectRange() => ToDetectRange(PurpleBonnieState.GrabOswald, ref m_detectRangeSet);

    /// <summary>
    /// The awareness value of the head action, or 0 when the queue is empty; this differs from
    /// DetectionRange, which depends on the state.
    /// </summary>
    public float CurrentDetectionRange
    {
        get
        {
            if (!HasQueuedAction) return 0f;
            return GetCurrentActionInfo.awareness;
        }
    }

    public bool HasQueuedAction => m_queuedActions != null && m_queuedActions.Count > 0;

    public bool Uninitialized => GetAIState().Equals(PurpleBonnieState.Uninitialized);

    public bool IsIdleMode => GetAIState().Equals(PurpleBonnieState.Idling);
    public bool IsHidingMode => GetAIState().Equals(PurpleBonnieState.Hiding);

    public bool IsGrabbingOswald => GetAIState().Equals(PurpleBonnieState.GrabOswald);

    public bool IsStunned => GetAIState().Equals(PurpleBonnieState.Stunned);

    public float DetectionRange
    {
        get
        {
            if (!m_detectRangeSet.TryGetValue(GetAIState(), out var range))
            {
                return DEFAULT_DETECT_RANGE;
            }

            return range;
        }
    }

    public PurpleBonnieState GetAIState() => m_currentState;
    public bool IsSameRoom => m_sameRoom;
    public bool IsBlockingCapture => m_blockingCapture;
    public string CurrentRoom => m_currentRoom;
    public int HidingSpotTypeIndex => m_hidingSpotTypeIndex;
    public bool AIEnabled => m_aiEnabled;
    public bool CreatingNoise => m_creatingNoise;

    /// <summary>
    /// Seconds elapsed on the current action's timer, or 0 when nothing is queued.
    /// </summary>
    public float CurrentActionDuration
    {
        get
        {
            if (!HasQueuedAction) return 0f;
            return m_actionTimer.elapsedSeconds;
        }
    }

    /// <summary>
    /// False only when the other Bonnie controller is both chasing and reports IsSameRoom; Update
    /// uses this to suppress or expire the grab QTE.
    /// </summary>
    public bool CanTriggerQTE
    {
        get
        {
            return !GameManager.Instance.BonnieController.IsChasingMode ||
                   GameManager.Instance.BonnieController.IsSameRoom == false;
        }
    }

    /// <summary>
    /// Returns a copy of the queue, or an empty array, so callers cannot change the queue through
    /// it.
    /// </summary>
    public ZALRIVAN.AIActionInfo[] QueuedActions
    {
        get
        {
            if (!HasQueuedAction) return new ZALRIVAN.AIActionInfo[] { };
            return m_queuedActions.ToArray();
        }
    }

    public void SetStateIdle(bool strict = true) => SetState(PurpleBonnieState.Idling, strict);
    public void SetStateHiding(bool strict = true) => SetState(PurpleBonnieState.Hiding, strict);

    public void SetStateGrabOswald(bool strict = true) => SetState(PurpleBonnieState.GrabOswald, strict);

    public void SetStateStunned(bool strict = true) => SetState(PurpleBonnieState.Stunned, strict);


    /// <summary>
    /// With strict set, re-entering the current state does nothing; strict false reloads the
    /// state's actions. Every change is ignored while the AI is disabled.
    /// </summary>
    private void SetState(PurpleBonnieState newState, bool strict = true,
        ZALRIVAN.AIActionInfo[] actions = null)
    {
        if ((strict && newState == m_currentState) || !m_aiEnabled) return;

        // These side effects run once for each entry into GrabOswald; the QTE controller is
        // created only the first time and is then reused.
        if (newState == PurpleBonnieState.GrabOswald)
        {
            AchievementHook.SetAchievementAcquired("Rock and Roll, Bonnie", 1);
            GameSave.Current.EventsCompleted.Add("PurpleBonnieGrab");

            if (this.PurpleBonnie.m_QTEController == null)
                this.PurpleBonnie.m_QTEController = Instantiate(PurpleBonnie.m_QTEControllerPrefab, this.PurpleBonnie.transform);
        }

        m_currentState = newState;
        m_currentStateMode = ZALRIVAN.AIStateMode.Ready;
        // Reads the state that was just assigned, so leaving the stunned state does not run this.
        if (IsStunned)
        {
            // Hands control back to the player, who was disabled when the grab action began.
            SingletonMB<GameManager>.Instance.EnablePlayerAndUseCachedDirection();

            // consume Smash QTE as well
            if (SingletonMB<QuickTimeController>.Instance.HasActiveSmashEvent)
            {
                this.PurpleBonnie.captureEffect[HidingSpotTypeIndex].QTESpawned.ExpireTimerForced();
                SingletonMB<QuickTimeController>.Instance.ActiveQTESmash.consumed = true;
            }
        }

        // The public setters pass no actions, so they always load the predefined list for the
        // state.
        if (actions == null)
        {
            LoadPredefinedActionsByState();
        }
        else
        {
            LoadActions(actions);
        }
    }

    #endregion [Unity Functions]

    #region [Methods]
    // Audio Listener Methods
    public void SetCreatingNoise(bool isActive) => m_creatingNoise = isActive;

    public void SetBlockingCapture(bool flag) => m_blockingCapture = flag;

    public void SetPauseDuration(float duration)
    {
        m_pauseTimer = new Timer(duration, 1, false);
    }

    public void EnableAI()
    {
        m_aiEnabled = true;
    }

    public void DisableAI()
    {
        m_aiEnabled = false;
    }

    public void ToggleCanHide(bool flag)
    {
        m_canHide = flag;
    }

    /// <summary>
    /// Succeeds only on the first start: the AI must be enabled and the state still Uninitialized.
    /// </summary>
    public bool TryRun()
    {
        if (!AIEnabled || !Uninitialized) return false;
        SetStateIdle(true);
        // Must come after SetStateIdle, because entering Idling deactivates this object.
        this.PurpleBonnie.gameObject.SetActive(true);


        return true;
    }
    #endregion

    void Start()
    {
        // Resets the runtime data, including setting the state back to Uninitialized, so AI work
        // waits until TryRun.
        m_searchCounter = 0;
        m_stateTimer = new Timer(0, 1, false);
        m_pauseTimer = new Timer(0, 1, false);
        m_currentRoom = null;
        m_currentState = PurpleBonnieState.Uninitialized;
        m_currentRoom = string.Empty;
        // Each mask has a single bit at the named layer's index; for example, layer 8 gives 256.
        floor_layer = 1 << LayerMask.NameToLayer("Floor");
        room_layer = 1 << LayerMask.NameToLayer("Room");
        showDebugOverlay = false;

        m_appearChance = DifficultyHelper.GetDifficultyMultiplier(GameSave.Current.Difficulty_PurpleBonnieChance, 0f, 0.2f);
    }

    /// <summary>
    /// The subscriptions last only while the controller is enabled; OnDisable removes each one.
    /// </summary>
    private void OnEnable()
    {
        PurpleBonnieHidingSpotList.OnAddSpots += OnHidingSpotsChanged;
        PurpleBonnieHidingSpotList.OnSpotsDisabled += OnHidingSpotsDisabled;
        GameLoader.OnSaveGameStarted += SaveState;
    }

    // The save keeps Purple Bonnie's state on the loaded night, which has the location run her again.
    private void SaveState()
    {
        // Nothing is written while the AI is disabled; the state is stored under the loaded
        // night's prefixData.
        if (m_aiEnabled)
            GameSave.Current.PurpleBonnie_SetAIState(LocationManager.LoadedNightConfig.prefixData, m_currentState);
    }





    private void OnDisable()
    {
        PurpleBonnieHidingSpotList.OnAddSpots -= OnHidingSpotsChanged;
        PurpleBonnieHidingSpotList.OnSpotsDisabled -= OnHidingSpotsDisabled;
        GameLoader.OnSaveGameStarted -= SaveState;
    }

    private void FixedUpdate()
    {
        if (!m_aiEnabled) return;

        // Casts from one unit above the position down 5 units, which reaches 4 units below the
        // feet; with no hit, the last room is kept.
        if (UnityEngine.Physics.Raycast(PurpleBonnie.Position + Vector3.up, Vector3.down, out var hit1, 5f, room_layer))
        {
            m_currentRoom = hit1.collider.name;
        }
    }

    private void LoadActions(ZALRIVAN.AIActionInfo[] actions)
    {
        if (actions == null) return;
        // Copies the array into a new list, so later queue edits do not touch the caller's array.
        m_queuedActions = new List<ZALRIVAN.AIActionInfo>(actions);
        m_actionTimer = new Timer(GetCurrentActionInfo.duration, 1, false);
        InitializeCurrentAction();
    }

    /// <summary>
    /// Builds the action queue for the state just set. Idling leaves the queue empty and hides the
    /// object, its sprite and its trigger.
    /// </summary>
    private void LoadPredefinedActionsByState()
    {
        switch (m_currentState)
        {
            case PurpleBonnieState.Idling:
                m_queuedActions.Clear();
                // Uses the current spot type index, which still belongs to the last spot chosen (0
                // before any spot has been chosen).
                this.PurpleBonnie.m_jumpscareProximityTrigger[HidingSpotTypeIndex].enabled = false;
                this.PurpleBonnie.m_hidingSprite[HidingSpotTypeIndex].SetActive(false);
                this.PurpleBonnie.gameObject.SetActive(false);
                if (m_hidingSpot != null)
                    foreach (var origObj in m_hidingSpot.originalObjects)
                        origObj.SetActive(true);
                break;
            case PurpleBonnieState.Hiding:
                // First moves into the spot, then reveals there; both are EndOfAction, so each one
                // takes one Update frame.
                m_queuedActions = new List<ZALRIVAN.AIActionInfo>
                {
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.HideInHidingSpot, ZALRIVAN.AIActionEndType.EndOfAction, 0f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.HidingInHidingSpot, ZALRIVAN.AIActionEndType.EndOfAction, 0f),
                };
                break;
            case PurpleBonnieState.Stunned:
                m_queuedActions = new List<ZALRIVAN.AIActionInfo>
                {
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.IdleBlind, 4f, 0f),
                };
                break;
            case PurpleBonnieState.GrabOswald:
                m_queuedActions = new List<ZALRIVAN.AIActionInfo>
                {
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.HasOswaldHostage_QuickTime, ZALRIVAN.AIActionEndType.EndOfAction, 0f),
                };
                break;
        }
        // With an empty queue (Idling), GetCurrentActionInfo returns a fresh default AIActionInfo.
        m_actionTimer = new Timer(GetCurrentActionInfo.duration, 1, false);
        InitializeCurrentAction();
    }

    /// <summary>
    /// The queue must not be empty, because List.RemoveAt(0) throws on an empty list;
    /// PlayNextAction checks for this.
    /// </summary>
    public void RemoveFirstAction()
    {
        m_queuedActions.RemoveAt(0);
        if (HasQueuedAction)
        {
            InitializeCurrentAction();
        }
    }

    public void ClearActions()
    {
        m_queuedActions.Clear();
    }


    /// <summary>
    /// Drops only a leading Idle; Idle actions further back stay in the queue.
    /// </summary>
    public void RemoveFirstIfIdle()
    {
        // Simplify action queue to remove redundant actions
        if (m_queuedActions.Count > 0)
        {
            if (m_queuedActions[0].actions == ZALRIVAN.AI.AIActions.Idle)
            {
                RemoveFirstAction();
            }
        }
    }

    /// <summary>
    /// The displaced action stays next in line and is initialized again once PlayNextAction reaches
    /// it. Pass init false to push the action without running its entry effects yet.
    /// </summary>
    public void AddPriorityAction(ZALRIVAN.AIActionInfo insertedAction, bool init = true)
    {
        m_queuedActions.Insert(0, insertedAction);
        if (init)
        {
            InitializeCurrentAction();
        }
    }

    public void AddPriorityAction(ZALRIVAN.AIActionInfo[] insertedActions, bool init = true)
    {
        // Keeps the array's order, so its first element becomes the current action.
        m_queuedActions.InsertRange(0, insertedActions);

        if (init)
        {
            InitializeCurrentAction();
        }
    }


    void UpdateFlags()
    {
        if (PurpleBonnie.CurrentRoom != m_currentRoom)
            PurpleBonnie.CurrentRoom = m_currentRoom;

        // An empty or null room never counts as shared, even if Oswald's room is also empty.
        m_sameRoom = !string.IsNullOrEmpty(PurpleBonnie.CurrentRoom) && PurpleBonnie.CurrentRoom.Equals(Oswald.CurrentRoom);

        // Capture blocking applies only while both are in the same room.
        if (!m_sameRoom)
            SetBlockingCapture(false);
    }

    void SetVisiblity()
    {
        // Shows the sprite only when the room is known, a LocationManager exists, and its visible
        // room matches; m_isVisible stores the same result.
        this.PurpleBonnie.GetSpriteRenderer.enabled = m_isVisible = m_currentRoom != string.Empty && SingletonMB<LocationManager>.Instance && SingletonMB<LocationManager>.Instance.VisibleRoomName == m_currentRoom;
    }

    /// <summary>
    /// Runs when a spot list is enabled. If hiding is allowed and spots exist, a roll below
    /// m_appearChance hides; for example, with a chance of 0.2, a roll of 0.15 hides and 0.5 stays
    /// idle.
    /// </summary>
    void OnHidingSpotsChanged(List<PurpleBonnieHidingSpot> spots)
    {
        if (!m_canHide)
            return;

        if (spots.Count <= 0)
            return;

        SetBlockingCapture(false);

        if (UnityEngine.Random.Range(0f, 1f) < m_appearChance)
        {
            // Going idle first, when not already idle, reactivates the previous spot's objects
            // before m_hidingSpot is replaced.
            SetStateIdle(true);
            this.UpdateHiding(ref spots);
            SetStateHiding(true);
        }
        else
            SetStateIdle(true);
    }

    void OnHidingSpotsDisabled()
    {
        SetStateIdle(true);
    }


    void UpdateHiding(ref List<PurpleBonnieHidingSpot> spots)
    {
        // Random.Range with integer arguments excludes the upper bound, so the result is a valid
        // index from 0 to Count-1.
        int rand = UnityEngine.Random.Range(0, spots.Count);
        m_hidingSpot = spots[rand];
        this.m_hidingSpotTypeIndex = (int)m_hidingSpot.type;
    }

    public void CreateNoise()
    {
        if (!CreatingNoise)
            return;

        // Scaled by frame time, so the total added is about 20 per second; at 60 fps each frame
        // adds roughly 0.33.
        var multiplier = m_noiseMultiplier * Time.deltaTime;
        SingletonMB<NoiseSystem>.Instance.AddNoise(multiplier);
    }

    /// <summary>
    /// Called every frame. It pushes a dialogue wait while a text box is shown and the enemy is in
    /// another room, and pops the wait when the box closes.
    /// </summary>
    public void PauseForDialogue()
    {
        if (!IsSameRoom && SingletonMB<TextBox>.Instance && SingletonMB<TextBox>.Instance.IsInView && !IsCurrentAction(ZALRIVAN.AI.AIActions.IdleWaitDialogue))
        {
            // The wait uses the Custom end type, so neither the EndOfAction path nor the Duration
            // path in Update ends it; only this method removes it.
            AddPriorityAction(new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.IdleWaitDialogue, ZALRIVAN.AIActionEndType.Custom, 4f));
        }
        else if (IsCurrentAction(ZALRIVAN.AI.AIActions.IdleWaitDialogue) && SingletonMB<TextBox>.Instance && !SingletonMB<TextBox>.Instance.IsInView)
        {
            RemoveFirstAction();
        }
    }

    /// <summary>
    /// Applies the entry effects of the head action once, when it becomes current. Most cases stop
    /// movement and set the idle animation; actions not listed get no entry effect.
    /// </summary>
    public void InitializeCurrentAction()
    {
        switch (GetCurrentAction)
        {
            case ZALRIVAN.AI.AIActions.Idle:
                this.PurpleBonnie.StopAnimName = PurpleBonnie.IdleAnimName;

                // Replaces transform components for no movement
                this.PurpleBonnie.Stop();
                this.PurpleBonnie.StopNavMesh();
                break;
            case ZALRIVAN.AI.AIActions.IdleWaitDialogue:
                this.PurpleBonnie.StopAnimName = PurpleBonnie.IdleAnimName;
                this.PurpleBonnie.Stop();
                this.PurpleBonnie.StopNavMesh();
                break;
            case ZALRIVAN.AI.AIActions.IdleScream:
                this.PurpleBonnie.StopAnimName = PurpleBonnie.IdleAnimName;
                this.PurpleBonnie.screamSFX?.Play();

                // Replaces transform components for no movement
                this.PurpleBonnie.Stop();
                this.PurpleBonnie.StopNavMesh();
                break;
            case ZALRIVAN.AI.AIActions.IdleLaugh:
                this.PurpleBonnie.StopAnimName = PurpleBonnie.IdleAnimName;
                this.PurpleBonnie.laughSFX?.Play();

                // Replaces transform components for no movement
                this.PurpleBonnie.Stop();
                this.PurpleBonnie.StopNavMesh();
                break;

            case ZALRIVAN.AI.AIActions.IdleLaughChance:
                this.PurpleBonnie.StopAnimName = PurpleBonnie.IdleAnimName;
                // Laughs on about one call in ten.
                if (UnityEngine.Random.Range(0.0f, 1.0f) < 0.1f)
                    this.PurpleBonnie.laughSFX?.Play();

                // Replaces transform components for no movement
                this.PurpleBonnie.Stop();
                this.PurpleBonnie.StopNavMesh();
                break;
            case ZALRIVAN.AI.AIActions.IdleBusy:
                this.PurpleBonnie.StopAnimName = PurpleBonnie.IdleAnimName;

                this.PurpleBonnie.searchSFX?.Play();

                // Replaces transform components for no movement
                this.PurpleBonnie.Stop();
                this.PurpleBonnie.StopNavMesh();
                break;
            // This empty case falls through to IdleBlind and shares its behaviour.
            case ZALRIVAN.AI.AIActions.IdleLookAround:

            case ZALRIVAN.AI.AIActions.IdleBlind:
                this.PurpleBonnie.StopAnimName = PurpleBonnie.IdleAnimName;

                // Replaces transform components for no movement
                this.PurpleBonnie.Stop();
                this.PurpleBonnie.StopNavMesh();
                break;

            case ZALRIVAN.AI.AIActions.HasOswaldHostage_QuickTime:
                this.PurpleBonnie.StopAnimName = string.Empty;
                this.PurpleBonnie.Stop();
                this.PurpleBonnie.StopNavMesh();
                // Plays the grab animation, then queues its loop to follow, and disables the
                // player until the Stunned state gives control back.
                this.PurpleBonnie.SafeSetAction(this.PurpleBonnie.OswaldGrabAnimName);
                this.PurpleBonnie.GetCustomAnimator.Enqueue(this.PurpleBonnie.OswaldGrabAnimNameLoop);

                SingletonMB<GameManager>.Instance.DisablePlayerAndCacheDirection();
                break;

            case ZALRIVAN.AI.AIActions.BonnieTyingUpIgnorePlayer:
                this.PurpleBonnie.StopAnimName = PurpleBonnie.TyingChildAnimName;
                // Replaces transform components for no movement
                this.PurpleBonnie.Stop();
                this.PurpleBonnie.StopNavMesh();
                break;
            case ZALRIVAN.AI.AIActions.CreateNoise:
                this.PurpleBonnie.StopAnimName = PurpleBonnie.IdleAnimName;
                this.PurpleBonnie.Stop();
                this.PurpleBonnie.StopNavMesh();
                // A single burst of 100 at this position and room, separate from the per-frame
                // noise added by CreateNoise.
                SingletonMB<NoiseSystem>.Instance?.AddNoise(100f, this.PurpleBonnie.Position, m_currentRoom);
                break;
            default:
                break;

        }

        // Restarts the timer so each Duration action gets its full time, including actions resumed
        // after a priority push.
        if (GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.Duration)
        {
            m_actionTimer = new Timer(GetCurrentActionInfo.duration, 1, false);
        }
    }

    public ZALRIVAN.AI.AIActions GetCurrentAction => GetCurrentActionInfo.actions;
    /// <summary>
    /// Returns a default AIActionInfo when the queue is empty, so GetCurrentAction never indexes an
    /// empty list.
    /// </summary>
    public ZALRIVAN.AIActionInfo GetCurrentActionInfo => HasQueuedAction ? m_queuedActions[0] : new ZALRIVAN.AIActionInfo();

    /// <summary>
    /// Matches the action anywhere in the queue, not only at the head.
    /// </summary>
    public bool ContainsAction(ZALRIVAN.AI.AIActions action)
    {
        return (m_queuedActions != null && m_queuedActions.Where(a => a.actions == action).Count() > 0);
    }

    public bool IsCurrentAction(ZALRIVAN.AI.AIActions action)
    {
        return (m_queuedActions != null && m_queuedActions.Count > 0) && GetCurrentAction == action;
    }

    /// <summary>
    /// True when the head matches any entry in the array; an empty queue or an empty array gives
    /// false.
    /// </summary>
    public bool IsCurrentAction(ZALRIVAN.AI.AIActions[] actions)
    {
        if (m_queuedActions != null && m_queuedActions.Count > 0)
        {
            foreach (var action in actions)
            {
                if (action == GetCurrentAction)
                    return true;
            }
        }
        return false;
    }


    /// <summary>
    /// Unlike RemoveFirstAction, this does nothing harmful on an empty queue.
    /// </summary>
    public void PlayNextAction()
    {
        if (m_queuedActions != null && m_queuedActions.Count > 0)
        {
            m_queuedActions.RemoveAt(0);
        }

        if (HasQueuedAction)
        {
            InitializeCurrentAction();
        }
    }

    public void PlayState(PurpleBonnieState newState)
    {
        SetState(newState, true);
    }

    /// <summary>
    /// Visibility updates every frame, even before initialization; everything else waits for the
    /// nav mesh locations and the first state.
    /// </summary>
    void Update()
    {
        if (this.PurpleBonnie)
        {
            SetVisiblity();
        }

        // wait until the navmesh grid is not null
        if (!NavMeshLocations.Instance || m_currentState == PurpleBonnieState.Uninitialized) return;

        UpdateFlags();
        PauseForDialogue();
        CreateNoise();

        // While grabbing Oswald and the chasing Bonnie shares the room, any active smash QTE is
        // expired and marked consumed.
        if (!CanTriggerQTE && IsGrabbingOswald && SingletonMB<QuickTimeController>.Instance.HasActiveSmashEvent)
        {
            this.PurpleBonnie.captureEffect[HidingSpotTypeIndex].QTESpawned.ExpireTimerForced();
            SingletonMB<QuickTimeController>.Instance.ActiveQTESmash.consumed = true;
        }
        switch (this.m_currentStateMode)
        {
            case ZALRIVAN.AIStateMode.Ready:
                this.PurpleBonnie.Stop();
                this.PurpleBonnie.StopNavMesh();
                m_currentStateMode = ZALRIVAN.AIStateMode.Process;
                break;
            case ZALRIVAN.AIStateMode.Process:
                // Both branches return to Ready, so with an empty queue the mode alternates and
                // movement is stopped again every other frame.
                if (!HasQueuedAction)
                {
                    switch (m_currentState)
                    {
                        case PurpleBonnieState.Hiding:
                            m_currentStateMode = ZALRIVAN.AIStateMode.Ready;
                            break;

                        default:
                            m_currentStateMode = ZALRIVAN.AIStateMode.Ready;
                            break;
                    }
                }
                break;
        }

        // Runs the per-frame work of the head action; EndOfAction actions are dequeued the same
        // frame, so this work runs once for them.
        if (HasQueuedAction)
        {
            switch (GetCurrentAction)
            {
                case ZALRIVAN.AI.AIActions.HasOswaldHostage_QuickTime:
                    // Spawns the capture effect, or fires its consumed event when another Bonnie
                    // makes the QTE unavailable.
                    if (CanTriggerQTE)
                        this.PurpleBonnie.captureEffect[HidingSpotTypeIndex].Spawn();
                    else
                        this.PurpleBonnie.captureEffect[HidingSpotTypeIndex].OnConsumed.Invoke();

                    // end of action
                    if (GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.EndOfAction)
                    {
                        PlayNextAction();
                    }

                    break;

                case ZALRIVAN.AI.AIActions.HideInHidingSpot:
                    // Moves the enemy to the spot, aligns the sprite for that spot type, and hides
                    // the spot's original objects.
                    if (m_hidingSpot != null)
                        this.PurpleBonnie.gameObject.transform.position = m_hidingSpot.transform.position;

                    if (m_hidingSpot != null && m_hidingSpot.spriteTransform != null)
                    {
                        this.PurpleBonnie.m_sprite[HidingSpotTypeIndex].gameObject.transform.position = m_hidingSpot.spriteTransform.position;
                        this.PurpleBonnie.m_sprite[HidingSpotTypeIndex].gameObject.transform.localRotation = m_hidingSpot.spriteTransform.localRotation;
                        this.PurpleBonnie.m_sprite[HidingSpotTypeIndex].gameObject.transform.localScale = m_hidingSpot.spriteTransform.localScale;
                    }
                    if (m_hidingSpot != null && m_hidingSpot.originalObjects != null && m_hidingSpot.originalObjects.Count > 0)
                        foreach (var origObj in m_hidingSpot?.originalObjects)
                            if (origObj != null)
                                origObj?.SetActive(false);

                    // end of action
                    if (GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.EndOfAction)
                    {
                        PlayNextAction();
                    }
                    break;
                case ZALRIVAN.AI.AIActions.HidingInHidingSpot:
                    // Arms the jumpscare trigger and shows the enemy; the hiding sprite appears
                    // only after the scene fade ends.
                    this.PurpleBonnie.m_jumpscareProximityTrigger[HidingSpotTypeIndex].enabled = true;
                    this.PurpleBonnie.gameObject.SetActive(true);

                    // end of action
                    if (GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.EndOfAction)
                    {
                        PlayNextAction();
                    }

                    StartCoroutine(SetBonnieSpriteWithDelay());
                    break;
                default:

                    // end of action
                    if (GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.EndOfAction)
                    {
                        PlayNextAction();
                    }
                    break;
            }
        }


        // Dequeues a Duration action when m_actionTimer.Run() returns false; the head checked here
        // can be the one that replaced an EndOfAction head earlier in this frame.
        if (HasQueuedAction && GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.Duration && !m_actionTimer.Run())
        {
            PlayNextAction();
        }

        if (showDebugOverlay)
        {
            DebugTextOverlay.ShowTextL(
                $"AI State: {m_currentState.ToString()}",
                $"Current Action: {(m_queuedActions == null || m_queuedActions.Count <= 0 ? "None" : m_queuedActions[0].actions.ToString())}",
                $"Current Room: {m_currentRoom}"
            );

            if (this.PurpleBonnie.NavigationAgent.hasPath && this.PurpleBonnie.NavigationAgent.isActiveAndEnabled)
            {
                DebugTextOverlay.ShowTextL(
                    $"Remaining Distance: {ZALRIVAN.NavMeshAgentHelper.GetRemainingDistance(this.PurpleBonnie.NavigationAgent)}"
                );
            }
        }
    }

    /// <summary>
    /// Waits frame by frame while a scene is loading, then shows the hiding sprite for the current
    /// spot type.
    /// </summary>
    public IEnumerator SetBonnieSpriteWithDelay()
    {
        while (SingletonMB<SceneFader>.Instance.LoadingScene)
        {
            yield return null;
        }
        this.PurpleBonnie.m_hidingSprite[HidingSpotTypeIndex].SetActive(true);
    }
}

/// <summary>
/// Thin wrappers for scene hooks; each does nothing when no controller instance exists.
/// </summary>
public class PurpleBonnieControllerUtility : UnityEngine.MonoBehaviour
{
    #region [Methods]
    public static void SetPurpleBonnieHiding() => SingletonMB<PurpleBonnieController>.Instance?.SetStateHiding(true);

    public static void SetPurpleBonnieIdle() => SingletonMB<PurpleBonnieController>.Instance?.SetStateIdle(true);

    public static void SetPurpleBonnieGrabOswald() => SingletonMB<PurpleBonnieController>.Instance?.SetStateGrabOswald(true);

    public static void SetCreatingNoise(bool isActive) => SingletonMB<PurpleBonnieController>.Instance?.SetCreatingNoise(isActive);

    public void EnableAI() => SingletonMB<PurpleBonnieController>.Instance?.EnableAI();

    public static void ToggleCanHide(bool flag) => SingletonMB<PurpleBonnieController>.Instance?.ToggleCanHide(flag);
    /// <summary>
    /// Enabling must come first, because TryRun fails while the AI is disabled.
    /// </summary>
    public void EnableAndInitializeAI()
    {
        SingletonMB<PurpleBonnieController>.Instance?.EnableAI();
        SingletonMB<PurpleBonnieController>.Instance?.TryRun();
    }

    /// <summary>
    /// Moves the nav agent with NavMeshAgent.Warp rather than walking it there.
    /// </summary>
    public void TeleportToTarget(Transform target)
    {
        SingletonMB<GameManager>.Instance?.PurpleBonnie?.NavigationAgent?.Warp(target.position);
    }

    public void SetBlockingCapture(bool flag) => SingletonMB<PurpleBonnieController>.Instance?.SetBlockingCapture(flag);
    #endregion
}

#region Lists
/// <summary>
/// Describes one spot: where to stand, how to place the sprite, which scene objects to hide, and
/// which type index selects the per-type assets.
/// </summary>
[Serializable]
public class PurpleBonnieHidingSpot
{
    public Transform transform;
    public Transform spriteTransform;
    public List<GameObject> originalObjects;
    public PurpleBonnieHidingSpotType type;
}

/// <summary>
/// The events are static, so every list shares them. Enabling a non-empty list offers its spots to
/// the controller, and disabling any list sends the controller to Idling.
/// </summary>
public class PurpleBonnieHidingSpotList : MonoBehaviour
{
    #region [Serializable Data]
    [SerializeField] private List<PurpleBonnieHidingSpot> m_Spots = new List<PurpleBonnieHidingSpot>();
    #endregion [Serializable Data]

    public static Action<List<PurpleBonnieHidingSpot>> OnAddSpots;
    public static Action OnSpotsDisabled;

    #region [Unity Functions]
    void OnEnable()
    {
        if (m_Spots.Count > 0)
        {
            OnAddSpots?.Invoke(m_Spots);
        }
    }

    void OnDisable()
    {
        OnSpotsDisabled?.Invoke();
    }
    #endregion [Unity Functions]
}
#endregion Lists

/// <summary>
/// Marks a search point and the direction to face there.
/// </summary>
public class BonnieSearchTag : MonoBehaviour
{
    public string SearchDirection = string.Empty;
}

#region Serializable
/// <summary>
/// Serializable copy of a ChicaSearchTag's data together with its room and world position.
/// </summary>
[Serializable]
public class SaveChicaSearchTag
{
    public string Room;
    public string SearchDirection;
    public Vector3 Position;
    public Vector3 Offset;
}
#endregion Serializable

#region Engine Classes
public class ChicaSearchTag : MonoBehaviour
{
    public string SearchDirection = string.Empty;
    public Vector3 Offset = Vector3.zero;

    /// <summary>
    /// Stores the first child's local position as the offset; with no children, the previous offset
    /// is kept.
    /// </summary>
    public void CopyChildPosition()
    {
        if (transform.childCount > 0)
        {
            Offset = transform.GetChild(0).localPosition;
        }
    }
}
#endregion Engine Classes
