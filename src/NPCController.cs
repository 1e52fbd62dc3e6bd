/*
 * Drives one NPC as a two-level queue: a list of states (Idling, Patrolling, Roaming, Talking)
 * and, under the current state, a list of actions whose head is the action being performed.
 * SetState replaces the action list, either with a caller's array or with a fixed list for the
 * state, and InitializeCurrentAction sets up whatever action is at the head. Each frame, Update
 * walks the NPC toward the head's target. It removes the head on arrival, when its duration timer
 * runs out, or at once for end-of-action markers. When the actions run out, it moves to the next
 * queued state or picks a random default sequence. FixedUpdate pushes a door-opening sequence
 * ahead of everything when the agent reaches an off-mesh link, and Update finishes the crossing.
 * EnableAI must come before TryRun or Initialize, which restore the patrol path, position, states
 * and actions from the save (or build new ones), and SaveState writes the same data back when a
 * save starts.
 */
using LazyMagic;
using LazyMagic.LazyClasses;
using MoreMountains.Feedbacks;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Playables;
using UnityEngine.Rendering.Universal;
using static NPCController;

/// <summary>
/// Registered in LocationManager's shared controller list for its lifetime. Update does nothing
/// past visibility while the state is Uninitialized or no NavMeshLocations instance exists, and
/// FixedUpdate does nothing until m_aiEnabled is set.
/// </summary>
public class NPCController : MonoBehaviour, IAnimatronicController
{
    //patrol attributes
    public float fadeDuration = 0.5f;

    /// <summary>
    /// Fallback detection range that ToDetectRange returns for a state with no entry in
    /// m_detectRangeSet. DetectionRange uses 1 instead, so for Talking, which has no default entry,
    /// the two give 0.3 and 1.
    /// </summary>
    public const float DEFAULT_DETECT_RANGE = .3f;

    /// <summary>
    /// Sequence of states still to run, with index 0 as the current one. Update removes the head
    /// and enters the next state when the action list runs dry, and SaveState stores the whole
    /// list.
    /// </summary>
    private List<NPCState> QueuedStates = new();

    /// <summary>
    /// The two state sequences picked with Random.Range(0, Count). With two entries that yields
    /// index 0 or 1 with equal chance, and the second sequence skips Patrolling.
    /// </summary>
    private static readonly List<NPCState[]> DefaultDecisionPath = new()
    {
        new NPCState[] { NPCState.Idling, NPCState.Patrolling, NPCState.Roaming },
        new NPCState[] { NPCState.Idling, NPCState.Roaming },
    };

    /// <summary>
    /// Per-state detection range set in the inspector; serialized values replace these defaults. A
    /// state missing from the dictionary falls back to 0.3 in ToDetectRange or to 1 in
    /// DetectionRange.
    /// </summary>
    [SerializeField]
    private SerializableDictionary<NPCState, float> m_detectRangeSet = new SerializableDictionary<NPCState, float>()
    {
        {NPCState.Uninitialized, DEFAULT_DETECT_RANGE },
        {NPCState.Idling, DEFAULT_DETECT_RANGE },
        {NPCState.Patrolling, DEFAULT_DETECT_RANGE },
        {NPCState.Roaming, DEFAULT_DETECT_RANGE },
    };
    /// <summary>
    /// Looks the state up in the given dictionary and returns DEFAULT_DETECT_RANGE (0.3) when it
    /// has no entry. The dictionary is only read, even though it is passed by ref.
    /// </summary>
    public float ToDetectRange(NPCState state,ref SerializableDictionary<NPCState,float> collection)
    {

        if (collection.TryGetValue(state, out float value))
        {
            return value;
        }

        return DEFAULT_DETECT_RANGE;
    }

    public float IdleStateDetectRange()
    {
        return ToDetectRange(NPCState.Idling, ref m_detectRangeSet);
    }

    public float PatrollingStateDetectRange()
    {
        return ToDetectRange(NPCState.Patrolling, ref m_detectRangeSet);
    }

    /// <summary>
    /// The controlled character. Start reads its agent radius and almost every method dereferences
    /// it, so it must be assigned before Start runs.
    /// </summary>
    public NPC NPC;
    /// <summary>
    /// Last configured path entry whose nPCName matched this GameObject's name during
    /// PatrolPathSetup; it holds that entry's useDefault flag and patrol paths.
    /// </summary>
    private PatrolPathNPCInformation nPCInfo;

    [SerializeField]
    private bool m_detectionDisabled = false;
    [SerializeField]
    private NavMeshQueryFilter filter_walkable;
    /// <summary>
    /// Room sequence the NPC walks. It is null from Start until PatrolPathSetup or a save load
    /// builds it; GoToTargetRoom, PatrolRoomDone and the decision methods read its target room and
    /// IdealAction.
    /// </summary>
    private ZALRIVAN.GeneratedPatrolPath m_generatedPatrolPath;
    /// <summary>
    /// Index into LoadedNpcConfig.ConfiguredNPCPaths. PatrolPathSetup stops at this index, and the
    /// value is saved and restored with the game.
    /// </summary>
    private int m_patrolPathIndex;

    /// <summary>
    /// Changed only by Start and SetState. SaveState and Update both treat Uninitialized as not yet
    /// running.
    /// </summary>
    private NPCState m_currentState = NPCState.Uninitialized;

    /// <summary>
    /// Two-phase flag read by Update. Ready makes the next frame stop the NPC and switch to
    /// Process. Process handles an empty action list or a pending patrol change. SetState and every
    /// arrival set it back to Ready.
    /// </summary>
    private ZALRIVAN.AIStateMode m_currentStateMode = ZALRIVAN.AIStateMode.Ready;

    //Timers
    private Timer
        m_pauseTimer,
        m_stateTimer,
        m_doorTimer,
        m_screamCooldown;

    /// <summary>
    /// Counts down the head action when its end type is Duration. Update advances the queue once
    /// Run returns false, and SaveState stores elapsedSeconds as the current action duration.
    /// </summary>
    private Timer m_actionTimer;

    //internal flags
    private string
        m_targetRoom,
        m_currentRoom = default;
    /// <summary>
    /// Awareness of the head action, or 0 when the queue is empty. Unlike DetectionRange, it
    /// depends on the running action rather than on the state.
    /// </summary>
    public float CurrentDetectionRange => HasQueuedAction == false ? 0 : GetCurrentActionInfo.awareness;

    /// <summary>
    /// Point the movement code in Update walks toward. Update sets its y to the NPC's height before
    /// each distance test, so only horizontal distance counts.
    /// </summary>
    private Vector3 m_targetPosition;
    private bool m_isDetermined;
    private int m_tablesChecked;
    private float m_npcBlockRange = 0.6f;
    /// <summary>
    /// False both for a null list and for an empty one. Readers check this first because
    /// GetCurrentActionInfo returns a default struct when the list is empty.
    /// </summary>
    public bool HasQueuedAction => m_queuedActions != null && m_queuedActions.Count > 0;

    private bool m_isVisible;
    //readonly flags
    public bool Uninitialized => GetAIState().Equals(NPCState.Uninitialized);
    public bool IsIdleMode => GetAIState().Equals(NPCState.Idling);
    public bool IsPatrollingMode => GetAIState().Equals(NPCState.Patrolling);
    public bool IsWonderingMode => GetAIState().Equals(NPCState.Roaming);
    /// <summary>
    /// Range for the current state, with a fallback of 1 for states missing from m_detectRangeSet
    /// rather than the 0.3 that ToDetectRange uses.
    /// </summary>
    public float DetectionRange => m_detectRangeSet.TryGetValue(GetAIState(), out float value) ? value : 1f;


    /// <summary>
    /// True only while NPC.CurrentRoom is non-empty and equals Oswald.CurrentRoom. UpdateFlags
    /// recomputes it every Update, and IsWalkingToDoorknob uses it to decide whether to walk to the
    /// door.
    /// </summary>
    private bool m_sameRoom;
    /// <summary>
    /// Set when the UseDoor action ends. Together with m_atDoor and the agent still sitting on an
    /// off-mesh link, it makes Update finish the crossing.
    /// </summary>
    private bool m_useDoor;
    //Black box internal flags
    public string m_nextRoom;
    /// <summary>
    /// Set by FixedUpdate when the agent first reaches an off-mesh link, so the door sequence is
    /// queued once per link. While it is set, Update marks the entrance door unusable.
    /// </summary>
    private bool m_atDoor;
    /// <summary>
    /// Pending request to switch patrol path, restored from the save. Update applies it the next
    /// time the state mode is Process with actions queued, then clears all three request fields.
    /// </summary>
    private bool m_doNextPatrol = false;
    private bool m_doNextPatrolTeleport = false;
    private string m_doNextPatrolIdentifier;

    /// <summary>
    /// These getters report the pending patrol request; teleport reads false and the identifier
    /// reads empty while no request is pending.
    /// </summary>
    public bool IsReadyForNextPatrol => m_doNextPatrol;
    public bool IsNextPatrolTeleport => m_doNextPatrol && m_doNextPatrolTeleport;
    public string GetNextPatrolIdentifier => m_doNextPatrol ? m_doNextPatrolIdentifier : string.Empty;

    private bool m_aiEnabled = false;

    //Black box
    public NPCState GetAIState() => m_currentState;

    /// <summary>
    /// Returns a copy, so a caller such as SaveState keeps a stable array while the controller goes
    /// on changing the list.
    /// </summary>
    public NPCState[] GetQueuedAIState() => QueuedStates.ToArray();

    public bool IsSameRoom => m_sameRoom;
    public string CurrentRoom => m_currentRoom;
    public bool AIEnabled => m_aiEnabled;
    public bool IsAtDoor => m_atDoor;

    public int PatrolPathIndex => m_patrolPathIndex;
    /// <summary>
    /// Currently running action's duration
    /// </summary>
    public float CurrentActionDuration => HasQueuedAction == false ? 0 : m_actionTimer.elapsedSeconds;

    /// <summary>
    /// A list of queued actions for the AI to perform
    /// </summary>
    public ZALRIVAN.AIActionInfo[] QueuedActions => HasQueuedAction == false ? new ZALRIVAN.AIActionInfo[0] : m_queuedActions.ToArray();

    public ZALRIVAN.GeneratedPatrolPath GeneratedPatrolPath => m_generatedPatrolPath;

    /// <summary>
    /// Adds the controller to LocationManager's list before its own Start and subscribes SaveState
    /// to every save. OnDestroy undoes both, so neither keeps a destroyed controller.
    /// </summary>
    protected void Awake()
    {
        LocationManager.ACTIVE_ANIMATRONIC_CONTROLLERS.Add(this);
        GameLoader.OnSaveGameStarted += SaveState;
    }
    protected void OnDestroy()
    {
        LocationManager.ACTIVE_ANIMATRONIC_CONTROLLERS.Remove(this);
        GameLoader.OnSaveGameStarted -= SaveState;
    }

