/*
 * Abstract singleton base for an animatronic that holds its action queue, its patrol path and its
 * room targeting, which concrete controllers drive. SetState resets the state mode and strips door
 * steps from the queue. It then fills the queue either from the subclass's predefined actions for
 * the state or from an explicit array, and restarts the action timer for the first action. Target
 * data flows from a GeneratedPatrolPath into TargetRoom and m_targetPosition. When the path's
 * initial waypoints run out, a new one-room path is built toward an adjacent room that the patrol
 * brain picks. Assigning CurrentRoom passes the room to the patrol brain so its visit history
 * stays current. Instances add themselves to LocationManager's active controller list on Awake and
 * remove themselves on OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using ZALRIVAN;
using AI = ZALRIVAN.AI;
using ZALRIVAN.AI;
using LazyMagic.LazyClasses;
using NoxLibrary;
using Random = UnityEngine.Random;
using UnityEngine.AI;

public abstract class AnimatronicController<T> : SingletonMB<T>, IAnimatronicController where T : MonoBehaviour {
    
    public AnimatronicState CurrentAnimatronicState => m_currentState;

    #region Action Related
    /// <summary>
    /// Index 0 is the current action. LoadActions replaces the whole list, while ClearDoorActions
    /// removes entries in place.
    /// </summary>
    protected List<AIActionInfo> m_queuedActions = new List<AIActionInfo>();
    #endregion

    protected string TargetRoom {
        get => m_targetRoom;
        set => m_targetRoom = value;
    }

    public string GetTargetRoom => m_targetRoom;

    public DoorUseInfo CurrentDoor => currentDoor;
    
    public bool HasQueuedAction => m_queuedActions != null && m_queuedActions.Count > 0;
    
    public AI.AIActions GetCurrentAction => GetCurrentActionInfo.actions;
    
    /// <summary>
    /// With an empty queue this returns default, so GetCurrentAction gives the enum's default value
    /// and the duration is 0.
    /// </summary>
    public AIActionInfo GetCurrentActionInfo => HasQueuedAction ? m_queuedActions[0] : default;
    
    public bool IsReadyForNextPatrol => m_doNextPatrol;
    
    /// <summary>
    /// The teleport flag counts only while a next patrol is pending.
    /// </summary>
    public bool IsNextPatrolTeleport => m_doNextPatrol && m_doNextPatrolTeleport;
    
    public string GetNextPatrolIdentifier => m_doNextPatrol ? m_doNextPatrolIdentifier : string.Empty;
    
    public bool IsSameRoom => m_sameRoom;
    
    public string CurrentRoom {
        get => m_currentRoom;
        // The setter stores the room and reports it to the brain in one expression. The brain
        // ignores null, empty, and repeats of its current room, so only real room changes advance
        // its iteration counter.
        protected set => GetPatrolBrain.OnRoomEnter(m_currentRoom = value);
    }
    
    public bool AIEnabled => m_aiEnabled;
    
    public bool IsAtDoor => m_atDoor;
    
    public int PatrolPathIndex => m_patrolPathIndex;

    /// <summary>
    /// This is the elapsed time of the timer that LoadActions recreates for the first action. It is
    /// 0 when nothing is queued.
    /// </summary>
    public float CurrentActionDuration =>
        HasQueuedAction ? m_actionTimer.elapsedSeconds : 0f;

    /// <summary>
    /// ToArray returns a copy, so callers cannot change the queue through this property.
    /// </summary>
    public AIActionInfo[] QueuedActions =>
        HasQueuedAction ? m_queuedActions.ToArray() : new AIActionInfo[0];

    public GeneratedPatrolPath GeneratedPatrolPath => m_generatedPatrolPath;

    public abstract bool TryRun();

    #region Protected Variables
    protected AnimatronicState m_currentState;
    
    [SerializeField]
    protected bool m_detectionDisabled = false;
    [SerializeField]
    protected AudioClip m_runningFromOther;
    [SerializeField]
    protected AudioClip m_entered;
    [SerializeField]
    protected MixedAudioPlayer m_seen;
    [SerializeField]
    protected AudioClipRandomizer m_searchAudio;

    /// <summary>
    /// Patrol Path that is currently being executed.
    /// </summary>
    protected GeneratedPatrolPath m_generatedPatrolPath;
    
    /// <summary>
    /// Patrol Path Index of m_generatedPatrolPath
    /// </summary>
    protected int m_patrolPathIndex = 0;

    #region States (AI Action Steps)
    protected AIStateMode m_currentStateMode = AIStateMode.Ready;
    #endregion
    
    protected bool m_aiEnabled = false;
    
    #region Timers
    /// <summary>
    /// Pause timer for pause related actions.
    /// </summary>
    protected Timer m_pauseTimer;
    /// <summary>
    /// State timer for main core stuff.
    /// </summary>
    protected Timer m_stateTimer;
    /// <summary>
    /// Door needed timer for all states that require a door to proceed.
    /// </summary>
    protected Timer m_doorTimer;
    /// <summary>
    /// Action timer overall required timer check.
    /// </summary>
    protected Timer m_actionTimer;
    #endregion
    
    #region Object R/W Stuff
    private string m_targetRoom = string.Empty;
    /// <summary>
    /// Current room the animatronic is in.
    /// </summary>
    protected string m_currentRoom;
    
    /// <summary>
    /// The point that the animatronic (mostly) always chases.
    /// </summary>
    protected Vector3 m_targetPosition;
    #endregion
    
    #region Action Related
    /// <summary>
    /// Has data been determined already if the player is still visible
    /// </summary>
    protected bool m_isDetermined = false;
    
    /// <summary>
    /// is the player visible?
    /// </summary>
    protected bool m_isVisible = false;
    
    protected bool m_sameRoom;
    protected bool m_useDoor;
    public string m_nextRoom;
    protected bool m_atDoor;
    protected bool m_doNextPatrol;
    protected bool m_doNextPatrolTeleport = false;
    protected string m_doNextPatrolIdentifier;
    #endregion
    #endregion

    #region Virtual Functions
    public abstract float DEFAULT_DETECT_RANGE { get; }
    public abstract AnimatronicPatrolBrain GetPatrolBrain { get; }

    public abstract SerializableList<PatrolPathNightInformation> LoadedNightConfig_ConfiguredPatrolPaths { get; }
    public abstract PatrolPath LoadedLocationConfig_DefaultPatrolPath { get; }
    public abstract AnimatronicNPC GetAnimatronicNPC { get; }
    
    /// <summary>
    /// Load predefined actions
    /// </summary>
    protected abstract void LoadPredefinedActionsByState();

    /// <summary>
    /// Override function that is called when the animatronic starts a new action. 
    /// </summary>
    public abstract void InitializeCurrentAction();
    #endregion
    
    #region Protected Functions

    [SerializeField]
    protected NavMeshQueryFilter filter_walkable;
    
    /// <summary>
    /// For the system to change states
    /// </summary>
    /// <param name="newState">The new state being changed to.</param>
    /// <param name="strict">State cannot be the same as the new state being set.</param>
    public void SetState(AnimatronicState newState, bool strict = true) {
        SetState(newState, strict, null);
    }
    
    /// <summary>
    /// Set a state for manually preloaded actions.
    /// </summary>
    /// <param name="newState"></param>
    /// <param name="strict"></param>
    /// <param name="actions"></param>
    protected virtual void SetState(AnimatronicState newState, bool strict, AIActionInfo[] actions) {
        // && binds tighter than ||. The method returns when strict is set and the state is
        // unchanged, or whenever the AI is disabled, whatever strict says. For example,
        // strict=false with the same state still resets the mode and reloads the actions.
        if (strict && newState == m_currentState || !m_aiEnabled)
            return;
        
        OnStateChangeBegin(newState);
        
        // OnStateChangeBegin sees the old m_currentState. OnStateChangeEnd runs after the new
        // state is set and the door steps are cleared, but before the actions are loaded.
        m_currentState = newState;
        m_currentStateMode = AIStateMode.Ready;
        
        ClearDoorActions();
        
        OnStateChangeEnd();
        
        // null selects the subclass's per-state defaults. A non-null array replaces the queue
        // directly.
        if (actions == null)
            LoadPredefinedActionsByState();
        else 
            LoadActions(actions);
    } 
    
    protected virtual void OnStateChangeBegin(AnimatronicState newState) {}
    protected virtual void OnStateChangeEnd() {}
    
    
    /// <summary>
    /// Action handler for the dod queue
    /// </summary>
    /// <param name="actions"></param>
    protected virtual void LoadActions(AIActionInfo[] actions) {
        if (actions == null) return;

        m_queuedActions = new List<AIActionInfo>(actions);
        // The timer has to be built after the list is replaced, because it takes the duration of
        // the new first action. An empty array gives default info with duration 0.
        m_actionTimer = new Timer(GetCurrentActionInfo.duration, 1f);
        InitializeCurrentAction();
    }
    
    public void ClearDoorActions() {
        m_useDoor = false;
        m_atDoor = false;

        // i-- after RemoveAt keeps the loop on the element that slid into the removed slot, so
        // adjacent door steps are all caught. For [Idle, UseDoor, IsTurningKnob]: at i=1 UseDoor
        // is removed, i drops to 0, and the next pass checks IsTurningKnob at index 1.
        for (int i = 0; i < m_queuedActions.Count; i++) {
            var type = m_queuedActions[i].actions;
            if (type == AI.AIActions.UseDoor
                || type == AI.AIActions.TryingToUseDoor
                || type == AI.AIActions.IsWalkingToDoorknob
                || type == AI.AIActions.IsTurningKnob)
                m_queuedActions.RemoveAt(i--);
        }
    }

    /// <summary>
    /// Patrol decision that will keep the patrol getting generated.
    /// </summary>
    protected virtual void AIPostPatrolDecision_KeepPatrolling(bool blind = false) {
        // Advances the path and returns flags that say whether the initial waypoints finished and
        // whether a looping section started.
        GeneratedPatrolPath.WaypointEndResultTypes hasReachedInitialEnd =
            m_generatedPatrolPath.TrySetTargetToNextRoom();

        // If the initial waypoints are done and no loop has begun, a fresh one-room path to an
        // adjacent room chosen by the brain replaces the path. Otherwise the path's new target is
        // copied out.
        if (hasReachedInitialEnd.HasFlag(GeneratedPatrolPath.WaypointEndResultTypes.RESULT_INITIAL_WAYPOINT_DONE)
            && !hasReachedInitialEnd.HasFlag(GeneratedPatrolPath.WaypointEndResultTypes
                .RESULT_LOOPING_WAYPOINT_STARTED)) {
            SetupAutomaticPatrolPath();
            SetState(AnimatronicState.Patrolling);
        }
        else {
            TargetRoom = m_generatedPatrolPath.TargetRoomName;
            m_targetPosition = m_generatedPatrolPath.TargetRoomPosition;
            // Blind patrol queues its own three steps, all with awareness 0: walk to the target
            // blind, idle for 5 seconds, then finish the room. strict=false lets the queue reload
            // while the state is already Patrolling.
            if (blind)
                SetState(AnimatronicState.Patrolling, false, new[] {
                    AI.AIActions.GoToTargetRoomBlind.GetEndOfAction(0f),
                    AI.AIActions.IdleBlind.GetDuration(5f, 0f),
                    AI.AIActions.PatrolRoomDone.GetEndOfAction(0f)
                });
            else
                SetState(AnimatronicState.Patrolling);
        }
    }

    protected virtual void PatrolPathSetup(PatrolPath pp) {
        m_generatedPatrolPath = new GeneratedPatrolPath(pp);
    }

    protected virtual void SetupConfiguredPatrolPath() {
        // m_patrolPathIndex must be within the night's configured list. The entry's useDefault
        // flag picks the location's default path over that entry's own paths.
        m_generatedPatrolPath = LoadedNightConfig_ConfiguredPatrolPaths[m_patrolPathIndex].useDefault
            ? new GeneratedPatrolPath(LoadedLocationConfig_DefaultPatrolPath)
            : new GeneratedPatrolPath(LoadedNightConfig_ConfiguredPatrolPaths[m_patrolPathIndex].patrolPaths);
    }

    protected virtual void SetupAutomaticPatrolPath() {
        // The resulting path holds one room, the brain's weighted pick among the rooms adjacent to
        // CurrentRoom.
        PatrolPathSetup(PatrolPath.FromInitialPath(new[] { GetAdjacentPatrolRoom() }));
    }

    protected virtual void TrySetTargetToNextRoom() {
        m_generatedPatrolPath.TrySetTargetToNextRoom();
        UpdateTargetRoomFromGeneratedPath();
    }

    protected virtual void UpdateTargetRoomFromGeneratedPath() {
        TargetRoom = m_generatedPatrolPath.TargetRoomName;
        m_targetPosition = m_generatedPatrolPath.TargetRoomPosition;
    }
    
    public virtual void ForceUpdateNoiseTargetRoomAndPosition() {
        // With no NoiseSystem instance the target room becomes empty. The position is read from
        // the static NoisePosition either way.
        TargetRoom = SingletonMB<NoiseSystem>.Instance?.NoisyRoom ?? string.Empty;
        m_targetPosition = NoiseSystem.NoisePosition;
    }

    protected virtual string GetAdjacentPatrolRoom() {
        NavMeshLocations.TryGetAdjacentRooms(CurrentRoom, out var adjacentRooms);
        return GetPatrolBrain.GetNextPatrolRoom(adjacentRooms);
    }

    public virtual void TeleportToAdjacentRoom() {
        TeleportToRoom(GetAdjacentPatrolRoom());
    }
    public virtual void TeleportToRoom(string roomName) {
        // Replaces the current patrol path with a one-room path, so TargetRoomPosition yields that
        // room's position to warp to.
        PatrolPathSetup(PatrolPath.FromInitialPath(new []{roomName}));
        TeleportToPosition(m_generatedPatrolPath.TargetRoomPosition);
    }
    public virtual void TeleportToPosition(Vector3 position) {
        // Samples the NavMesh within 0.5 units of the position, and warps the agent only if a
        // point is found. If either the sample or the warp fails, an error is logged and the agent
        // is not moved.
        if (NavMesh.SamplePosition(position, out var hit, 0.5f, 1)
            && GetAnimatronicNPC.NavigationAgent.Warp(hit.position))
            Log.QuickDebug($"Successfully teleported {GetAnimatronicNPC.name} @ {hit.position}. Current position: {GetAnimatronicNPC.Position}");
        else
            Log.Error($"Failed to teleport {GetAnimatronicNPC.name} to {m_generatedPatrolPath.TargetRoomPosition}. Current position: {GetAnimatronicNPC.Position}");
    }
    
    #endregion

    protected override void Awake() {
        base.Awake();
        // Registration happens after base.Awake, and OnDestroy removes the controller from the
        // same list.
        LocationManager.ACTIVE_ANIMATRONIC_CONTROLLERS.Add(this);
    }
    
    protected override void OnDestroy() {
        base.OnDestroy();
        LocationManager.ACTIVE_ANIMATRONIC_CONTROLLERS.Remove(this);
    }

    #region Door Related
    public struct DoorUseInfo {
        public InteractableDoor doorUsed;
        public bool isEntering;
        public bool hasExternalAnimation;
    }
    protected DoorUseInfo currentDoor;
    protected bool AllowedToUseDoor;
    protected InteractableDoor currentDoorOld;
    #endregion
}