    // The save keeps what TryRun restores on the loaded night.
    private void SaveState()
    {
        // Nothing is written while the AI is disabled or still Uninitialized, so a save taken
        // before TryRun's delayed setup completes leaves any earlier NPC entries as they were.
        if (!m_aiEnabled || Uninitialized)
            return;

        // Every entry is keyed by the loaded NPC config's prefixData, the same key that TryRun and
        // Initialize read back.
        string level = LocationManager.LoadedNpcConfig.prefixData;
        GameSave.Current.NPC_SetAIState(level, GetQueuedAIState());
        GameSave.Current.NPC_SetAIPosition(level, NPC.Position);
        // The path and its index are stored so a load rebuilds the same route instead of calling
        // PatrolPathSetup.
        GameSave.Current.NPC_SetSavePatrolPath(level, m_generatedPatrolPath.ToSavableFormat());
        GameSave.Current.NPC_SetPatrolPathIndex(level, m_patrolPathIndex);
        GameSave.Current.NPC_SetNextPatrolState(level, m_doNextPatrol, m_doNextPatrolTeleport, m_doNextPatrolIdentifier);
        GameSave.Current.NPC_SetQueuedActions(level, QueuedActions);
        // Stores the elapsed seconds of the running action; a load passes this number straight to
        // a new Timer for m_actionTimer.
        GameSave.Current.NPC_SetCurrentActionDuration(level, CurrentActionDuration);
    }
    /// <summary>
    /// These wrappers pass strict through, so by default they do nothing when the NPC is already in
    /// that state.
    /// </summary>
    public void SetStateIdle(bool strict = true)
    {
        SetState(NPCState.Idling, strict);
    }
    public void SetStatePatrolling(bool strict = true)
    {
        SetState(NPCState.Patrolling, strict);
    }
    public void SetStateRoaming(bool strict = true)
    {
        SetState(NPCState.Roaming, strict);
    }
	/// <summary>
	/// WARNING: 'strict' flag: the current state and the new state must NOT be the same
	/// </summary>
	/// <param name="newState"></param>
	/// <param name="strict">If true and the current state Equals the new state than, this method will abort</param>
    public void SetState(NPCState newState, bool strict = true, ZALRIVAN.AIActionInfo[] actions = null)
    {
        // && binds tighter than ||, so this returns when strict is set and the state is unchanged,
        // or whenever the AI is disabled. With strict false, the same state reloads its actions,
        // which LoopState relies on.
        if (strict && newState == m_currentState || m_aiEnabled == false)
        {
            return;
        }

        // Ready mode makes the next Update stop the NPC for one frame before actions are
        // processed.
        m_currentState = newState;
        m_currentStateMode = ZALRIVAN.AIStateMode.Ready;
        // Door steps from the old state are dropped and the door flags are reset before new
        // actions load, so a state change during a crossing leaves no half door sequence queued.
        ClearDoorActions();

        // Without a caller list, the state's fixed list is loaded. For a state with no fixed list,
        // such as Uninitialized, the current list stays (minus its door actions) and its head is
        // started again.
        if (actions == null)
        {
            LoadPredefinedActionsByState();
            return;
        }

        // A caller list replaces the whole queue, and its first entry starts right away.
        LoadActions(actions);
    }
    /// <summary>
    /// Knob-turning time that FixedUpdate gives IsTurningKnob. It is longer than knobDelay (2 s),
    /// so the door opens 0.57 s before that 2.57 s step is over.
    /// </summary>
    public float GetDoorUsageDuration()
    {
        return 2.57f;
    }

    //animation helpers
    public void SetPauseDuration(float duration)
    {
        m_pauseTimer = new Timer(duration);
    }

    /// <summary>
    /// Starts the AI once. It returns false unless EnableAI was called and the state is still
    /// Uninitialized. It then restores from the save when one exists for this config's prefixData,
    /// or builds a fresh path. It returns true although the state is only set later, in the delayed
    /// callback.
    /// </summary>
    public bool TryRun()
    {
        if (AIEnabled == false || !Uninitialized)
        {
            return false;
        }

        string initLog = "Initializing NPC Controller";


        initLog += "\nAttempting to initialize...";
        // A save exists for this NPC config, so the path, index, next-patrol request, position,
        // states and actions all come from it.
        if (GameSave.Current.NPC_HasAIState(LocationManager.LoadedNpcConfig.prefixData))
        {
            initLog += "\nNPC save state detected! loading save state";

            // The path comes from the save rather than from PatrolPathSetup, so the target room
            // stored in the save decides the starting room.
            m_generatedPatrolPath = ZALRIVAN.GeneratedPatrolPath.LoadFromSave(GameSave.Current.NPC_GetSavePatrolPath(LocationManager.LoadedNpcConfig.prefixData));

            //load the patrol path index...we'll use this to set the next patrol path when the player activates the next trigger
            m_patrolPathIndex = GameSave.Current.NPC_GetPatrolPathIndex(LocationManager.LoadedNpcConfig.prefixData);
            m_currentRoom = m_generatedPatrolPath.TargetRoomName;

            //resume the next patrol state if any
            if (GameSave.Current.NPC_TryGetNextPatrolState(LocationManager.LoadedNpcConfig.prefixData, out var natrolState))
            {
                // Without a saved entry, the request is cleared rather than left at its previous
                // value.
                m_doNextPatrol = natrolState.isReady;
                m_doNextPatrolTeleport = natrolState.useTeleport;
                m_doNextPatrolIdentifier = natrolState.identifier;
            }
            else
            {
                m_doNextPatrol = false;
                m_doNextPatrolTeleport = false;
                m_doNextPatrolIdentifier = string.Empty;
            }

            // Starts at the path's target room and is replaced by the saved position when one
            // exists.
            var SpawnPosition = m_generatedPatrolPath.TargetRoomPosition;
            //overwrite the spawn position that comes from the save file
            if (GameSave.Current.NPC_TryGetAIPosition(LocationManager.LoadedNpcConfig.prefixData, out var aiPosition))
            {
                SpawnPosition = aiPosition;
            }

            NPC.Position = SpawnPosition;
            // The object is activated first. Warping and loading actions wait until the
            // NavMeshAgent is active and enabled, because only such an agent can be warped.
            NPC.gameObject.SetActive(true);



            this.InvokeDelayed(new WaitUntil(() => NPC.NavigationAgent.isActiveAndEnabled), () => {
                // Snaps the spawn point to the nearest NavMesh point within 0.5 units on area mask
                // 1 (area index 0). If none is found, the raw point is used.
                if (NavMesh.SamplePosition(SpawnPosition, out NavMeshHit hit, .5f, 1))
                {
                    NPC.NavigationAgent.Warp(hit.position);
                }
                else
                {
                    NPC.NavigationAgent.Warp(SpawnPosition);
                }

                ;
                //now reload the actions
                if (GameSave.Current.NPC_TryGetAIState(LocationManager.LoadedNpcConfig.prefixData, out var savedStates) && savedStates.Length > 0)
                {
                    // An empty or missing saved state list falls back to a random default
                    // sequence, so QueuedStates[0] below always exists.
                    QueuedStates = new(savedStates);
                }
                else
                {
                    QueuedStates = new(DefaultDecisionPath.ElementAt(Random.Range(0, DefaultDecisionPath.Count)));
                }
                // Non-strict, so the saved state loads even when it equals the current one. Saved
                // actions replace the fixed list, and a null array makes SetState load the fixed
                // list instead.
                SetState(QueuedStates[0], false, GameSave.Current.NPC_GetQueuedActions(LocationManager.LoadedNpcConfig.prefixData));
              
                // Replaces the timer SetState just created with one built from the stored current
                // action duration.
                m_actionTimer = new Timer(GameSave.Current.NPC_GetCurrentActionDuration(LocationManager.LoadedNpcConfig.prefixData));
            }
            );
            

            //end of save state loading
        }
        else
        {
            initLog += "\nSetting up new patrol state";
            // No save exists, so the path is built from the config entry at m_patrolPathIndex,
            // which Start set to 0.
            PatrolPathSetup();
            m_currentRoom = m_generatedPatrolPath.TargetRoomName;

            //since this is a new patrol path, we don't need to consider the door actions
            NPC.Position = m_generatedPatrolPath.TargetRoomPosition;
            NPC.gameObject.SetActive(true);

            this.InvokeDelayed(new WaitUntil(() => NPC.NavigationAgent.isActiveAndEnabled), () => {
                // Same NavMesh snap as in the save branch, using the path's target room position.
                if (NavMesh.SamplePosition(m_generatedPatrolPath.TargetRoomPosition, out NavMeshHit hit, .5f, 1))
                {
                    NPC.NavigationAgent.Warp(hit.position);
                }
                else
                {
                    NPC.NavigationAgent.Warp(m_generatedPatrolPath.TargetRoomPosition);
                }

                QueuedStates = new(DefaultDecisionPath.ElementAt(Random.Range(0, DefaultDecisionPath.Count)));
                // This non-strict SetState is what moves the NPC out of Uninitialized; it runs
                // only once the agent is active.
                SetState(QueuedStates[0], false);
			}
            );

            //end of new patrol path init
        }
        ;
        // The log is written right away, before the delayed callback has placed the agent or set a
        // state.
        Log.Message(initLog);

        return true;
    }

    /// <summary>
    /// Must come before TryRun, which returns false otherwise, and before Initialize, whose delayed
    /// SetState does nothing while the AI is disabled.
    /// </summary>
    public void EnableAI()
    {
        m_aiEnabled = true;
    }

    /// <summary>
    /// Oswald must load into the building before this is ran or it will throw exceptions
    /// </summary>
    public void Initialize()
    {
        // Runs the same save-or-new setup as TryRun, without TryRun's enabled and Uninitialized
        // guard, its log or its return value.
        if (GameSave.Current.NPC_HasAIState(LocationManager.LoadedNpcConfig.prefixData))
        {
            m_generatedPatrolPath = ZALRIVAN.GeneratedPatrolPath.LoadFromSave(GameSave.Current.NPC_GetSavePatrolPath(LocationManager.LoadedNpcConfig.prefixData));

            //load the patrol path index...we'll use this to set the next patrol path when the player activates the next trigger
            m_patrolPathIndex = GameSave.Current.NPC_GetPatrolPathIndex(LocationManager.LoadedNpcConfig.prefixData);
            m_currentRoom = m_generatedPatrolPath.TargetRoomName;


            //resume the next patrol state if any
            if (GameSave.Current.NPC_TryGetNextPatrolState(LocationManager.LoadedNpcConfig.prefixData, out var natrolState))
            {
                m_doNextPatrol = natrolState.isReady;
                m_doNextPatrolTeleport = natrolState.useTeleport;
                m_doNextPatrolIdentifier = natrolState.identifier;
            }
            else
            {
                m_doNextPatrol = false;
                m_doNextPatrolTeleport = false;
                m_doNextPatrolIdentifier = string.Empty;
            }

            var SpawnPosition = m_generatedPatrolPath.TargetRoomPosition;
            //overwrite the spawn position that comes from the save file
            if (GameSave.Current.NPC_TryGetAIPosition(LocationManager.LoadedNpcConfig.prefixData, out var aiPosition))
            {
                SpawnPosition = aiPosition;
            }

            NPC.Position = SpawnPosition;
            NPC.gameObject.SetActive(true);



            this.InvokeDelayed(new WaitUntil(() => NPC.NavigationAgent.isActiveAndEnabled), () => {
                if (NavMesh.SamplePosition(SpawnPosition, out NavMeshHit hit, .5f, 1))
                {
                    NPC.NavigationAgent.Warp(hit.position);
                }
                else
                {
                    NPC.NavigationAgent.Warp(SpawnPosition);
                }

                ;
                //now reload the actions
                if (GameSave.Current.NPC_TryGetAIState(LocationManager.LoadedNpcConfig.prefixData, out var savedStates) && savedStates.Length > 0)
                {
                    QueuedStates = new(savedStates);
                }
                else
                {
                    QueuedStates = new(DefaultDecisionPath.ElementAt(Random.Range(0, DefaultDecisionPath.Count)));
                }
                SetState(QueuedStates[0], false, GameSave.Current.NPC_GetQueuedActions(LocationManager.LoadedNpcConfig.prefixData));

                m_actionTimer = new Timer(GameSave.Current.NPC_GetCurrentActionDuration(LocationManager.LoadedNpcConfig.prefixData));
			}
            );
            

            //end of save state loading
        }
        else
        {
            // Fresh path for m_patrolPathIndex, which is normally 0 from Start.
            PatrolPathSetup();
            m_currentRoom = m_generatedPatrolPath.TargetRoomName;

            //since this is a new patrol path, we don't need to consider the door actions
            NPC.Position = m_generatedPatrolPath.TargetRoomPosition;
            NPC.gameObject.SetActive(true);

            this.InvokeDelayed(new WaitUntil(() => NPC.NavigationAgent.isActiveAndEnabled), () => {
                if (NavMesh.SamplePosition(m_generatedPatrolPath.TargetRoomPosition, out NavMeshHit hit, .5f, 1))
                {
                    NPC.NavigationAgent.Warp(hit.position);
                }
                else
                {
                    NPC.NavigationAgent.Warp(m_generatedPatrolPath.TargetRoomPosition);
                }
                ;

                QueuedStates = new(DefaultDecisionPath.ElementAt(Random.Range(0, DefaultDecisionPath.Count)));
                SetState(QueuedStates[0], false);
			}
            );

            //end of new patrol path init
        }
    }

    /// <summary>
    /// Sets the next patrol path and ignores the current one
    /// </summary>
    /// <param name="teleport"></param>
    public void NextPatrolPathButSatisfied(bool teleport = false)
    {
        // Returns when the last configured path is already active. With 3 paths and index 2,
        // Mathf.Min(3, 2) is 2, so nothing changes; from index 0 the index moves to 1.
        if (m_patrolPathIndex == Mathf.Min(m_patrolPathIndex + 1, LocationManager.LoadedNpcConfig.ConfiguredNPCPaths.Count - 1))
        {
            return;
        }
        m_patrolPathIndex = Mathf.Min(m_patrolPathIndex + 1, LocationManager.LoadedNpcConfig.ConfiguredNPCPaths.Count - 1);

        // Rebuilds m_generatedPatrolPath for the new index before the decision below reads its
        // IdealAction.
        PatrolPathSetup();

        // Teleporting warps straight to the target room position, without the NavMesh sampling
        // that TryRun uses.
        if (teleport)
        {
            NPC.NavigationAgent.Warp(m_generatedPatrolPath.TargetRoomPosition);
        }

        //with the new update, NPCs are more independant in what they decide to do
        switch (m_generatedPatrolPath.IdealAction)
        {
            // Both patrolling decisions advance the path's target and reload Roaming non-strictly,
            // so the Roaming actions restart even when the NPC is already roaming.
            case ZALRIVAN.AIPostPatrolDecision.KeepPatrolling:
                m_generatedPatrolPath.TrySetTargetToNextRoom();
                m_targetRoom = m_generatedPatrolPath.TargetRoomName;
                m_targetPosition = m_generatedPatrolPath.TargetRoomPosition;
                SetState(NPCState.Roaming, false);
                break; // continue to next random patrol path!

            case ZALRIVAN.AIPostPatrolDecision.KeepPatrollingBlind:
                m_generatedPatrolPath.TrySetTargetToNextRoom();
                m_targetRoom = m_generatedPatrolPath.TargetRoomName;
                m_targetPosition = m_generatedPatrolPath.TargetRoomPosition;
                SetState(NPCState.Roaming, false);
                break; // continue to next random patrol path!

            // Each idle decision calls SetStateIdle strictly, so an NPC that is already idling
            // keeps its current actions. A decision not listed here leaves the state unchanged.
            case ZALRIVAN.AIPostPatrolDecision.Idle:
                SetStateIdle(true);
                break; // continue to idle state
            case ZALRIVAN.AIPostPatrolDecision.IdleShuffle:
                SetStateIdle(true);
                break; // continue to idle state
            case ZALRIVAN.AIPostPatrolDecision.IdleShuffleBlind:
                SetStateIdle(true);
                break; // continue to idle state
            case ZALRIVAN.AIPostPatrolDecision.IdleHoldStill:
                SetStateIdle(true);
                break; // continue to idle state
            case ZALRIVAN.AIPostPatrolDecision.HoldBusy:
                SetStateIdle(true);
                break; // continue to idle state
        }
        return;
    }
    /// <summary>
    /// Sets the next patrol path only if ready then sets targets and patrol path inside of a decision tree
    /// </summary>
    public void NextPatrolPath(bool teleport = false)
    {
        // Same last-path guard as in NextPatrolPathButSatisfied; this method differs only in the
        // decisions below.
        if (m_patrolPathIndex == Mathf.Min(m_patrolPathIndex + 1, LocationManager.LoadedNpcConfig.ConfiguredNPCPaths.Count - 1))
        {
            return;
        }
        m_patrolPathIndex = Mathf.Min(m_patrolPathIndex + 1, LocationManager.LoadedNpcConfig.ConfiguredNPCPaths.Count - 1);

        PatrolPathSetup();

        if (teleport)
        {
            NPC.NavigationAgent.Warp(m_generatedPatrolPath.TargetRoomPosition);
        }

        //with the new update, NPCs are more independant in what they decide to do
        switch (m_generatedPatrolPath.IdealAction)
        {
            // Both patrolling decisions enter Patrolling with the strict default, so an NPC that
            // is already patrolling keeps its queue but gets the new target fields.
            case ZALRIVAN.AIPostPatrolDecision.KeepPatrolling:
                m_generatedPatrolPath.TrySetTargetToNextRoom();
                m_targetRoom = m_generatedPatrolPath.TargetRoomName;
                m_targetPosition = m_generatedPatrolPath.TargetRoomPosition;
                SetStatePatrolling();
                break; // continue to next random patrol path!

            case ZALRIVAN.AIPostPatrolDecision.KeepPatrollingBlind:
                m_generatedPatrolPath.TrySetTargetToNextRoom();
                m_targetRoom = m_generatedPatrolPath.TargetRoomName;
                m_targetPosition = m_generatedPatrolPath.TargetRoomPosition;
                SetStatePatrolling();
                break; // continue to next random patrol path!

            // The idle decisions also use the strict default and have no effect on an NPC that is
            // already idling.
            case ZALRIVAN.AIPostPatrolDecision.Idle:
                SetStateIdle();
                break; // continue to idle state
            case ZALRIVAN.AIPostPatrolDecision.IdleShuffle:
                SetStateIdle();
                break; // continue to idle state
            case ZALRIVAN.AIPostPatrolDecision.IdleShuffleBlind:
                SetStateIdle();
                break; // continue to idle state
            case ZALRIVAN.AIPostPatrolDecision.IdleHoldStill:
                SetStateIdle();
                break; // continue to idle state
            case ZALRIVAN.AIPostPatrolDecision.HoldBusy:
                SetStateIdle();
                break; // continue to idle state
        }
        return;
    }

    /// <summary>
    /// Replaces the whole state sequence and enters its first state strictly. If that state equals
    /// the current one, SetState returns and the current actions keep running under the new
    /// sequence.
    /// </summary>
    private void NewDecisionPath(NPCState[] states)
    {
        QueuedStates = new List<NPCState>(states);

        SetState(QueuedStates[0], true);
    }

    /// <summary>
    /// Select the room that this NPC will go for the next time they end their roaming AI
    /// </summary>
    /// <param name="targetIdentifier"></param>
    /// <returns></returns>
    public bool TrySetPatrolPath(string targetIdentifier, bool teleport = false)
    {
        // Always reports true. A missing identifier or an unchanged index is handled inside
        // SetPatrolPath, which logs it.
        SetPatrolPath(targetIdentifier, teleport);
        return true;
    }
    /// <summary>
    /// Changes the patrol path the NPC uses to travel from point to point.
    /// Note, this will remove and differed patrol actions by restarting the state and removing actions
    /// </summary>
    /// <param name="targetIdentifier"></param>
    public void SetPatrolPath(string targetIdentifier, bool teleport = false)
    {
        // Stays -1 unless a configured entry's patrol path identifier matches. Both sides are
        // lower-cased, so case differences are ignored, and the scan covers the entries for every
        // NPC name.
        int targetIndex = -1;
        //update the patrol states
        for (int i = 0; i < LocationManager.LoadedNpcConfig.ConfiguredNPCPaths.Count; i++)
        {
            if (!LocationManager.LoadedNpcConfig.ConfiguredNPCPaths[i].patrolPaths.Identifier.ToLower().Equals(targetIdentifier.ToLower()))
            {
                continue;
            }
            targetIndex = i;
            break;
        }

        //if we didn't find the right index fall back to the next patrol path
        if (targetIndex < 0)
        {
            // Falls back to advancing the index by one. That call does nothing when the last path
            // is already active.
            Log.Error("Error, can't find a patrol path with identifier = " + targetIdentifier + " \nWill be using a default patrol path selection (NextPatrolPath)");
            NextPatrolPath(teleport);//default to the next patrol path in the sequence
            return;
        }

        //if the current patrol path is already the target, abort
        if (m_patrolPathIndex == targetIndex)
        {
            // Selecting the active path again is refused, so the NPC keeps its current queue.
            Log.Error($"Failed to set patrol path, patrol path index ({m_patrolPathIndex}) is the same as the target index ({targetIndex})");
            return;
        }

        m_patrolPathIndex = targetIndex;

        // PatrolPathSetup stops at this index only if that entry's nPCName matches this
        // GameObject; otherwise it keeps the last matching entry it passed.
        PatrolPathSetup();

        var path = m_generatedPatrolPath.TargetRoomPosition;

        // Waits until the agent is enabled, active and on the NavMesh. The warp and the state
        // change happen in the callback, after this method has returned.
        this.InvokeDelayed(new WaitUntil(() => NPC.NavigationAgent.enabled && NPC.NavigationAgent.isActiveAndEnabled && NPC.NavigationAgent.isOnNavMesh), () =>
        {
            // With teleport set, a failed 0.5-unit NavMesh sample or a Warp that returns false is
            // only logged, and the state still changes below. Without teleport, the condition
            // short-circuits and the NPC walks.
            if (teleport && (!NavMesh.SamplePosition(m_generatedPatrolPath.TargetRoomPosition, out NavMeshHit hit, .5f, 1) || !NPC.NavigationAgent.Warp(hit.position)))
            {
                Log.Error($"Failed to teleport NPC to {m_generatedPatrolPath.TargetRoomPosition}. Current position: {NPC.Position}");
            }


            // When this single PatrolRoomDone action starts, InitializeCurrentAction runs the new
            // path's IdealAction decision and loads the actions that decision calls for.
            SetState(NPCState.Patrolling, false, new ZALRIVAN.AIActionInfo[]
            {
                new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.PatrolRoomDone, ZALRIVAN.AIActionEndType.EndOfAction, 4f),
            });
        }
        );
    }

    /// <summary>
    /// Builds m_generatedPatrolPath from configured entries whose nPCName equals this GameObject's
    /// name, using the location's default path when useDefault is set. The loop stops at a matching
    /// entry whose index equals m_patrolPathIndex; otherwise the last matching entry wins. With
    /// entries named A, B, A, name A and index 1, entry 0 and then entry 2 are built, and entry 2
    /// is kept. With no match, the path is left unchanged.
    /// </summary>
    private void PatrolPathSetup()
    {
        for (int i = 0; i < LocationManager.LoadedNpcConfig.ConfiguredNPCPaths.Count; i++)
        {
            var patrolPath = LocationManager.LoadedNpcConfig.ConfiguredNPCPaths[i];
            // Entries for other NPCs are skipped before the index test, so an index that points at
            // another NPC's entry never stops the loop.
            if (patrolPath.nPCName != gameObject.name)
            {
                continue;
            }
            nPCInfo = patrolPath;

            if (nPCInfo.useDefault)
            {
                m_generatedPatrolPath = new ZALRIVAN.GeneratedPatrolPath(LocationManager.LoadedLocationConfig.DefaultNPCPatrolPath);
            }
            else
            {
                m_generatedPatrolPath = new ZALRIVAN.GeneratedPatrolPath(nPCInfo.patrolPaths);
            }

            // The break comes after the build, so the entry at m_patrolPathIndex is the one kept.
            if (i == m_patrolPathIndex)
            {
                break;
            }
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Resets the path index and timers. m_currentRoom ends as an empty string, which
        // SetVisiblity treats as no room and RoomRoaming waits on.
        m_patrolPathIndex = 0;
        m_tablesChecked = 0;

        m_stateTimer = new Timer(0);
        m_pauseTimer = new Timer(0);
        m_doorTimer = new Timer(2);

        m_currentRoom = null;
        m_generatedPatrolPath = null;
        // Uninitialized keeps Update idle and lets TryRun pass its guard.
        m_currentState = NPCState.Uninitialized;
        m_currentRoom = string.Empty;

        // Layer masks are built from layer names; room_layer is the mask both raycasts in
        // FixedUpdate use to name rooms.
        floor_layer = 1 << LayerMask.NameToLayer("Floor");
        room_layer = 1 << LayerMask.NameToLayer("Room");
        // Saved so Update can restore the radius after a door crossing shrinks it to 0.05.
        defaultNavMeshAgentRadius = NPC.NavigationAgent.radius;
    }

    [SerializeField] private LayerMask floor_layer;
    [SerializeField] private LayerMask room_layer;
    /// <summary>
    /// Runs whenever the AI is enabled, even before initialization. On an off-mesh link, during an
    /// action that allows doors, it queues the door sequence once; otherwise it updates
    /// m_currentRoom from the room collider below the NPC.
    /// </summary>
    void FixedUpdate()
    {
        if (!m_aiEnabled)
        {
            return;
        }

        //if the NPC is on the OffMeshLink...
        if (NPC.NavigationAgent.isOnOffMeshLink && AllowedToUseDoor)
        {
            // m_atDoor makes this block run once per link, so the four door actions are not pushed
            // again on every physics step while the agent waits on the link.
            if (m_atDoor == false)
            {
                //find out where they are
                if (Physics.Raycast(NPC.NavigationAgent.path.corners[0], Vector3.down, out var hit, 3f, room_layer))
                {
                    // Casts 3 units down from the first corner of the agent's path, and the room
                    // collider hit there names the room behind the door. With no hit, m_nextRoom
                    // keeps its previous value.
                    m_nextRoom = hit.transform.name;
                }

                m_atDoor = true;
                // A distance of 0 turns off player interaction until Update sets it back to 0.5
                // after the crossing.
                NPC.ProximityTrigger.MaxDistance = 0;//remove the ability for the player to interact with the NPC
                float duration = GetDoorUsageDuration(); //indicates how long it will take for the NPC to get to the door & use it

                // When Oswald is in the room being entered, the knob time is kept at 1.6 s or
                // more. With the 2.57 s from GetDoorUsageDuration, Mathf.Max leaves it at 2.57.
                if (Oswald.CurrentRoom == m_nextRoom)
                {
                    duration = Mathf.Max(duration, 1.6f);
                }

                // Inserted ahead of the current action and started at once: walk to the knob, turn
                // it for the computed time, push through for 0.8 s, then UseDoor, which Update
                // ends by flagging the crossing.
                AddPriorityAction(new ZALRIVAN.AIActionInfo[] {
                    AIActionHelper.GetEndOfAction(ZALRIVAN.AI.AIActions.IsWalkingToDoorknob),
                    AIActionHelper.GetDuration(ZALRIVAN.AI.AIActions.IsTurningKnob, duration),
                    AIActionHelper.GetDuration(ZALRIVAN.AI.AIActions.TryingToUseDoor, .8f),
                    AIActionHelper.GetEndOfAction(ZALRIVAN.AI.AIActions.UseDoor),
                });
            }
        }
        else
        {
            // Casts from one unit above the NPC, 5 units down against room_layer, and takes the
            // name of the collider hit as the current room. With no hit, the previous room stays.
            if (Physics.Raycast(NPC.Position + Vector3.up, Vector3.down, out var hit, 5f, room_layer))
            {
                m_currentRoom = hit.collider.name;
            }
        }
    }

    /// <summary>
    /// Replaces the queue with the given actions, starts the timer with the first action's duration
    /// and sets up that action. A null array changes nothing. An empty array leaves an empty queue,
    /// and the timer gets the duration from the default struct.
    /// </summary>
    private void LoadActions(ZALRIVAN.AIActionInfo[] actions)
    {
        if (actions == null)
        {
            return;
        }
        // Copied into a new list, so later inserts and removals leave the caller's array
        // untouched.
        m_queuedActions = new List<ZALRIVAN.AIActionInfo>(actions);

        m_actionTimer = new Timer(GetCurrentActionInfo.duration);

        InitializeCurrentAction();
    }
    /// <summary>
    /// Replaces the queue with the fixed list for m_currentState, then starts the timer and the
    /// head action. A state with no case here keeps the existing list.
    /// </summary>
    private void LoadPredefinedActionsByState()
    {
        switch (m_currentState)
        {
            case NPCState.Idling:
                // Integer Random.Range excludes its maximum, so this yields 1, 2 or 3 with equal
                // chance. The default label shares case 1's list.
                switch (Random.Range(0, 3) + 1) //it was int+1 kill me
                {
                    default:
                    case 1:
                        //idle
                        m_queuedActions = new()
                        {
                            new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.Idle, 1f, 4f),
                            new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.Idle, 2f, 4f),
                            new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.Idle, .5f, 4f),
                        };
                        break;
                    case 2:
                        //cowardly idle
                        m_queuedActions = new()
                        {
                            new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.Idle, 3f, 4f),
                            new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.RoomRoaming, 2f, 4f),
                        };
                        break;
                    // Ends with PatrolRoomDoneNoDecision, which moves the path's target on to its
                    // next room when it starts.
                    case 3:
                        //cowardly idle
                        m_queuedActions = new()
                        {
                            new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.Idle, 3f, 4f),
                            new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.PatrolRoomDoneNoDecision, ZALRIVAN.AIActionEndType.EndOfAction, 4f),
                        };
                        break;
                }
                break;
            case NPCState.Patrolling:
                // Eight rounds of: idle, wander in the room, walk to the path's target room, then
                // PatrolRoomDoneNoDecision to pick the next room. The in-room wandering alternates
                // between 2 and 5. The closing LoopState reloads this same list.
                m_queuedActions = new()
                {
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.Idle, 5f, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.RoomRoaming, 2f, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.GoToTargetRoom, ZALRIVAN.AIActionEndType.EndOfAction, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.PatrolRoomDoneNoDecision, ZALRIVAN.AIActionEndType.EndOfAction, 4f),

                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.Idle, 5f, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.RoomRoaming, 5f, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.GoToTargetRoom, ZALRIVAN.AIActionEndType.EndOfAction, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.PatrolRoomDoneNoDecision, ZALRIVAN.AIActionEndType.EndOfAction, 4f),

                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.Idle, 5f, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.RoomRoaming, 2f, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.GoToTargetRoom, ZALRIVAN.AIActionEndType.EndOfAction, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.PatrolRoomDoneNoDecision, ZALRIVAN.AIActionEndType.EndOfAction, 4f),

                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.Idle, 5f, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.RoomRoaming, 5f, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.GoToTargetRoom, ZALRIVAN.AIActionEndType.EndOfAction, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.PatrolRoomDoneNoDecision, ZALRIVAN.AIActionEndType.EndOfAction, 4f),

                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.Idle, 5f, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.RoomRoaming, 2f, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.GoToTargetRoom, ZALRIVAN.AIActionEndType.EndOfAction, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.PatrolRoomDoneNoDecision, ZALRIVAN.AIActionEndType.EndOfAction, 4f),

                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.Idle, 5f, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.RoomRoaming, 5f, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.GoToTargetRoom, ZALRIVAN.AIActionEndType.EndOfAction, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.PatrolRoomDoneNoDecision, ZALRIVAN.AIActionEndType.EndOfAction, 4f),

                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.Idle, 5f, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.RoomRoaming, 2f, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.GoToTargetRoom, ZALRIVAN.AIActionEndType.EndOfAction, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.PatrolRoomDoneNoDecision, ZALRIVAN.AIActionEndType.EndOfAction, 4f),

                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.Idle, 5f, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.RoomRoaming, 5f, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.GoToTargetRoom, ZALRIVAN.AIActionEndType.EndOfAction, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.PatrolRoomDoneNoDecision, ZALRIVAN.AIActionEndType.EndOfAction, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.LoopState, ZALRIVAN.AIActionEndType.EndOfAction, 4f),
                };
                break;
            case NPCState.Roaming:
                // Twenty-six actions mixing idles, in-room wandering and trips to the target room.
                // The target advances only at each PatrolRoomDoneNoDecision, so a GoToTargetRoom
                // with no such step since the last trip heads for the room already reached. The
                // final LoopState reloads the list.
                m_queuedActions = new()
                {
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.Idle, 5f, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.RoomRoaming, 3f, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.Idle, 5f, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.GoToTargetRoom, ZALRIVAN.AIActionEndType.EndOfAction, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.PatrolRoomDoneNoDecision, ZALRIVAN.AIActionEndType.EndOfAction, 4f),

                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.Idle, 5f, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.RoomRoaming, 3f, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.Idle, 5f, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.GoToTargetRoom, ZALRIVAN.AIActionEndType.EndOfAction, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.RoomRoaming, ZALRIVAN.AIActionEndType.EndOfAction, 4f),

                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.Idle, 5f, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.GoToTargetRoom, ZALRIVAN.AIActionEndType.EndOfAction, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.Idle, 5f, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.RoomRoaming, 3f, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.Idle, 5f, 4f),


                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.GoToTargetRoom, ZALRIVAN.AIActionEndType.EndOfAction, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.PatrolRoomDoneNoDecision, ZALRIVAN.AIActionEndType.EndOfAction, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.RoomRoaming, ZALRIVAN.AIActionEndType.EndOfAction, 4f),

                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.Idle, 5f, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.GoToTargetRoom, ZALRIVAN.AIActionEndType.EndOfAction, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.Idle, 5f, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.RoomRoaming, 3f, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.Idle, 5f, 4f),

                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.GoToTargetRoom, ZALRIVAN.AIActionEndType.EndOfAction, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.PatrolRoomDoneNoDecision, ZALRIVAN.AIActionEndType.EndOfAction, 4f),
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.LoopState, ZALRIVAN.AIActionEndType.EndOfAction, 4f),
                };
                break;
            case NPCState.Talking:
                m_queuedActions = new()
                {
                    new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.IdleWaitDialogue, 7f, 4f),
                };
                break;
        }


        // The timer is created here for every end type; InitializeCurrentAction then recreates it
        // only for Duration actions.
        m_actionTimer = new Timer(GetCurrentActionInfo.duration);

        InitializeCurrentAction();
    }
    
    /// <summary>
    /// Resets the door flags and removes every door step (walk to knob, turn knob, push through,
    /// use door) wherever it sits in the queue. The inner while removes runs of them at one index:
    /// from Idle, IsWalkingToDoorknob, IsTurningKnob, UseDoor, GoToTargetRoom, all three door steps
    /// go while i is 1, leaving Idle and GoToTargetRoom. The head is not set up again afterwards.
    /// </summary>
    public void ClearDoorActions()
    {
        m_useDoor = false;
        m_atDoor = false;
        for (int i = 0; i < m_queuedActions.Count; i++)
        {
            while (i < m_queuedActions.Count && (m_queuedActions[i].actions == ZALRIVAN.AI.AIActions.UseDoor || m_queuedActions[i].actions == ZALRIVAN.AI.AIActions.TryingToUseDoor || m_queuedActions[i].actions == ZALRIVAN.AI.AIActions.IsWalkingToDoorknob || m_queuedActions[i].actions == ZALRIVAN.AI.AIActions.IsTurningKnob))
            {
                m_queuedActions.RemoveAt(i);
            }
        }
    }

    public void RemoveFirstAction()
    {
        // RemoveAt(0) throws on an empty list, so callers check the head first. The next action
        // starts only if one remains.
        m_queuedActions.RemoveAt(0);
        if (HasQueuedAction)
        {
            InitializeCurrentAction();
        }
        Debug.LogError("First Action Removed!!!!!");
    }
    /// <summary>
    /// Empties the queue without setting anything up. The next Process-mode Update then moves to
    /// the next queued state or to a new default sequence.
    /// </summary>
    public void ClearActions()
    {
        m_queuedActions.Clear();
    }
    

    /// <summary>
    /// Drops the head only when it is a plain Idle; IdleBlind, IdleBusy and the other waits keep
    /// running.
    /// </summary>
    public void RemoveFirstIfIdle()
    {
        if (m_queuedActions.Count > 0 && m_queuedActions[0].actions == ZALRIVAN.AI.AIActions.Idle )
        {
            RemoveFirstAction();
        }
    }
    /// <summary>
    /// Pushes the action in front of the current one. The interrupted action stays queued and is
    /// set up again by InitializeCurrentAction once the inserted one is removed. With init false,
    /// the inserted action's targets and animations wait until something starts it.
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
        // The array keeps its order at the front, so its first element becomes the current action.
        m_queuedActions.InsertRange(0, insertedActions);
        if (init)
        {
            InitializeCurrentAction();
        }
    }
    
    /// <summary>
    /// Runs every Update after initialization. It copies m_currentRoom onto the NPC, recomputes
    /// m_sameRoom, and forgets the recorded door once no crossing is in progress or queued.
    /// </summary>
    private void UpdateFlags()
    {
        //if the npc's current room doesn't match what we're trying to display the label with
        if (NPC.CurrentRoom != m_currentRoom)
        {
            NPC.CurrentRoom = m_currentRoom;
        }

        //update flags
        m_sameRoom = !string.IsNullOrEmpty(NPC.CurrentRoom) && NPC.CurrentRoom.Equals(Oswald.CurrentRoom);

        //clean up door animations
        if (!m_useDoor && currentDoor.doorUsed != null && !ContainsAction(ZALRIVAN.AI.AIActions.UseDoor) && !ContainsAction(ZALRIVAN.AI.AIActions.TryingToUseDoor))
        {
            // The door record is cleared only when m_useDoor is false and no UseDoor or
            // TryingToUseDoor remains queued, so it lasts through the whole crossing.
            currentDoor.doorUsed = null;
            currentDoor.hasExternalAnimation = false;
            currentDoor.isEntering = false;
        }
    }
    private void SetVisiblity()
    {
        // The sprite is enabled only when m_currentRoom is not the empty string, a LocationManager
        // exists, its visible room is the NPC's room, and no door with its own external animation
        // is in use. The result is also stored in m_isVisible.
        NPC.GetSpriteRenderer.enabled = m_isVisible = m_currentRoom != string.Empty && SingletonMB<LocationManager>.Instance && SingletonMB<LocationManager>.Instance.VisibleRoomName == m_currentRoom && (currentDoor.doorUsed == null || currentDoor.doorUsed != null && !currentDoor.hasExternalAnimation);
    }

    /// <summary>
    /// Notify the NPC to stop doing actions until after the TextBox is no longer in view
    /// </summary>
    public void PauseForDialogue()
    {
        // Meant to be called repeatedly. While the text box is shown, it pushes one Custom-ended
        // IdleWaitDialogue, which Update never ends on its own; once the box is hidden, the next
        // call removes it.
        if (SingletonMB<TextBox>.Instance && SingletonMB<TextBox>.Instance.IsInView && !IsCurrentAction(ZALRIVAN.AI.AIActions.IdleWaitDialogue))
        {
            AddPriorityAction(new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.IdleWaitDialogue, ZALRIVAN.AIActionEndType.Custom, 4f), true);
        }
        else if (IsCurrentAction(ZALRIVAN.AI.AIActions.IdleWaitDialogue) && SingletonMB<TextBox>.Instance && !SingletonMB<TextBox>.Instance.IsInView)
        {
            RemoveFirstAction();
        }
    }

    //do some very specific initializations for actions
    public void InitializeCurrentAction()
    {
        // Only actions whose case sets this back to true let FixedUpdate queue door steps on an
        // off-mesh link. Every other action, including any with no case here, runs with doors
        // blocked.
        AllowedToUseDoor = false;

        // Each case chooses the stop and move animations, halts the NPC and its NavMesh movement,
        // and sets the target that Update walks to. Cases that call SetState return, because
        // SetState has already set up the new head.
        switch (GetCurrentAction)
        {
            case ZALRIVAN.AI.AIActions.Idle:
                NPC.StopAnimName = NPC.IdleAnimName;
                NPC.MoveAnimName = NPC.WalkAnimName;
                NPC.Stop();
                NPC.StopNavMesh();
                break;

            case ZALRIVAN.AI.AIActions.IdleWaitDialogue:

                NPC.StopAnimName = NPC.TalkAnimName;
                NPC.MoveAnimName = NPC.WalkAnimName;
                NPC.Stop();
                NPC.StopNavMesh();

                break; //waiting for dialogue

            // Reads the target from the patrol path when the action starts, so a target advanced
            // earlier by a decision is picked up here.
            case ZALRIVAN.AI.AIActions.GoToTargetRoom:
                AllowedToUseDoor = true;
                NPC.StopAnimName = NPC.IdleAnimName;
                NPC.MoveAnimName = NPC.WalkAnimName;
                NPC.Stop();
                NPC.StopNavMesh();

                m_targetRoom = m_generatedPatrolPath.TargetRoomName;
                m_targetPosition = m_generatedPatrolPath.TargetRoomPosition;
                break;
            //end GoToTargetRoom
            case ZALRIVAN.AI.AIActions.PatrolRoomDoneNoDecision:
                NPC.StopAnimName = NPC.IdleAnimName;
                NPC.MoveAnimName = NPC.WalkAnimName;
                NPC.Stop();
                NPC.StopNavMesh();

                // Moves the path's target to its next room without running the IdealAction
                // decision; the following GoToTargetRoom walks there.
                m_generatedPatrolPath.TrySetTargetToNextRoom();
                m_targetRoom = m_generatedPatrolPath.TargetRoomName;
                m_targetPosition = m_generatedPatrolPath.TargetRoomPosition;
                break;
            //end PatrolRoomDoneNoDecision

            case ZALRIVAN.AI.AIActions.PatrolRoomDone:
                // Runs the path's IdealAction decision and replaces the state's actions with the
                // sequence that decision calls for.
                NPC.StopAnimName = NPC.IdleAnimName;
                NPC.MoveAnimName = NPC.WalkAnimName;
                NPC.Stop();
                NPC.StopNavMesh();


                //goto decision
                switch (m_generatedPatrolPath.IdealAction)
                {
                    // Advances the target and enters Patrolling strictly. If the NPC is already
                    // patrolling, its queue and this PatrolRoomDone head stay, and Update's
                    // default case ends the head on the next frame when its end type is
                    // EndOfAction.
                    case ZALRIVAN.AIPostPatrolDecision.KeepPatrolling:
                        m_generatedPatrolPath.TrySetTargetToNextRoom();
                        m_targetRoom = m_generatedPatrolPath.TargetRoomName;
                        m_targetPosition = m_generatedPatrolPath.TargetRoomPosition;
                        SetStatePatrolling();
                        return; // continue to next random patrol path!

                    case ZALRIVAN.AIPostPatrolDecision.KeepPatrollingBlind:
                        m_generatedPatrolPath.TrySetTargetToNextRoom();
                        m_targetRoom = m_generatedPatrolPath.TargetRoomName;
                        m_targetPosition = m_generatedPatrolPath.TargetRoomPosition;
                        // Blind patrolling loads its own three steps: walk to the target, wait 5
                        // s, then PatrolRoomDone to decide again, so the cycle repeats.
                        SetState(NPCState.Patrolling, false, new ZALRIVAN.AIActionInfo[]
                        {
                            AIActionHelper.GetEndOfAction(ZALRIVAN.AI.AIActions.GoToTargetRoomBlind),
                            AIActionHelper.GetDuration(ZALRIVAN.AI.AIActions.IdleBlind, 5f),
                            AIActionHelper.GetEndOfAction(ZALRIVAN.AI.AIActions.PatrolRoomDone),
                        });
                        return; // continue to next random patrol path!

                    case ZALRIVAN.AIPostPatrolDecision.Idle:
                        SetStateIdle();
                        return; // continue to idle state
                    // The shuffle, blind shuffle and hold-still decisions each load a short queue
                    // ending in PatrolRoomDone, so the decision runs again after every cycle.
                    // break then lets the timer line at the end restart for the new head.
                    case ZALRIVAN.AIPostPatrolDecision.IdleShuffle:
                        SetState(NPCState.Idling, false, new ZALRIVAN.AIActionInfo[]
                        {
                            AIActionHelper.GetEndOfAction(ZALRIVAN.AI.AIActions.RoomRoaming, 4f),
                            AIActionHelper.GetDuration(ZALRIVAN.AI.AIActions.IdleLookAround, 5f, 4f),
                            AIActionHelper.GetEndOfAction(ZALRIVAN.AI.AIActions.PatrolRoomDone, 4f),
                        });
                        break; // continue to idle state
                    case ZALRIVAN.AIPostPatrolDecision.IdleShuffleBlind:
                        SetState(NPCState.Idling, false, new ZALRIVAN.AIActionInfo[]
                        {
                            AIActionHelper.GetEndOfAction(ZALRIVAN.AI.AIActions.RoomRoamingBlind),
                            AIActionHelper.GetDuration(ZALRIVAN.AI.AIActions.IdleBlind, 5f),
                            AIActionHelper.GetEndOfAction(ZALRIVAN.AI.AIActions.PatrolRoomDone),
                        });
                        break; // continue to idle state
                    case ZALRIVAN.AIPostPatrolDecision.IdleHoldStill:
                        SetState(NPCState.Idling, false, new ZALRIVAN.AIActionInfo[]
                        {
                            AIActionHelper.GetDuration(ZALRIVAN.AI.AIActions.Idle, 5f, 4f),
                            AIActionHelper.GetEndOfAction(ZALRIVAN.AI.AIActions.PatrolRoomDone, 4f),
                        });
                        break; // continue to idle state
                    // Waits 5 s in place when already within 0.05 of the target room position,
                    // otherwise walks there first; both end with PatrolRoomDone. This test uses
                    // full 3D distance, while Update's movement checks ignore height.
                    case ZALRIVAN.AIPostPatrolDecision.HoldBusy:
                        m_targetRoom = m_generatedPatrolPath.TargetRoomName;
                        m_targetPosition = m_generatedPatrolPath.TargetRoomPosition;

                        if (Vector3.Distance(NPC.Position, m_targetPosition) <= 0.05f)
                        {
                            SetState(NPCState.Idling, false, new ZALRIVAN.AIActionInfo[]
                            {
                                AIActionHelper.GetDuration(ZALRIVAN.AI.AIActions.IdleBusy, 5f),
                                AIActionHelper.GetEndOfAction(ZALRIVAN.AI.AIActions.PatrolRoomDone),
                            });
                        }
                        else
                        {
                            SetState(NPCState.Idling, false, new ZALRIVAN.AIActionInfo[]
                            {
                                AIActionHelper.GetEndOfAction(ZALRIVAN.AI.AIActions.GoToTargetRoom, 4f),
                                AIActionHelper.GetDuration(ZALRIVAN.AI.AIActions.IdleBusy, 5f),
                                AIActionHelper.GetEndOfAction(ZALRIVAN.AI.AIActions.PatrolRoomDone),
                            });
                        }
                        return; // continue to idle state
                }
                break;
            // Picks a random point within 1.5 of the current room's position, but only once
            // m_currentRoom is non-empty. Until then, Update skips movement whenever m_targetRoom
            // is empty, as it is after GoToTargetRoom arrives.
            case ZALRIVAN.AI.AIActions.RoomRoaming:
                NPC.StopAnimName = NPC.IdleAnimName;
                NPC.MoveAnimName = NPC.WalkAnimName;
                NPC.Stop();
                NPC.StopNavMesh();
                //FYI, current room is populated late...for some reason

                this.InvokeDelayed(new WaitUntil(() => CurrentRoom != string.Empty), () => {
                    m_targetRoom = m_currentRoom;
                    // The room position found here is the centre passed to TryGetRandomPosition,
                    // whose result then replaces it in m_targetPosition.
                    NavMeshLocations.TryGetPositionOfRoom(CurrentRoom, out m_targetPosition);
                    NPC.TryGetRandomPosition(m_targetPosition, 1.5f, out m_targetPosition);
                });
                break;
            //end case wondering

            case ZALRIVAN.AI.AIActions.IsWalkingToDoorknob:
                AllowedToUseDoor = true;
                NPC.StopAnimName = NPC.IdleAnimName;
                NPC.MoveAnimName = NPC.WalkAnimName;
                NPC.Stop();
                NPC.StopNavMesh();

                // Defaults to the current position, so the step ends on the next frame when Oswald
                // is elsewhere or no entrance door is found. Otherwise the NPC walks to the
                // NavMesh point nearest the door's open-animation start.
                m_targetPosition = NPC.Position;
                if (GetCurrentRoomEntranceDoor() && m_sameRoom)
                {
                    m_targetPosition = ZALRIVAN.AI.NavMeshAIHelper.GrabNearestPosition(GetCurrentRoomEntranceDoor().DoorOpenAnimStartPosition.position);
                }
                break;
            case ZALRIVAN.AI.AIActions.IsTurningKnob:
                AllowedToUseDoor = true;
                // A door facing north uses the vertical knob animation; every other facing, and no
                // door at all, uses the horizontal one.
                if (GetCurrentRoomEntranceDoor()?.enterAnimFacing == InteractableDoor.EnterAnimFacing.N)
                {
                    NPC.StopAnimName = NPC.OpenDoorVerticalAnimName;
                }
                else
                {
                    NPC.StopAnimName = NPC.OpenDoorHorizontalAnimName;
                }
                NPC.MoveAnimName = NPC.WalkAnimName;
                NPC.Stop();
                NPC.StopNavMesh();

                // The door opens from a coroutine after knobDelay (2 s), while this action's own
                // timer keeps running.
                StartCoroutine(OpenDoorWithKnobDelay());
                break;
            case ZALRIVAN.AI.AIActions.TryingToUseDoor:
                AllowedToUseDoor = true;
                if (GetCurrentRoomEntranceDoor()?.enterAnimFacing == InteractableDoor.EnterAnimFacing.N)
                {
                    NPC.MoveAnimName = NPC.OpenDoorWalkVerticalAnimName;//temp
                    NPC.StopAnimName = NPC.OpenDoorWalkVerticalAnimName;//temp
                }
                else
                {
                    NPC.MoveAnimName = NPC.OpenDoorWalkHorizontalAnimName;//temp
                    NPC.StopAnimName = NPC.OpenDoorWalkHorizontalAnimName;//temp
                }
                NPC.Stop();
                NPC.StopNavMesh();

                // Starts a fade to invisible over fadeDuration while the NPC pushes through;
                // Update fades it back in after the crossing.
                FadeOut();

                m_targetPosition = NPC.Position;
                if (GetCurrentRoomEntranceDoor())
                {
                    var dir = GetDirectionFromEnterAnimFacing(GetCurrentRoomEntranceDoor().enterAnimFacing);
                    // Steps half a unit along the door's facing. A door facing E moves the target
                    // from x to x + 0.5; an unlisted facing adds nothing.
                    m_targetPosition = m_targetPosition + (dir * 0.5f);
                }

                break;
            // Only the animations change here. Update ends UseDoor, shrinks the agent and flags
            // the crossing.
            case ZALRIVAN.AI.AIActions.UseDoor:
                AllowedToUseDoor = true;
                if (GetCurrentRoomEntranceDoor()?.enterAnimFacing == InteractableDoor.EnterAnimFacing.N)
                {
                    NPC.MoveAnimName = NPC.OpenDoorWalkVerticalAnimName;//temp
                    NPC.StopAnimName = NPC.OpenDoorWalkVerticalAnimName;//temp
                }
                else
                {
                    NPC.MoveAnimName = NPC.OpenDoorWalkHorizontalAnimName;//temp
                    NPC.StopAnimName = NPC.OpenDoorWalkHorizontalAnimName;//temp
                }
                NPC.Stop();
                NPC.StopNavMesh();

                break;
            case ZALRIVAN.AI.AIActions.GoPatrolling:
                AllowedToUseDoor = true;
                NPC.StopAnimName = NPC.IdleAnimName;
                NPC.MoveAnimName = NPC.WalkAnimName;
                NPC.Stop();
                NPC.StopNavMesh();

                // Replaces the state sequence with a random default one. NewDecisionPath's strict
                // SetState leaves the queue alone when the first state is the current one.
                NewDecisionPath(DefaultDecisionPath.ElementAt(Random.Range(0, DefaultDecisionPath.Count)));

                return;
            case ZALRIVAN.AI.AIActions.LoopState:
                AllowedToUseDoor = true;
                NPC.StopAnimName = NPC.IdleAnimName;
                NPC.MoveAnimName = NPC.WalkAnimName;
                NPC.Stop();
                NPC.StopNavMesh();
                // Reloads the current state's fixed actions non-strictly; this is how the
                // Patrolling and Roaming lists repeat.
                SetState(m_currentState, false);
                return;
        }
        // Cases that break reach this point and restart the timer for the head's duration.
        // Returning cases skip it because SetState has already created a timer.
        if (GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.Duration)
        {
            m_actionTimer = new Timer(GetCurrentActionInfo.duration);
        }
    }

    public ZALRIVAN.AI.AIActions GetCurrentAction { get => GetCurrentActionInfo.actions; }
    /// <summary>
    /// On an empty queue this returns the default struct, so the action, duration and awareness
    /// read as the type's defaults rather than throwing.
    /// </summary>
    public ZALRIVAN.AIActionInfo GetCurrentActionInfo { get => HasQueuedAction == false ? default : m_queuedActions[0]; }
    /// <summary>
    /// Scans the whole queue, not only the head.
    /// </summary>
    public bool ContainsAction(ZALRIVAN.AI.AIActions action) => m_queuedActions != null && m_queuedActions.Where(a => a.actions == action).Count() > 0;
    public bool IsCurrentAction(ZALRIVAN.AI.AIActions action) => m_queuedActions != null && m_queuedActions.Count > 0 && GetCurrentAction == action;
    /// <summary>
    /// True when the head equals any of the given actions; false for an empty queue or an empty
    /// array. Each comparison is also written to the error log.
    /// </summary>
    public bool IsCurrentAction(ZALRIVAN.AI.AIActions[] actions)
    {
        if (m_queuedActions != null && m_queuedActions.Count > 0)
        {
            foreach (var action in actions)
            {
                Log.Error($"{action} vs. {GetCurrentAction}");
                if (action == GetCurrentAction)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Drops the head, if there is one, and starts the new head. After the last action nothing is
    /// started, and Update's Process mode picks the next state.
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

    /// <summary>
    /// Called with the animations that just finished. It advances only when the head is one of them
    /// and ends on EndOfAnimation, so duration and custom actions ignore it.
    /// </summary>
    public void NPCActionEnded(params ZALRIVAN.AI.AIActions[] actions)
    {
        if (HasQueuedAction && IsCurrentAction(actions) && GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.EndOfAnimation)
        {
            PlayNextAction();
        }
    }

    /// <summary>
    /// Uses strict SetState, so requesting the state that is already running changes nothing.
    /// </summary>
    public void PlayState(NPCState newState)
    {
        SetState(newState);
    }



    /// <summary>
    /// Read from the global save on every access. Only the stored value 1 turns it on, and an
    /// absent value counts as 0.
    /// </summary>
    public bool showDebugOverlay => GlobalSave.Current.GetInt("FNAFSettings/Debugging/Overlay", 0) == 1;

    /// <summary>
    /// Ends the push-through step early, so the next queued step (UseDoor in the sequence
    /// FixedUpdate queues) starts at once.
    /// </summary>
    public void ForceUseDoor()
    {
        if (IsCurrentAction(ZALRIVAN.AI.AIActions.TryingToUseDoor))
        {
            RemoveFirstAction();
        }
    }
    public float GetDistanceToPlayer() => Vector3.Distance(SingletonMB<GameManager>.Instance.Oswald.Position, NPC.Position);
    /// <summary>
    /// Per frame, in order: visibility, finishing a door crossing, flags, the Ready/Process state
    /// mode, movement toward the head's target (ending it on arrival), the duration timer, the
    /// entrance door's usability, and holding a talking NPC still.
    /// </summary>
    void Update()
    {
        // Visibility is refreshed even before initialization, so an NPC outside the visible room
        // stays hidden.
        if (NPC)
            SetVisiblity();

        // Nothing below runs until a NavMeshLocations instance exists and SetState has moved the
        // NPC out of Uninitialized.
        if (!SingletonMB<NavMeshLocations>.Instance || m_currentState == NPCState.Uninitialized)
        {
            return;
        }

        // Completes a crossing once UseDoor has ended (m_useDoor) while the agent is still on the
        // link. It restores the radius, closes the door, warps to the path's first corner and
        // fades the NPC back in.
        if (NPC.NavigationAgent.isOnOffMeshLink && m_atDoor && m_useDoor)
        {
            m_useDoor = false;
            m_atDoor = false;

            // UseDoor shrank the radius to 0.05 for the crossing; the value saved in Start comes
            // back here.
            NPC.NavigationAgent.radius = defaultNavMeshAgentRadius;

            CloseDoor();
            // The first corner of the agent's path serves as the landing point on the far side of
            // the link.
            Vector3 destination = NPC.NavigationAgent.path.corners[0];
            NPC.NavigationAgent.Warp(destination);

            // Interaction comes back at 0.5 units after FixedUpdate zeroed it at the start of the
            // door sequence.
            NPC.ProximityTrigger.MaxDistance = 0.5f;//re-allow the player to interact with the NPC
            FadeIn();

            this.InvokeDelayed(0.1f, () => { });
        }

        UpdateFlags();

        switch (m_currentStateMode)
        {
            case ZALRIVAN.AIStateMode.Ready:
                NPC.Stop();
                NPC.StopNavMesh();
                // Ready lasts one frame: it halts the NPC, and Process takes over from the next
                // frame.
                m_currentStateMode = ZALRIVAN.AIStateMode.Process;
                break;

            case ZALRIVAN.AIStateMode.Process:
                if (!HasQueuedAction)
                {
                    // With no actions left, the next queued state starts while more than one
                    // remains; the last state stays at the head of QueuedStates.
                    if (QueuedStates.Count > 1)
                    {
                        QueuedStates.RemoveAt(0);
                        SetState(QueuedStates[0], false);
                        break;
                    }

                    switch (m_currentState)
                    {
                        // A Roaming NPC with nothing left stays put, and a Talking NPC keeps
                        // facing Oswald every frame until something new is queued.
                        case NPCState.Roaming:
                            break;
                        case NPCState.Talking:
                            NPC.GetCustomAnimator.FaceTo(SingletonMB<GameManager>.Instance.Oswald.transform);
                            break;
                        // Any other state with nothing left starts a new random default sequence.
                        default:
                            QueuedStates = new(DefaultDecisionPath.ElementAt(Random.Range(0, DefaultDecisionPath.Count)));
                            SetState(QueuedStates[0], false);
                            break;
                    }
                }
                else
                { //else we have actions
                    m_isDetermined = false;//set all actions to be undetermined at the start of a new action
                    // A pending patrol request is applied only here, in Process mode with actions
                    // queued. An empty identifier advances to the next path; any other identifier
                    // selects that path.
                    if (m_doNextPatrol)
                    {
                        if (string.IsNullOrEmpty(m_doNextPatrolIdentifier))
                        {
                            NextPatrolPath(m_doNextPatrolTeleport);
                        }
                        else
                        {
                            SetPatrolPath(m_doNextPatrolIdentifier, m_doNextPatrolTeleport);
                        }
                        //do next patrol state 

                        m_doNextPatrol = false;
                        // The request is cleared right away, so it runs once even though
                        // SetPatrolPath completes later in its delayed callback.
                        m_doNextPatrolIdentifier = string.Empty;
                        m_doNextPatrolTeleport = false;
                    }
                }
                break;
        }

        // The movement actions share one rule: ignore the target's height, stop within 0.05 units,
        // set Ready, and advance only if the action ends on EndOfAction. Until they arrive, they
        // set the walk speed and keep moving.
        if (HasQueuedAction)
        {
            //check the action from the tests above this line and make appropriate adjustments
            switch (GetCurrentAction)
            {
                //if we're at the door and able to move into the next room...remember our state subsets allow us to intervene with other actions such as patrol or roaming
                case ZALRIVAN.AI.AIActions.GoToTargetRoom:
                case ZALRIVAN.AI.AIActions.GoToTargetRoomBlind:
                    m_targetPosition.y = NPC.Position.y;//we're not worried about where they're height wise
                    if (Vector3.Distance(NPC.Position, m_targetPosition) <= 0.05f)
                    {
                        // Clearing the target room makes a following RoomRoaming wait for its own
                        // delayed target before moving.
                        m_targetRoom = string.Empty;
                        m_currentStateMode = ZALRIVAN.AIStateMode.Ready;
                        NPC.Stop();
                        NPC.StopNavMesh();

                        //we've reached our destination, we can play next action now
                        if (GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.EndOfAction)
                        {
                            PlayNextAction();
                        }
                    }
                    else
                    {
                        NPC.MoveSpeed = NPC.WalkSpeed;// my god i forgot this...
                        NPC.MoveTowardsPosition(m_targetPosition);
                    }
                    break;

                case ZALRIVAN.AI.AIActions.RoomRoaming:
                case ZALRIVAN.AI.AIActions.RoomRoamingBlind:
                    // No movement while the target room is empty, which is the case after
                    // GoToTargetRoom arrives and until RoomRoaming's delayed callback sets a new
                    // target.
                    if (m_targetRoom == string.Empty)
                    {
                        break;
                    }

                    m_targetPosition.y = NPC.Position.y;//we're not worried about where they're height wise
                    if (Vector3.Distance(NPC.Position, m_targetPosition) <= 0.05f)
                    {
                        m_currentStateMode = ZALRIVAN.AIStateMode.Ready;
                        NPC.Stop();
                        NPC.StopNavMesh();

                        //we've reached our destination, we can play next action now
                        if (GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.EndOfAction)
                        {
                            PlayNextAction();
                        }
                        break;
                    }
                    NPC.MoveSpeed = NPC.WalkSpeed;// my god i forgot this...
                    NPC.MoveTowardsPosition(m_targetPosition);

                    break;
                case ZALRIVAN.AI.AIActions.IsWalkingToDoorknob:
                    m_targetPosition.y = NPC.Position.y;//we're not worried about where they're height wise
                    if (Vector3.Distance(NPC.Position, m_targetPosition) <= 0.05f)
                    {
                        m_currentStateMode = ZALRIVAN.AIStateMode.Ready;
                        NPC.Stop();
                        NPC.StopNavMesh();

                        //we've reached our destination, we can play next action now
                        if (GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.EndOfAction)
                        {
                            PlayNextAction();
                        }
                        break;
                    }
                    NPC.MoveSpeed = NPC.WalkSpeed;// my god i forgot this...
                    NPC.MoveTowardsPosition(m_targetPosition);
                    break;
                case ZALRIVAN.AI.AIActions.TryingToUseDoor:
                    m_targetPosition.y = NPC.Position.y;//we're not worried about where they're height wise
                    if (Vector3.Distance(NPC.Position, m_targetPosition) <= 0.05f)
                    {
                        m_currentStateMode = ZALRIVAN.AIStateMode.Ready;
                        NPC.Stop();
                        NPC.StopNavMesh();

                        //we've reached our destination, we can play next action now
                        if (GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.EndOfAction)
                        {
                            PlayNextAction();
                        }
                        break;
                    }

                    NPC.MoveSpeed = NPC.WalkSpeed;// my god i forgot this...
                    // This step moves with MoveTowardsPositionUsingTransform, while the other
                    // movement steps call MoveTowardsPosition.
                    NPC.MoveTowardsPositionUsingTransform(m_targetPosition);

                    break;
                case ZALRIVAN.AI.AIActions.UseDoor:
                    // UseDoor advances on its first frame when its end type is EndOfAction. The
                    // flag and the small radius then let the crossing block at the top of Update
                    // finish on a later frame.
                    if (GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.EndOfAction)
                    {
                        m_useDoor = true;
                        NPC.NavigationAgent.radius = 0.05f;
                        PlayNextAction();
                        // A door with its own external animation is left open here; otherwise the
                        // recorded door is closed as soon as the NPC starts through.
                        if (!currentDoor.hasExternalAnimation)
                        {
                            currentDoor.doorUsed?.CloseDoor();
                        }
                    }
                    break;

                // Holds the NPC still while it waits for dialogue. Only a Duration-ended wait
                // advances here, on the first frame it reaches this case, so the Custom wait from
                // PauseForDialogue stays until PauseForDialogue removes it.
                case ZALRIVAN.AI.AIActions.IdleWaitDialogue:
                    NPC.Stop();
                    NPC.StopNavMesh();

                    {
                        m_currentStateMode = ZALRIVAN.AIStateMode.Ready;
                        if (GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.Duration)
                        {
                            PlayNextAction();
                            NPC.MoveSpeed = 0;
                        }
                    }
                    break;

                // Actions without movement, such as idles and decision markers, advance at once if
                // they end on EndOfAction. Duration and animation-ended ones wait for the timer
                // below or for NPCActionEnded.
                default:
                    if (GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.EndOfAction)
                    {
                        PlayNextAction();
                    }
                    break;
            }
        }

        //edited the action timer to take place before we kill action state
        if (HasQueuedAction && GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.Duration)
        {
            // Run returning false is taken to mean the duration has passed, and the queue
            // advances.
            if (!m_actionTimer.Run())
            {
                PlayNextAction();
            }
        }


        // Every frame, the entrance door between the NPC's room and Oswald's is made unusable
        // while the NPC is at a door and usable again otherwise.
        if (GetCurrentRoomEntranceDoor())
        {
            if (m_atDoor)
            {
                GetCurrentRoomEntranceDoor().SetUnusable(true);
            }
            else
            {
                GetCurrentRoomEntranceDoor().SetUnusable(false);
            }
        }

        // Talking overrides every movement step above for this frame.
        if (NPC.IsTalking)
        {
            NPC.Stop();
            NPC.StopNavMesh();
        }
    }

    /// <summary>
    /// Removes door steps from the front of the queue one at a time, then clears m_atDoor. A door
    /// step queued behind a non-door head is kept.
    /// </summary>
    public void DoorTeleportReset()
    {
        while (IsCurrentAction(ZALRIVAN.AI.AIActions.IsWalkingToDoorknob) || IsCurrentAction(ZALRIVAN.AI.AIActions.IsTurningKnob) || IsCurrentAction(ZALRIVAN.AI.AIActions.TryingToUseDoor) || IsCurrentAction(ZALRIVAN.AI.AIActions.UseDoor))
        {
            RemoveFirstAction();
        }

        m_atDoor = false;
    }

    /// <summary>
    /// Returns a door of the visible room only when the NPC or its next room is Oswald's room. If
    /// the NPC shares Oswald's room, the result is the door named after the next room; if the next
    /// room is Oswald's, it is the door named after the NPC's room; otherwise null.
    /// </summary>
    private InteractableDoor GetCurrentRoomEntranceDoor()
    {
        foreach (var door in SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors)
        {
            // Names are matched with Contains, so the first door whose name includes the room name
            // wins.
            if (NPC.CurrentRoom == Oswald.CurrentRoom && door.name.Contains(m_nextRoom))
            {
                return door;
            }
            else if (m_nextRoom == Oswald.CurrentRoom && door.name.Contains(NPC.CurrentRoom))
            {
                return door;
            }
        }
        return null;
    }
    /// <summary>
    /// Maps a door facing to a horizontal unit vector. SE and SW both map to -z, and any facing not
    /// listed gives zero.
    /// </summary>
    private Vector3 GetDirectionFromEnterAnimFacing(InteractableDoor.EnterAnimFacing enterAnimFacing)
    {
        switch (enterAnimFacing)
        {
            case InteractableDoor.EnterAnimFacing.N:
                return new Vector3(0, 0, 1);
            case InteractableDoor.EnterAnimFacing.E:
                return new Vector3(1, 0, 0);
            case InteractableDoor.EnterAnimFacing.W:
                return new Vector3(-1, 0, 0);
            case InteractableDoor.EnterAnimFacing.SE:
            case InteractableDoor.EnterAnimFacing.SW:
                return new Vector3(0, 0, -1);
            default:
                return Vector3.zero;
        }
    }

    /// <summary>
    /// Looks the door up again after the wait, so if the rooms changed during the knob delay, no
    /// door opens and no sound plays.
    /// </summary>
    private IEnumerator OpenDoorWithKnobDelay()
    {
        yield return new WaitForSeconds(knobDelay);
        GetCurrentRoomEntranceDoor()?.OpenDoor();

        // The open sound plays at the door's position only when the clip exists and a door is
        // still found.
        if (SoundDatabaseDataScript.TryGetAudioByType(AudioDatabaseType.Environment, "Door Open", out AudioClip clip) && GetCurrentRoomEntranceDoor() != null)
        {
            DirectionalAudioSystem.TryCreateSound(GetCurrentRoomEntranceDoor().transform.position, clip);
        }
    }

    /// <summary>
    /// Closes both the recorded door and the current entrance door, which may be the same object,
    /// then plays the shut sound at the entrance door when one is found.
    /// </summary>
    public void CloseDoor()
    {
        currentDoor.doorUsed?.CloseDoor();
        GetCurrentRoomEntranceDoor()?.CloseDoor();

        if (SoundDatabaseDataScript.TryGetAudioByType(AudioDatabaseType.Environment, "Door Shut", out AudioClip clip) && GetCurrentRoomEntranceDoor() != null)
        {
            DirectionalAudioSystem.TryCreateSound(GetCurrentRoomEntranceDoor().transform.position, clip);
        }
    }
    private void PlayDoorSFX(AudioClipRandomizer sfx)
    {
        sfx.Play();
    }
    public void FadeOut()
    {
        StartCoroutine(FadeToAlpha(0));
    }

    public void FadeIn()
    {
        StartCoroutine(FadeToAlpha(1));
    }
    /// <summary>
    /// Lerps only the sprite's alpha, from its current value to the target, over fadeDuration
    /// seconds of Time.time, one step per frame. With 0.5 s and a fade from 1 to 0, a frame at 0.25
    /// s sets alpha to 0.5.
    /// </summary>
    IEnumerator FadeToAlpha(float targetAlpha)
    {
        float startAlpha = NPC.GetSpriteRenderer.color.a;
        float startTime = Time.time;

        while (Time.time < startTime + fadeDuration)
        {
            float t = (Time.time - startTime) / fadeDuration;
            float currentAlpha = Mathf.Lerp(startAlpha, targetAlpha, t);
            NPC.GetSpriteRenderer.color = new Color(NPC.GetSpriteRenderer.color.r, NPC.GetSpriteRenderer.color.g, NPC.GetSpriteRenderer.color.b, currentAlpha);
            yield return null;
        }

        // Sets the exact target at the end, because the last frame inside the loop stops short of
        // t = 1.
        NPC.GetSpriteRenderer.color = new Color(NPC.GetSpriteRenderer.color.r, NPC.GetSpriteRenderer.color.g, NPC.GetSpriteRenderer.color.b, targetAlpha);
    }

    /// <summary>
    /// Record of the door the NPC is using. SetVisiblity hides the NPC while hasExternalAnimation
    /// is set, and UpdateFlags clears the record once no crossing remains.
    /// </summary>
    private DoorUseInfo currentDoor = new DoorUseInfo();

    /// <summary>
    /// A struct kept in a field, so UpdateFlags changes its members in place through currentDoor.
    /// </summary>
    private struct DoorUseInfo
    {
        public InteractableDoor doorUsed;
        public bool isEntering;
        public bool hasExternalAnimation;
    }

    /// <summary>
    /// Set for each action by InitializeCurrentAction and read by FixedUpdate to decide whether an
    /// off-mesh link starts the door sequence.
    /// </summary>
    private bool AllowedToUseDoor = false;

    /// <summary>
    /// The head is the running action. Single-action edits insert at or remove from index 0, except
    /// ClearDoorActions, which removes from any position.
    /// </summary>
    private List<ZALRIVAN.AIActionInfo> m_queuedActions = new();
    private InteractableDoor currentDoorOld;
    /// <summary>
    /// Delay before OpenDoorWithKnobDelay opens the door. It is shorter than the 2.57 s
    /// knob-turning step, so the door is open before that step ends.
    /// </summary>
    private float knobDelay = 2f; // How long it takes to turn the door knob

    /// <summary>
    /// Agent radius captured in Start and restored after each crossing.
    /// </summary>
    float defaultNavMeshAgentRadius;
}
