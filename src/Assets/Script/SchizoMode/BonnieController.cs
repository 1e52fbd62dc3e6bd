/*
 * Drives Bonnie's AI as a state machine (idling, patrolling, lured, chasing, alerted, searching,
 * holding, spawning), in which each state is carried out through a list of queued actions; the
 * action at index 0 is the one that runs. Update runs once per frame in a fixed order: visibility,
 * door traversal, door shaking, chase timing, flags, passive sound, chase detection and the
 * dialogue pause. It then moves the state mode from Ready to Process, refills an empty queue,
 * steers toward the current action's target and pops actions that have finished. FixedUpdate spots
 * off-mesh door links and puts door actions at the front of the queue. TryRun does one-time setup,
 * either from the state that SaveState wrote or from the configured patrol path; UpdateSettings
 * must be called before any speed or predefined action is read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZALRIVAN;
using ZALRIVAN.AI;
using LazyMagic.LazyClasses;
using MoreLinq.Extensions;
using Newtonsoft.Json;
using NoxLibrary;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

public class BonnieController : AnimatronicController<BonnieController>
{
    /// <summary>
    /// Created lazily on first read by the properties below, so callers can subscribe before any
    /// instance exists; being static, the listeners are shared by every controller.
    /// </summary>
    private static UnityEvent m_onLureEvent;
    private static UnityEvent m_onChaseEvent;
    /// <summary>
    /// Invoked from OnStateChangeBegin only when the state really changes to Lured, so re-entering
    /// Lured fires nothing.
    /// </summary>
    public static UnityEvent OnLureEvent => m_onLureEvent ?? (m_onLureEvent = new UnityEvent());
    public static UnityEvent OnChaseEvent => m_onChaseEvent ?? (m_onChaseEvent = new UnityEvent());

    /// <summary>
    /// Base radius for noticing Oswald. Update multiplies it each frame by the darkness radius
    /// factor and the difficulty detect factor, and TryRun uses it to seed all three stored ranges.
    /// </summary>
    public override float DEFAULT_DETECT_RANGE => 2.7f;

    /// <summary>
    /// The four times below are seconds of chaseElapsed and mark out GetChaseSpeed's ramp: base
    /// chase speed, a blend up to Oswald's run speed, a hold, a blend up to sprint speed, then
    /// sprint.
    /// </summary>
    [SerializeField]
    private float m_timeToStartParallel = 5f;
    [SerializeField]
    private float m_timeToEndParallel = 10f;
    [SerializeField]
    private float m_timeToStartSprint = 15f;
    [SerializeField]
    private float m_timeToEndSprint = 20f;
    /// <summary>
    /// Factor applied to the parallel speed to get the sprint speed in GetChaseSpeed.
    /// </summary>
    [SerializeField]
    private float m_SprintSpeedModifier = 2f;
    /// <summary>
    /// Used in place of 1 by GetDarknessMultiplier when the room is not lit; this one scales the
    /// detect range, and the next one scales every movement speed.
    /// </summary>
    [SerializeField]
    private float m_darknessRadiusMultiplier = 1.25f;
    [SerializeField]
    private float m_darknessSpeedMultiplier = 1.3f;
    [SerializeField] protected float m_chaseSpeedOverrideJumpscare = 1.2f;
    /// <summary>
    /// Update runs it through UpdateFlags. While it is running and Bonnie shares a room during a
    /// chase, m_isDetermined is re-rolled at 50% each frame; once it stops running, m_isDetermined
    /// is set to true.
    /// </summary>
    protected Timer m_determinedChanceChase = new Timer(2f);
    /// <summary>
    /// Noise makers waiting to be broken, handled last-in first-out. BreakNoiseMaker and
    /// GoToNoiseMaker peek at the top entry, and the stomp and swing actions pop it, so the stack
    /// must not be empty when those actions start.
    /// </summary>
    private Stack<NoiseMakerBreakObject> noiseMakerBreakObjects = new Stack<NoiseMakerBreakObject>();
    /// <summary>
    /// Restarted by every InitializeCurrentAction, so it measures time spent in the current action.
    /// GameOverOnDoorProximity reads its elapsed seconds, and the stuck check at the end of Update
    /// uses its Run result.
    /// </summary>
    private Timer AllowedIdleTimer = new Timer(10f);

    /// <summary>
    /// Seconds spent chasing. Update adds frame time while chasing outside IdleWaitDialogue and
    /// zeroes it otherwise, but only when a SceneFader exists and is not loading a scene; in any
    /// other case the value is left as it is.
    /// </summary>
    private float chaseElapsed;
    /// <summary>
    /// How long Oswald has kept hiding during a GoToPlayer approach; past 1 second it can trigger
    /// the one-time teleport to an adjacent room.
    /// </summary>
    private float oswaldHideElapsed;
    private const float SPEED_PER_CHASE_ELAPSED = 0.036f;
    /// <summary>
    /// Shared across instances; -1 means it has not yet been read. TryRun's delayed setup copies
    /// GameSave.Current.CapturedAttempts into it only while it is negative, so the value from the
    /// first load is kept.
    /// </summary>
    public static int Captured = -1;

    /// <summary>
    /// Passed to AudioManager.SetChaseMusic when a chase begins, unless the "OswaldTag" object has
    /// been interacted with.
    /// </summary>
    [SerializeField] protected string chase_music;
    [SerializeField, Range(0f, 1f)] protected float chase_volume;
    [SerializeField] protected string lured_music;
    [SerializeField, Range(0f, 1f)] protected float lured_volume;
    /// <summary>
    /// Selects ChaseSpeedJumpscare over ChaseSpeedNormal in GetChaseSpeed. Set through
    /// SetChaseByJumpscare and cleared by OnStateChangeBegin on any change to a state other than
    /// Chasing.
    /// </summary>
    [SerializeField] protected bool m_chaseByJumpscare = false;

    /// <summary>
    /// Update rebuilds this each frame from the current action's awareness, so a value from
    /// SetCurrentFrameDetectRange lasts only until the next recompute.
    /// </summary>
    [SerializeField] protected float m_detectRange;
    [SerializeField] protected float m_detectRangeIdle;
    [SerializeField] protected float m_detectRangePatrol;
    [SerializeField] protected string m_overrideStopAnim = null;
    [SerializeField] protected string m_overrideMoveAnim = null;

    [SerializeField] protected MixedAudioPlayer HeartBeatChaseLoop;

    /// <summary>
    /// Aggression level read from the save in Start; every DifficultyHelper multiplier below is
    /// computed from it.
    /// </summary>
    private int m_bonnieDifficulty;

    /// <summary>
    /// One-second timer restarted whenever a chase begins or is force-stopped. SetChaseIfValid
    /// refuses to start a new chase while it is running, which stops a chase from re-triggering at
    /// once.
    /// </summary>
    protected Timer m_chaseCooldown;

    /// <summary>
    /// The last position seen by the stuck check in Update; if it matches the current position, the
    /// idle timer is allowed to run down.
    /// </summary>
    protected Vector3 m_previousPosition;
    /// <summary>
    /// Limits the hide-triggered teleport to once per GoToPlayer approach; it is cleared when
    /// Bonnie reaches Oswald.
    /// </summary>
    protected bool m_hasChaseTeleported = false;

    protected int m_searchCounter;
    /// <summary>
    /// Set by EndSearching and consumed only by the Searching branch of Update, which then picks a
    /// patrol sequence; SetSearchEnd clears it.
    /// </summary>
    protected bool m_endSearch;

    /// <summary>
    /// Restarted after each door traversal. SetVisibility keeps the sprite hidden until it has
    /// expired, so Bonnie does not flash at the old door position.
    /// </summary>
    protected Timer m_invisibilityTimer;
    /// <summary>
    /// Waiting time in Spawning before Update places Bonnie near Oswald; restarted on entering
    /// Spawning and after each placement.
    /// </summary>
    protected Timer m_spawningTimer;

    /// <summary>
    /// When set, UpdateFlags clears it and replaces the determined-chase timer with a fresh
    /// 1.5-second timer.
    /// </summary>
    protected bool m_setDeterminedChance;
    /// <summary>
    /// Null until UpdateSettings is called. GetDifficultyAISettingGroup reads it with no null
    /// check, so every speed getter and LoadPredefinedActionsByState depends on that call having
    /// been made.
    /// </summary>
    protected AISettingScript.AISetting m_loadedSettings = null;

    public override AnimatronicPatrolBrain GetPatrolBrain { get; } = new BonniePatrolBrain();
    /// <summary>
    /// A Time.time stamp; HandleDoorShaking skips its path scan until this time, 0.1 s after a
    /// shake or 2 s after a forced door use.
    /// </summary>
    private float _doorShakeTimer;

    /// <summary>
    /// Handles to the door fade coroutines and to the delayed start of the fade-out, so that
    /// HandleDoorShaking can stop them when a chase starts or a door use is forced.
    /// </summary>
    private Coroutine _doorFadeOut;
    private Coroutine _doorFadeIn;
    private IEnumerator _doorOpenTimer;
    /// <summary>
    /// Grace period before the hiding minigame starts: it counts down only while Oswald is hidden
    /// close by, and is reset to 0.3 s whenever that stops being true.
    /// </summary>
    private float _minigameStartTimer;
    /// <summary>
    /// Limits the lure redirect raycast in the GoToNoise branch to one check every 0.15 s.
    /// </summary>
    private float _lureRedirectTimer;

    /// <summary>
    /// True from the moment Bonnie reaches a noise until the current room differs from the room it
    /// was reached in; it lets CanRedirectLure stay true after the Lured state has ended.
    /// </summary>
    protected bool m_isAtNoiseTargetRoom;
    /// <summary>
    /// True when Bonnie's room equals LocationManager's current room name; updated in UpdateFlags
    /// and passed along with every randomized scream or laugh.
    /// </summary>
    public bool MatchingRoom;

    private static string[] GetMusicNames => SoundDatabaseDataScript.GetMusicCollection.GetNames;
    /// <summary>
    /// Falls back to Vector3.zero when there is no GameManager or SpringBonnie, so the stuck check
    /// reads the origin instead of throwing.
    /// </summary>
    protected Vector3 m_currentPosition => SingletonMB<GameManager>.Instance?.SpringBonnie?.Position ?? Vector3.zero;
    /// <summary>
    /// Reads the singleton instance, not this one, and is true while its m_isDetermined is false.
    /// </summary>
    public static bool IsJumpscareDetermined => !SingletonMB<BonnieController>.Instance.m_isDetermined;
    /// <summary>
    /// Update lowers it by the frame time each frame and stops it at 0.
    /// </summary>
    public float PauseDetectionTimer { get; set; } = 0f;

    public bool Uninitialized => m_currentState.Equals(AnimatronicState.Uninitialized);

    public bool IsIdleMode => m_currentState.Equals(AnimatronicState.Idling);

    public bool IsChasingOrSearchMode => IsChasingMode || IsSearchingMode;

    /// <summary>
    /// Alerted counts as chasing here, so every check that uses IsChasingMode treats the alerted
    /// reaction like a chase.
    /// </summary>
    public bool IsChasingMode => m_currentState.Equals(AnimatronicState.Chasing) || m_currentState.Equals(AnimatronicState.Alerted);

    public bool IsSearchingMode => m_currentState.Equals(AnimatronicState.Searching);

    public bool IsLuringMode => m_currentState.Equals(AnimatronicState.Lured);

    public bool IsPatrollingMode => m_currentState.Equals(AnimatronicState.Patrolling);

    public bool IsHoldingMode => m_currentState.Equals(AnimatronicState.Holding);

    public bool IsSpawningMode => m_currentState.Equals(AnimatronicState.Spawning);

    public string ChaseMusic => chase_music;

    public float ChaseVolume => chase_volume;

    /// <summary>
    /// ConvertToBonnie has no case for Alerted, so calling this while alerted throws; SaveState
    /// returns early in that state for this reason.
    /// </summary>
    public BonnieState GetAIState() => ConvertToBonnie(m_currentState);

    public override AnimatronicNPC GetAnimatronicNPC => SingletonMB<GameManager>.Instance.SpringBonnie;
    public SpringBonnie GetSpringBonnie => SingletonMB<GameManager>.Instance.SpringBonnie;

    public override SerializableList<PatrolPathNightInformation> LoadedNightConfig_ConfiguredPatrolPaths =>
        LocationManager.LoadedNightConfig.ConfiguredBonniePatrolPaths;

    public override PatrolPath LoadedLocationConfig_DefaultPatrolPath =>
        LocationManager.LoadedLocationConfig.DefaultBonniePatrolPath;
    public bool isBonnieActive => m_aiEnabled;
    public Stack<NoiseMakerBreakObject> NoiseMakerBreakObjects => noiseMakerBreakObjects;
    /// <summary>
    /// Allows a redirect both while actually lured and after reaching the noise's room, provided no
    /// chase has begun.
    /// </summary>
    public bool CanRedirectLure { get => IsLuringMode || (m_isAtNoiseTargetRoom && !IsChasingMode); }

    /// <summary>
    /// Maps the public BonnieState onto the base class state one to one. AnimatronicState.Alerted
    /// has no BonnieState counterpart, so code that needs it calls base.SetState directly.
    /// </summary>
    protected AnimatronicState ConvertToAnimatronic(BonnieState state) => state switch {
        BonnieState.Uninitialized => AnimatronicState.Uninitialized,
        BonnieState.Idling => AnimatronicState.Idling,
        BonnieState.Patrolling => AnimatronicState.Patrolling,
        BonnieState.Lured => AnimatronicState.Lured,
        BonnieState.Chasing => AnimatronicState.Chasing,
        BonnieState.Searching => AnimatronicState.Searching,
        BonnieState.Holding => AnimatronicState.Holding,
        BonnieState.Spawning => AnimatronicState.Spawning,
        _ => throw new ArgumentOutOfRangeException(nameof(state))
    };

    protected BonnieState ConvertToBonnie(AnimatronicState state) => state switch {
        AnimatronicState.Uninitialized => BonnieState.Uninitialized,
        AnimatronicState.Idling => BonnieState.Idling,
        AnimatronicState.Patrolling => BonnieState.Patrolling,
        AnimatronicState.Lured => BonnieState.Lured,
        AnimatronicState.Chasing => BonnieState.Chasing,
        AnimatronicState.Searching => BonnieState.Searching,
        AnimatronicState.Holding => BonnieState.Holding,
        AnimatronicState.Spawning => BonnieState.Spawning,
        _ => throw new ArgumentOutOfRangeException(nameof(state))
    };

    /// <summary>
    /// Must be called before the first speed or action lookup, because GetDifficultyAISettingGroup
    /// reads the group from these settings.
    /// </summary>
    public void UpdateSettings(AISettingScript.AISetting setting) => m_loadedSettings = setting;

    public float DetectRange => m_detectRange;

    /// <summary>
    /// Passes null as the action array, so the base SetState gets no explicit actions; the
    /// overloads below forward extra actions through the private params version.
    /// </summary>
    public void SetState(BonnieState newState, bool strict = true) =>
        SetState(newState, strict, null);

    // The strict flag under the name the noise system gives it (nullable, so that a plain bool still takes the one above).
    public void SetState(BonnieState newState, bool? shouldLock) => SetState(newState, shouldLock ?? true);

    /// <summary>
    /// Every SetState call in this class that takes actions resolves here, converts the state and
    /// forwards strict and the actions to the base class.
    /// </summary>
    private void SetState(BonnieState newState, bool strict, params ZALRIVAN.AIActionInfo[] actions) =>
        base.SetState(ConvertToAnimatronic(newState), strict, actions);
    /// <summary>
    /// Reacts to a change of state before it is committed: m_currentState still holds the state
    /// being left, so the comparisons with newState detect a real change, and IsSpawningMode refers
    /// to the old state.
    /// </summary>
    protected override void OnStateChangeBegin(AnimatronicState newState)
    {
        base.OnStateChangeBegin(newState);

        switch (newState)
        {
            case AnimatronicState.Lured:
            {
                // Checks for an actual change, so re-applying Lured does not invoke the lure
                // listeners again.
                if (newState != m_currentState)
                {
                    OnLureEvent?.Invoke();
                }
            }
                break;

            case AnimatronicState.Chasing:
            {
                // Restarted even when Chasing is re-applied, so each call pushes back the earliest
                // point at which SetChaseIfValid may trigger again.
                m_chaseCooldown.Reset();

                if (newState != m_currentState)
                {
                    OnChaseEvent?.Invoke();

                    // Loads the game-over jumpscare asset as soon as a chase starts, so it is
                    // ready if the chase ends in capture.
                    SingletonSO<PrefabCollectionScript>.Instance.LoadAsset("GameOverJumpscare");
                    SingletonMB<BaseInsanitySystem>.Instance.AddInsanityDisposable(
                        SingletonMB<BaseInsanitySystem>.Instance.IncChase);

                    // The scream is played only in scenes whose name contains "Past" or "OSH";
                    // MatchingRoom travels with it.
                    if (SceneManager.GetActiveScene().name.Contains("Past") ||
                        SceneManager.GetActiveScene().name.Contains("OSH"))
                        GetSpringBonnie.Randomizer_PlayVO(GetSpringBonnie.screamSFX, GetSpringBonnie.screamMuffledSFX,
                            MatchingRoom);
                }
            }
                break;

            case AnimatronicState.Spawning:
                m_spawningTimer.Reset();
                break;

            case AnimatronicState.Patrolling:
                SetupAutomaticPatrolPath();
                break;
        }

        // Leaving Spawning for a chase or a lure places Bonnie in a random room next to the
        // player's room, so the chase starts one room away instead of at a hidden spawn point.
        if (IsSpawningMode)
        {
            if (newState == AnimatronicState.Chasing || newState == AnimatronicState.Lured)
            {
                NavMeshLocations.TryGetRandomAdjacent(SingletonMB<LocationManager>.Instance.CurrentRoom.name, out var roomName);

                var spawnPatrolPath = new PatrolPath()
                {
                    InitialPathByName = new PatrolPath.PathNode[]
                    {
                        new PatrolPath.PathNode()
                        {
                            Name = roomName
                        }
                    }
                };

                PatrolPathSetup(spawnPatrolPath);

                // Looks for a navmesh point within 0.5 units of the room position on area mask 1;
                // Warp runs only if that succeeds. Either way the spawn timer is restarted.
                if (NavMesh.SamplePosition(m_generatedPatrolPath.TargetRoomPosition, out var navMeshHit, 0.5f, 1)
                    && GetSpringBonnie.NavigationAgent.Warp(navMeshHit.position))
                {
                    Log.QuickDebug($"Successfully teleported bonnie @ {navMeshHit.position}. Current position: {GetSpringBonnie.Position}");
                }
                else
                {
                    Log.Error($"Failed to teleport bonnie to {m_generatedPatrolPath.TargetRoomPosition}. Current position: {GetSpringBonnie.Position}");
                }

                m_spawningTimer.Reset();
            }
        }

        // The jumpscare speed applies only to the chase that was started by a jumpscare; any other
        // new state drops it.
        if (newState != AnimatronicState.Chasing)
        {
            m_chaseByJumpscare = false;
        }
    }
    /// <summary>
    /// Applies the effects of the state just entered: chase and search clear pending noise, and
    /// only a chase starts Oswald's speed boost, chase music and loops. Every other state turns off
    /// chase mode on interactables and events.
    /// </summary>
    protected override void OnStateChangeEnd()
    {
        base.OnStateChangeEnd();

        if (IsChasingMode || IsSearchingMode)
        {
            if ((bool)SingletonMB<NoiseSystem>.Instance)
                SingletonMB<NoiseSystem>.Instance.BonniePurified();

            if (IsChasingMode)
            {
                SingletonMB<GameManager>.Instance.Oswald.EnableTemporarySpeedBoost();
                ManagedInteractable.SetInteractablesChaseState(true);
                ManagedEvents.SetInteractablesChaseState(true);

                // Chase music is skipped once "OswaldTag" is among the interacted objects;
                // AddLoops makes the same check itself.
                if ((bool)SingletonMB<AudioManager>.Instance && !GameSave.Current.InteractedObjects.Contains("OswaldTag"))
                    SingletonMB<AudioManager>.Instance.SetChaseMusic(chase_music, chase_volume);
                StartCoroutine(AddLoops());
            }
            else
            {
                ManagedInteractable.SetInteractablesChaseState(false);
                ManagedEvents.SetInteractablesChaseState(false);
            }
        }
        else
        {
            ManagedInteractable.SetInteractablesChaseState(false);
            ManagedEvents.SetInteractablesChaseState(false);
        }

        // Runs for every state, so adventure interactables always refresh after a state change.
        AdventureInteractable.UpdateAllStates();
    }

    /// <summary>
    /// Always returns the Normal group; difficulty enters only through the DifficultyHelper factors
    /// applied by the callers.
    /// </summary>
    public AISettingScript.AISettingGroup GetDifficultyAISettingGroup() => m_loadedSettings.Normal;

    /// <summary>
    /// Lured speed is 2.5 times patrol speed, times darkness and difficulty; for example, a patrol
    /// speed of 1 in a dark room (1.3) with a difficulty factor of 1 gives 3.25.
    /// </summary>
    public float GetLuredSpeed() => GetDifficultyAISettingGroup().PatrolSpeed * 2.5f *
                                    GetDarknessMultiplier(m_darknessSpeedMultiplier) * GetDifficultyMoveSpeed();

    /// <summary>
    /// Gives the chase speed as a piecewise function of chaseElapsed. With the default times 5, 10,
    /// 15 and 20, an elapsed time of 7.5 s lies halfway through the first blend, so it returns the
    /// average of chase speed and parallel speed. A start time equal to its end time skips that
    /// blend, because the range condition can never hold, so the division never runs.
    /// </summary>
    public float GetChaseSpeed()
    {
        var aiGroup = GetDifficultyAISettingGroup();
        // Despite its name, this factor combines darkness and difficulty, and the speeds below are
        // built from it.
        var darkness = GetDarknessMultiplier(m_darknessSpeedMultiplier) * GetDifficultyMoveSpeed();

        var chaseSpeed = (m_chaseByJumpscare ? aiGroup.ChaseSpeedJumpscare : aiGroup.ChaseSpeedNormal) * darkness;
        var parallelSpeed = SingletonMB<GameManager>.Instance.Oswald.RunSpeed * darkness;
        // Parallel speed already contains the factor, so sprint speed applies it twice. With run
        // speed 2, a factor of 1.3 and modifier 2, parallel speed is 2.6 and sprint speed is 2.6 ×
        // 2 × 1.3 = 6.76.
        var sprintSpeed = parallelSpeed * m_SprintSpeedModifier * darkness;

        if (chaseElapsed < m_timeToStartParallel)
            return chaseSpeed;
        if (chaseElapsed < m_timeToEndParallel)
            return (chaseElapsed - m_timeToStartParallel) / (m_timeToEndParallel - m_timeToStartParallel) * (parallelSpeed - chaseSpeed) + chaseSpeed;
        if (chaseElapsed < m_timeToStartSprint)
            return parallelSpeed;
        if (chaseElapsed < m_timeToEndSprint)
            return (chaseElapsed - m_timeToStartSprint) / (m_timeToEndSprint - m_timeToStartSprint) * (sprintSpeed - parallelSpeed) + parallelSpeed;
        return sprintSpeed;
    }

    public float GetPatrolSpeed() => GetDifficultyAISettingGroup().PatrolSpeed *
                                     GetDarknessMultiplier(m_darknessSpeedMultiplier) * GetDifficultyMoveSpeed();

    public float GetSearchSpeed() => GetDifficultyAISettingGroup().SearchSpeed *
                                     GetDarknessMultiplier(m_darknessSpeedMultiplier) * GetDifficultyMoveSpeed();

    /// <summary>
    /// Returns 1 only when the save marks the room as lit and LocationManager also reports it lit;
    /// otherwise it returns the given multiplier. Both checks concern LocationManager's current
    /// room, not the room Bonnie is in.
    /// </summary>
    public float GetDarknessMultiplier(float multiplier)
    {
        if (GameSave.Current.GetIsRoomLit(SingletonMB<LocationManager>.Instance.LocationPrefix,
                SingletonMB<LocationManager>.Instance.CurrentRoomName)
            && SingletonMB<LocationManager>.Instance.IsCurrentRoomLit())
        {
            return 1f;
        }

        return multiplier;
    }

    /// <summary>
    /// Each of these helpers passes the aggression level from Start and two constants to
    /// DifficultyHelper. The room-stay and chase-reaction helpers pass a negative second constant,
    /// while the move-speed and detect-range helpers pass a positive one.
    /// </summary>
    private float GetDifficultyMoveSpeed() =>
        DifficultyHelper.GetDifficultyMultiplier(m_bonnieDifficulty, 0.75f, 0.05f);

    private float GetDifficultyRoomStayTime() =>
        DifficultyHelper.GetDifficultyMultiplier(m_bonnieDifficulty, 1.25f, -0.25f);

    private float GetDifficultyDetectRange() =>
        DifficultyHelper.GetDifficultyMultiplier(m_bonnieDifficulty, 0.95f, 0.01f);

    private float GetDifficultyChaseReaction() =>
        DifficultyHelper.GetDifficultyMultiplier(m_bonnieDifficulty, 2f, -0.2f);

    /// <summary>
    /// Gives per-facing door timings. enterTime is how long TryingToUseDoor lasts, and doorOpenTime
    /// is the delay before the fade-out starts, so the fade lasts the difference: facing E gives
    /// 2.5 - 2 = 0.5 s and facing N gives 0.5 s. A missing door gets the N timings.
    /// </summary>
    public static void GetDoorUsageDuration(InteractableDoor door, out float enterTime, out float doorOpenTime)
    {
        if (!door)
        {
            enterTime = 2f;
            doorOpenTime = 1.5f;
            return;
        }
        
        switch (door.enterAnimFacing)
        {
            case InteractableDoor.EnterAnimFacing.N:
                enterTime = 2f;
                doorOpenTime = 1.5f;
                break;
            
            case InteractableDoor.EnterAnimFacing.E:
            case InteractableDoor.EnterAnimFacing.W:
                enterTime = 2.5f;
                doorOpenTime = 2f;
                break;
            
            case InteractableDoor.EnterAnimFacing.SE:
            case InteractableDoor.EnterAnimFacing.SW:
                enterTime = 2.5f;
                doorOpenTime = 1.5f;
                break;

            default:
                enterTime = 2.5f;
                doorOpenTime = 2f;
                break;
        }
    }
    
    /// <summary>
    /// Restores the sprite from transparent to opaque over the fixed 0.35 s below. It ends early
    /// and fully opaque if a lure or chase begins, and clears _doorFadeIn so that the next door
    /// traversal can start a new fade.
    /// </summary>
    private IEnumerator FadeInThroughDoor(float length)
    {
        var spriteRenderer = GetSpringBonnie.GetCustomAnimator.GetSpriteRenderer;
        
        var startTime = Time.time;
        const float duration = 0.35f;
        var endTime = startTime + duration;
        spriteRenderer.color = new Color(1f, 1f, 1f, 0f);
        while (Time.time <= endTime)
        {
            if (IsLuringMode || IsChasingMode)
            {
                spriteRenderer.color = new Color(1f, 1f, 1f, 1f);
                _doorFadeIn = null;
                yield break;
            }
            
            var t = Mathf.Clamp01((Time.time - startTime) / duration);
            spriteRenderer.color = new Color(1f, 1f, 1f, t);
            yield return null;
        }

        spriteRenderer.color = new Color(1f, 1f, 1f, 1);
        _doorFadeIn = null;
    }

    /// <summary>
    /// Lowers alpha linearly from 1 to 0 over length seconds; with a length of 0.5, the alpha is
    /// 0.5 after 0.25 s. The sprite then stays transparent for 0.15 s before being made opaque
    /// again, and a lure or chase ends the fade at once with full opacity.
    /// </summary>
    private IEnumerator FadeOutThroughDoor(float length)
    {
        var spriteRenderer = GetSpringBonnie.GetCustomAnimator.GetSpriteRenderer;
        
        var startTime = Time.time;
        var endTime = startTime + length;
        while (Time.time <= endTime)
        {
            if (IsLuringMode || IsChasingMode)
            {
                spriteRenderer.color = new Color(1f, 1f, 1f, 1f);
                yield break;
            }
            
            var t = Time.time - startTime;
            var alpha = Mathf.Clamp01(1f - (t / length));
            spriteRenderer.color = new Color(1f, 1f, 1f, alpha);
            yield return null;
        }
        
        spriteRenderer.color = new Color(1f, 1f, 1f, 0f);
        yield return new WaitForSeconds(0.15f);
        spriteRenderer.color = new Color(1f, 1f, 1f, 1f);
    }

    /// <summary>
    /// Replaces the pause timer with a new one of the given length. It halts movement only when a
    /// GameManager exists, so calling it before the scene is set up only stores the duration.
    /// </summary>
    public void SetPauseDuration(float duration)
    {
        m_pauseTimer = new Timer(duration);

        if (SingletonMB<GameManager>.Instance)
        {
            GetSpringBonnie.StopNavMesh();
            GetSpringBonnie.Stop();
        }
    }

    public void EnableAI() => m_aiEnabled = true;

    public void DisableAI() => m_aiEnabled = false;

    public void SetChaseByJumpscare() => m_chaseByJumpscare = true;

    public void SetReadyForNextPath() => m_doNextPatrol = true;

    public void SetIdleDetectRange(float range) => m_detectRangeIdle = range;

    public void SetPatrolDetectRange(float range) => m_detectRangePatrol = range;

    public void SetCurrentFrameDetectRange(float range) => m_detectRange = range;

    public void SetOverrideIdleAnim(string anim) => m_overrideStopAnim = anim;

    /// <summary>
    /// The argument means "detection on", so it is stored inverted in m_detectionDisabled.
    /// </summary>
    public void SetDetectionState(bool state) => m_detectionDisabled = !state;

    /// <summary>
    /// Has no effect unless chasing or alerted. It restarts the cooldown so the chase cannot
    /// retrigger at once, stops the chase audio and vignette, and goes straight to a patrol
    /// sequence through SetSearchEnd.
    /// </summary>
    public void ForceStopChase()
    {
        if (IsChasingMode)
        {
            m_chaseCooldown.Reset();
            StopChaseMusic();
            SingletonMB<NoiseSystem>.Instance.UseVignette(false);
            SetSearchEnd();
        }
    }

    /// <summary>
    /// Stops the chase audio now and sets the end-of-search flag after a random 1 to 2 seconds.
    /// That flag acts only in the Searching state. The achievement is granted once Bonnie is out of
    /// Oswald's room and patrolling.
    /// </summary>
    public void QueueStopChase()
    {
        StopChaseMusic();
        UnityEngineExtensions.InvokeDelayed(this, Random.Range(1f, 2f), () => { EndSearching(); });
        UnityEngineExtensions.InvokeDelayed(this, new WaitUntil(() => !IsSameRoom && IsPatrollingMode), () => { AchievementHook.SetAchievementAcquired("Blood Pressure", 1); });
    }

    /// <summary>
    /// One-time startup: it returns false unless the AI is enabled and still uninitialized. It
    /// either restores the saved state for the loaded night or starts the first configured patrol
    /// path. Navmesh warps and the first SetState wait until the agent is active, so the state
    /// stays Uninitialized until then.
    /// </summary>
    public override bool TryRun()
    {
        if (!AIEnabled || !Uninitialized)
            return false;

        //init
        string logs = "Initializing Bonnie Controller";
        logs += "\nAttempting to initialize...";

        if (GameSave.Current.Bonnie_HasAIState(LocationManager.LoadedNightConfig.prefixData))
        {
            logs += "\nBonnie save state detected! loading save state";
            m_generatedPatrolPath = GeneratedPatrolPath.LoadFromSave(GameSave.Current.Bonnie_GetSavePatrolPath(LocationManager.LoadedNightConfig.prefixData));
            m_patrolPathIndex = GameSave.Current.Bonnie_GetPatrolPathIndex(LocationManager.LoadedNightConfig.prefixData);

            // All three ranges get the same starting value, which is 0 while detection is
            // disabled.
            m_detectRange = m_detectRangeIdle = m_detectRangePatrol =
                m_detectionDisabled ? 0f : DEFAULT_DETECT_RANGE * GetDifficultyDetectRange();

            CurrentRoom = m_generatedPatrolPath.TargetRoomName;
            // Restores a patrol change that was deferred by TrySetPatrolPath before saving; with
            // no saved entry, the deferral is cleared.
            if (GameSave.Current.Bonnie_TryGetNextPatrolState(LocationManager.LoadedNightConfig.prefixData,
                    out var nextPatrolState))
            {
                m_doNextPatrol = nextPatrolState.isReady;
                m_doNextPatrolTeleport = nextPatrolState.useTeleport;
                m_doNextPatrolIdentifier = nextPatrolState.identifier;
            }
            else
            {
                m_doNextPatrol = false;
                m_doNextPatrolTeleport = false;
                m_doNextPatrolIdentifier = string.Empty;
            }
            
            // Uses the saved position when there is one, and falls back to the target room's
            // position.
            Vector3 SpawnPosition = m_generatedPatrolPath.TargetRoomPosition;
            if (GameSave.Current.Bonnie_TryGetAIPosition(LocationManager.LoadedNightConfig.prefixData,
                    out var position))
            {
                SpawnPosition = position;
            }

            GetSpringBonnie.Position = SpawnPosition;
            GetSpringBonnie.gameObject.SetActive(true);

            logs += "\nCurrent Room    : " + m_currentRoom;
            logs += $"\nPosition        : {SpawnPosition}";
            logs += $"\nState           : {GameSave.Current.Bonnie_GetAIState(LocationManager.LoadedNightConfig.prefixData)}";

            //run after navmesh is fully initialized
            UnityEngineExtensions.InvokeDelayed(
                this,
                new WaitUntil(() => GetSpringBonnie.NavigationAgent.isActiveAndEnabled),
                () =>
                {
                    // Snaps to the navmesh within 0.5 units when possible; otherwise it warps to
                    // the raw position.
                    if (NavMesh.SamplePosition(SpawnPosition, out var navMeshHit, 0.5f, 1))
                    {
                        GetSpringBonnie.NavigationAgent.Warp(navMeshHit.position);
                    }
                    else
                    {
                        GetSpringBonnie.NavigationAgent.Warp(SpawnPosition);
                    }


                    // Not strict, so that the saved queue of actions is used as given, and the
                    // action timer is then restored to the saved remaining duration.
                    SetState(GameSave.Current.Bonnie_GetAIState(LocationManager.LoadedNightConfig.prefixData), false,
                        GameSave.Current.Bonnie_GetQueuedActions(LocationManager.LoadedNightConfig.prefixData));
                    m_actionTimer = new Timer(GameSave.Current.Bonnie_GetCurrentActionDuration(LocationManager.LoadedNightConfig.prefixData));

                    if (Captured < 0)
                        Captured = GameSave.Current.CapturedAttempts;
                }
            );
        }
        else
        {
            logs += "\nSetting up new patrol state";
            // A fresh start builds the patrol path from the current patrol index and then starts
            // Bonnie in the path's target room.
            SetupConfiguredPatrolPath();
            m_detectRange = m_detectRangeIdle = m_detectRangePatrol =
                m_detectionDisabled ? 0f : DEFAULT_DETECT_RANGE * GetDifficultyDetectRange();
            CurrentRoom = m_generatedPatrolPath.TargetRoomName;
            GetSpringBonnie.Position = m_generatedPatrolPath.TargetRoomPosition;
            GetSpringBonnie.gameObject.SetActive(true);

            logs += "\nCurrent Room    : " + m_currentRoom;
            logs += $"\nPosition        : {m_generatedPatrolPath.TargetRoomPosition}";
            logs += $"\nState           : {m_generatedPatrolPath.IdealAction}";

            //run after navmesh is fully initialized
            UnityEngineExtensions.InvokeDelayed(
                this,
                new WaitUntil(() => GetSpringBonnie.NavigationAgent.isActiveAndEnabled),
                () =>
                {
                    if (NavMesh.SamplePosition(m_generatedPatrolPath.TargetRoomPosition, out var navMeshHit, 0.5f, 1))
                    {
                        GetSpringBonnie.NavigationAgent.Warp(navMeshHit.position);
                    }
                    else
                    {
                        GetSpringBonnie.NavigationAgent.Warp(m_generatedPatrolPath.TargetRoomPosition);
                    }

                    // Turns the path's post-patrol decision into a starting state. Idling and
                    // patrolling variants queue a room-stay of 5 seconds plus the difficulty
                    // room-stay value, then PatrolRoomDone, which picks the next step.
                    switch (m_generatedPatrolPath.IdealAction)
                    {
                        case ZALRIVAN.AIPostPatrolDecision.KeepPatrolling:
                            SetState(BonnieState.Patrolling, strict: true);
                            break;

                        case ZALRIVAN.AIPostPatrolDecision.KeepPatrollingBlind:
                            SetState(BonnieState.Patrolling, false,
                                AIActionHelper.GetEndOfAction(AIActions.GoToTargetRoomBlind, 0f),
                                AIActionHelper.GetDuration(AIActions.IdleBlind, 5f + GetDifficultyRoomStayTime(), 0f),
                                AIActionHelper.GetEndOfAction(AIActions.PatrolRoomDone, 0f));
                            break;

                        case ZALRIVAN.AIPostPatrolDecision.HoldBusy:
                            SetState(BonnieState.Idling, false,
                                AIActionHelper.GetDuration(AIActions.IdleBusy, 5f + GetDifficultyRoomStayTime(), 0f),
                                AIActionHelper.GetEndOfAction(AIActions.PatrolRoomDone, 0f));
                            break;

                        case ZALRIVAN.AIPostPatrolDecision.Idle:
                            SetState(BonnieState.Idling, strict: true);
                            break;

                        case ZALRIVAN.AIPostPatrolDecision.IdleShuffle:
                            SetState(BonnieState.Idling, false,
                                AIActionHelper.GetEndOfAction(AIActions.RoomRoaming, 0f),
                                AIActionHelper.GetDuration(AIActions.Idle, 5f + GetDifficultyRoomStayTime(), 0f),
                                AIActionHelper.GetEndOfAction(AIActions.PatrolRoomDone, 0f));
                            break;

                        case ZALRIVAN.AIPostPatrolDecision.IdleShuffleBlind:
                            SetState(BonnieState.Idling, false,
                                AIActionHelper.GetEndOfAction(AIActions.RoomRoamingBlind, 4f),
                                AIActionHelper.GetDuration(AIActions.IdleBlind, 5f + GetDifficultyRoomStayTime(), 4f),
                                AIActionHelper.GetEndOfAction(AIActions.PatrolRoomDone, 4f));
                            break;

                        case ZALRIVAN.AIPostPatrolDecision.IdleHoldStill:
                            SetState(BonnieState.Idling, false, AIActionHelper.GetDuration(AIActions.Idle, 5f + GetDifficultyRoomStayTime(), 4f), AIActionHelper.GetEndOfAction(AIActions.PatrolRoomDone, 4f));
                            break;

                        case ZALRIVAN.AIPostPatrolDecision.BonnieSpecial_Night3TyingChild:
                            // A custom-ended action stays current until some other code removes
                            // it.
                            SetState(BonnieState.Idling, false, new ZALRIVAN.AIActionInfo(AIActions.BonnieTyingUpIgnorePlayer, ZALRIVAN.AIActionEndType.Custom, 0f));
                            break;
                    }

                    if (Captured < 0)
                        Captured = GameSave.Current.CapturedAttempts;
                }
            );
        }

        Log.Message(logs);
        logs = string.Empty;
        return true;
    }

    /// <summary>
    /// Moves to the next configured patrol path, stopping at the last one. With 3 paths and an
    /// index of 2, newIndex is still 2 and the method returns without doing anything, even if a
    /// patrolPath was passed.
    /// </summary>
    public void NextPatrolPath(bool teleport = false, PatrolPath? patrolPath = null)
    {
        int newIndex = Mathf.Min(m_patrolPathIndex + 1, LocationManager.LoadedNightConfig.ConfiguredBonniePatrolPaths.Count - 1);

        if (m_patrolPathIndex == newIndex)
            return;

        m_patrolPathIndex = newIndex;

        // An explicit path replaces the configured one, but the index still moves forward.
        if (patrolPath.HasValue)
            PatrolPathSetup(patrolPath.Value);
        else
            SetupConfiguredPatrolPath();

        // Warps straight to the target room position without sampling the navmesh, unlike the
        // other warps in this class.
        if (teleport)
            GetSpringBonnie.NavigationAgent.Warp(m_generatedPatrolPath.TargetRoomPosition);

        // Follows the same decision mapping as TryRun; the patrolling variants first move the
        // target to the next room on the path.
        switch (m_generatedPatrolPath.IdealAction)
        {
            case ZALRIVAN.AIPostPatrolDecision.KeepPatrolling:
                TrySetTargetToNextRoom();
                SetState(BonnieState.Patrolling, strict: true);
                break;

            case ZALRIVAN.AIPostPatrolDecision.KeepPatrollingBlind:
                TrySetTargetToNextRoom();
                SetState(BonnieState.Patrolling, false,
                    AIActionHelper.GetEndOfAction(AIActions.GoToTargetRoomBlind, 0f),
                    AIActionHelper.GetDuration(AIActions.IdleBlind, 5f + GetDifficultyRoomStayTime(), 0f),
                    AIActionHelper.GetEndOfAction(AIActions.PatrolRoomDone, 0f));
                break;

            case ZALRIVAN.AIPostPatrolDecision.Idle:
                SetState(BonnieState.Idling, strict: true);
                break;

            case ZALRIVAN.AIPostPatrolDecision.IdleShuffle:
                SetState(BonnieState.Idling, false,
                    AIActionHelper.GetEndOfAction(AIActions.RoomRoaming, 4f),
                    AIActionHelper.GetDuration(AIActions.IdleLookAround, 5f + GetDifficultyRoomStayTime(), 4f),
                    AIActionHelper.GetEndOfAction(AIActions.PatrolRoomDone, 4f));
                break;

            case ZALRIVAN.AIPostPatrolDecision.IdleShuffleBlind:
                SetState(BonnieState.Idling, false,
                    AIActionHelper.GetEndOfAction(AIActions.RoomRoamingBlind, 0f),
                    AIActionHelper.GetDuration(AIActions.IdleBlind, 5f + GetDifficultyRoomStayTime(), 0f),
                    AIActionHelper.GetEndOfAction(AIActions.PatrolRoomDone, 0f));
                break;
            
            case ZALRIVAN.AIPostPatrolDecision.IdleHoldStill:
                SetState(BonnieState.Idling, false,
                    AIActionHelper.GetDuration(AIActions.IdleLookAround, 5f + GetDifficultyRoomStayTime(), 4f), 
                    AIActionHelper.GetEndOfAction(AIActions.PatrolRoomDone, 4f));
                break;

            case ZALRIVAN.AIPostPatrolDecision.BonnieSpecial_Night3TyingChild:
                SetState(BonnieState.Idling, false, new ZALRIVAN.AIActionInfo(AIActions.BonnieTyingUpIgnorePlayer, ZALRIVAN.AIActionEndType.Custom, 0f));
                break;
            
            // Points the target at the path's room first, so that GoToTargetRoom walks there
            // before the busy idle starts.
            case ZALRIVAN.AIPostPatrolDecision.HoldBusy:
                UpdateTargetRoomFromGeneratedPath();
                SetState(BonnieState.Idling, strict: false,
                    AIActionHelper.GetEndOfAction(AIActions.GoToTargetRoom, 0f),
                    AIActionHelper.GetDuration(AIActions.IdleBusy, 5f + GetDifficultyRoomStayTime(), 4f),
                    AIActionHelper.GetEndOfAction(AIActions.PatrolRoomDone, 0f)
                );
                break;
        }
    }

    /// <summary>
    /// During a chase, search or lure, the request is stored and false is returned. Update applies
    /// it once the queue runs empty, or, when not luring, on the first frame outside chase and
    /// search.
    /// </summary>
    public bool TrySetPatrolPath(string targetIdentifier, bool teleport = false, PatrolPath? patrolPath = null)
    {
        if (IsChasingMode || IsSearchingMode || IsLuringMode)
        {
            m_doNextPatrol = true;
            m_doNextPatrolTeleport = teleport;
            m_doNextPatrolIdentifier = targetIdentifier;
            return false;
        }
        
        SetPatrolPath(targetIdentifier, teleport, patrolPath);
        return true;
    }

    /// <summary>
    /// Selects a configured path by identifier, ignoring case, or uses the given path. An unknown
    /// identifier falls back to NextPatrolPath, and an identifier for the path already in use only
    /// logs an error and returns.
    /// </summary>
    public void SetPatrolPath(string targetIdentifier, bool teleport = false, PatrolPath? patrolPath = null)
    {
        int targetIndex = -1;

        if (!patrolPath.HasValue)
        {
            for (int i = 0; i < LocationManager.LoadedNightConfig.ConfiguredBonniePatrolPaths.Count; i++)
            {
                if (LocationManager.LoadedNightConfig.ConfiguredBonniePatrolPaths[i].patrolPaths.Identifier.ToLower().Equals(targetIdentifier.ToLower()))
                {
                    targetIndex = i;
                    break;
                }
            }

            if (targetIndex < 0)
            {
                Log.Error($"Error, can't find a patrol path with identifier = {targetIdentifier} " +
                                  $"\nWill be using a default patrol path selection (NextPatrolPath)");
                NextPatrolPath(teleport);
                return;
            }

            if (m_patrolPathIndex == targetIndex)
            {
                Log.Error($"Failed to set patrol path, patrol path index ({m_patrolPathIndex}) is the same as the target index ({targetIndex})");
                return;
            }
            
            m_patrolPathIndex = targetIndex;
            
            SetupConfiguredPatrolPath();
        }
        else
        {
            PatrolPathSetup(patrolPath.Value);
        }

        // While spawning, the character is enabled and the path starts at once; otherwise the
        // start waits until the agent is enabled and on the navmesh, since a Warp fails off the
        // mesh.
        if (IsSpawningMode)
        {
            GetSpringBonnie.gameObject.SetActive(true);
            GetSpringBonnie.NavigationAgent.enabled = true;
            Main();
        }
        else
        {
            UnityEngineExtensions.InvokeDelayed(this, new WaitUntil(() => GetSpringBonnie.NavigationAgent.enabled &&
                                                                          GetSpringBonnie.NavigationAgent.isActiveAndEnabled &&
                                                                          GetSpringBonnie.NavigationAgent.isOnNavMesh), Main);
        }
        
        // Runs when the agent is ready. It does nothing if a chase began in the meantime, so a
        // queued path change cannot interrupt the chase.
        void Main()
        {
            if(IsChasingMode) return;
            
            if (teleport && NavMesh.SamplePosition(m_generatedPatrolPath.TargetRoomPosition, out var navMeshHit, 0.5f, 1)
                && GetSpringBonnie.NavigationAgent.Warp(navMeshHit.position))
            {
                Log.QuickDebug($"Successfully teleported bonnie @ {navMeshHit.position}. Current position: {GetSpringBonnie.Position}");
            }
            else
            {
                Log.Error($"Failed to teleport bonnie to {m_generatedPatrolPath.TargetRoomPosition}. Current position: {GetSpringBonnie.Position}");
            }

            // Starts patrolling with a single PatrolRoomDone, whose initialization then dispatches
            // on the new path's decision.
            SetState(BonnieState.Patrolling, false,
                new ZALRIVAN.AIActionInfo(AIActions.PatrolRoomDone, ZALRIVAN.AIActionEndType.EndOfAction, 4f));
        }
    }

    /// <summary>
    /// Resets the controller to Uninitialized so that TryRun can start it. The layer fields become
    /// bit masks such as 1 &lt;&lt; layerIndex, used by the room raycasts.
    /// </summary>
    void Start()
    {
        m_patrolPathIndex = 0;
        m_searchCounter = 0;
        m_stateTimer = new Timer();
        m_pauseTimer = new Timer();
        m_doorTimer = new Timer(2f);
        m_invisibilityTimer = new Timer(0.05f);
        m_spawningTimer = new Timer(30f);
        m_chaseCooldown = new Timer(1f);
        m_endSearch = false;
        m_generatedPatrolPath = null;
        m_currentState = AnimatronicState.Uninitialized;
        CurrentRoom = string.Empty;
        floor_layer = 1 << LayerMask.NameToLayer("Floor");
        room_layer = 1 << LayerMask.NameToLayer("Room");
        m_bonnieDifficulty = GameSave.Current.Difficulty_SpringBonnieAggression;
    }

    /// <summary>
    /// Subscribes only while enabled, so a disabled controller does not write its state when a save
    /// starts.
    /// </summary>
    private void OnEnable() => GameLoader.OnSaveGameStarted += SaveState;

    private void OnDisable() => GameLoader.OnSaveGameStarted -= SaveState;

    // The save keeps what TryRun restores on the loaded night (an alert has no saved state of its own).
    private void SaveState()
    {
        // Uninitialized is skipped because there is no generated path yet to write.
        if (!AIEnabled || Uninitialized || m_currentState == AnimatronicState.Alerted)
            return;

        string level = LocationManager.LoadedNightConfig.prefixData;
        GameSave.Current.Bonnie_SetAIState(level, GetAIState());
        GameSave.Current.Bonnie_SetAIPosition(level, GetSpringBonnie.Position);
        GameSave.Current.Bonnie_SetSavePatrolPath(level, m_generatedPatrolPath.ToSavableFormat());
        GameSave.Current.Bonnie_SetPatrolPathIndex(level, m_patrolPathIndex);
        GameSave.Current.Bonnie_SetNextPatrolState(level, m_doNextPatrol, m_doNextPatrolTeleport, m_doNextPatrolIdentifier);
        GameSave.Current.Bonnie_SetQueuedActions(level, QueuedActions);
        GameSave.Current.Bonnie_SetCurrentActionDuration(level, CurrentActionDuration);
    }

    [SerializeField]
    private LayerMask floor_layer;

    [SerializeField]
    private LayerMask room_layer;

    public void EndSearching() => m_endSearch = true;

    /// <summary>
    /// Returns from a chase to patrol with a fresh ready cycle. Random.Range(0, 2) on integers
    /// gives 0 or 1, so both sequences have an equal chance; the first roams near Oswald and laughs
    /// before heading to the target room.
    /// </summary>
    private void SetSearchEnd()
    {
        m_endSearch = false;
        m_currentStateMode = ZALRIVAN.AIStateMode.Ready;

        int randomNumber = Random.Range(0, 2);
        ZALRIVAN.AIActionInfo[] newActions;
        if (randomNumber == 0)
        {
            newActions = new ZALRIVAN.AIActionInfo[]
            {
                AIActionHelper.GetDuration(AIActions.IdleLookAround, 1f, 4f),
                AIActionHelper.GetEndOfAction(AIActions.RoomRoamingNearPlayer, 4f),
                AIActionHelper.GetEndOfAction(AIActions.IdleLaugh, 4f),
                AIActionHelper.GetDuration(AIActions.IdleLookAround, 1f, 4f),
                AIActionHelper.GetEndOfAction(AIActions.GoToTargetRoom, 4f),
                AIActionHelper.GetEndOfAction(AIActions.PatrolRoomDone, 4f)
            };
        } else
        {
            newActions = new ZALRIVAN.AIActionInfo[]
            {
                AIActionHelper.GetDuration(AIActions.IdleLookAround, 1f, 4f),
                AIActionHelper.GetEndOfAction(AIActions.GoToTargetRoom, 4f),
                AIActionHelper.GetEndOfAction(AIActions.PatrolRoomDone, 4f)
            };
        }
        
        SetState(BonnieState.Patrolling, strict: true, newActions);
    }

    /// <summary>
    /// Runs only with the AI enabled. While the agent is on an off-mesh link and the current action
    /// allows door use, it halts and, once per door, schedules the fade-out and queues
    /// TryingToUseDoor followed by UseDoor. Away from doors, it updates CurrentRoom from a downward
    /// raycast.
    /// </summary>
    void FixedUpdate()
    {
        if (!m_aiEnabled)
        {
            return;
        }

        if (GetSpringBonnie.NavigationAgent.isOnOffMeshLink && AllowedToUseDoor)
        {
            GetSpringBonnie.Stop();

            if (!m_atDoor)
            {
                // The room under the first corner of the path, found by a downward raycast of 3
                // units on the room layer, becomes the room Bonnie is about to enter.
                if (Physics.Raycast(GetSpringBonnie.NavigationAgent.path.corners[0], Vector3.down, out var hit, 3f, (int)room_layer))
                {
                    m_nextRoom = hit.transform.name;
                }

                // Setting m_atDoor makes this block run once per door; Update clears it when the
                // UseDoor action completes.
                m_atDoor = true;

                currentDoor = GetDoorInUse();
                
                GetDoorUsageDuration(currentDoor.doorUsed, out var enterTime, out var doorOpenTime);
                    
                // The fade-out starts after doorOpenTime and lasts for the rest of enterTime, so
                // Bonnie is gone by the time the door action ends.
                _doorOpenTimer = this.InvokeDelayed(doorOpenTime, () =>
                {
                    _doorFadeOut = StartCoroutine(FadeOutThroughDoor(enterTime - doorOpenTime));
                });

                // Doors with an explicit animation-end component end TryingToUseDoor themselves,
                // so the action is custom-ended instead of timed.
                if (currentDoor.doorUsed && currentDoor.doorUsed.HasComponent<BonnieDoorExplicitAnimationEndEvent>())
                {
                    currentDoor.doorUsed.PlayDoorOpenAnimation(currentDoor.isEntering, true);
                    AddPriorityAction(new[]
                    {
                        AIActionHelper.GetActionInfo(AIActions.TryingToUseDoor, ZALRIVAN.AIActionEndType.Custom, 0f, 0f), 
                        AIActionHelper.GetEndOfAction(AIActions.UseDoor, 0f)
                    }, true);
                }
                else
                {
                    if (currentDoor.doorUsed)
                    {
                        var aiDoorTag = currentDoor.doorUsed.GetComponent<AIDoorTag>();
                        // A disabled tag or one without DontOpenDoor still lets the door open
                        // after doorOpenTime; pull-cord and curtain doors open without the unlock
                        // sound.
                        if (aiDoorTag == null || !aiDoorTag.enabled || !aiDoorTag.DontOpenDoor)
                        {
                            this.InvokeDelayed(doorOpenTime, () =>
                            {
                                currentDoor.doorUsed.PlayDoorOpenAnimation(true);

                                var internalDoor = currentDoor.doorUsed.GetComponent<InteractableDoor>();
                                if (internalDoor != null)
                                {
                                    if (internalDoor.enterAnimType != InteractableDoor.EnterAnimType.PullCord &&
                                        internalDoor.enterAnimType != InteractableDoor.EnterAnimType.Curtain)
                                    {
                                        PlayOpenDoorSFX(m_currentRoom, m_nextRoom);
                                    }
                                }
                            });
                        }
                        else
                        {
                            var doorInteractable = currentDoor.doorUsed.GetComponent<InteractableDoor>();
                            // A pull-cord door that does not open still plays its own sound at the
                            // exit point of the room's entrance door.
                            if (doorInteractable != null && doorInteractable.enterAnimType == InteractableDoor.EnterAnimType.PullCord && 
                                SoundDatabaseDataScript.TryGetAudioByType(AudioDatabaseType.Environment, "Attic Door Bonnie", out var clip, PlayMode.SingleFromMultipleRandomByWeight))
                            {
                                DirectionalAudioSystem.TryCreateSound(GetCurrentRoomEntranceDoor().ExitPointTransform.position, clip, SND_ATTR.ATTR_NONE, (AudioMix)null, false);
                            }
                        }

                        AddPriorityAction(new[]
                        {
                            AIActionHelper.GetDuration(AIActions.TryingToUseDoor, enterTime, 0f), 
                            AIActionHelper.GetEndOfAction(AIActions.UseDoor, 0f)
                        }, true);
                    }
                    else
                    {
                        // Without a door object, the wait lasts at least 1.6 s when the next room
                        // is Oswald's, which gives warning before Bonnie enters.
                        if (Oswald.CurrentRoom == m_nextRoom)
                        {
                            enterTime = Mathf.Max(enterTime, 1.6f);
                        }
                        AddPriorityAction(new[]
                        { 
                            AIActionHelper.GetDuration(AIActions.TryingToUseDoor, enterTime, 0f),
                            AIActionHelper.GetEndOfAction(AIActions.UseDoor, 0f) 
                        });
                    }
                }
            }
        } else
        {
            // Casts down 5 units from 1 unit above Bonnie, so small height differences still hit
            // the room collider.
            if (Physics.Raycast(GetSpringBonnie.Position + Vector3.up, Vector3.down, out var hit, 5f, (int)room_layer))
            {
                CurrentRoom = hit.collider.name;
            }
        }
    }

    /// <summary>
    /// Only doors in the visible room are considered, and only in two cases: Bonnie is in Oswald's
    /// room and the door leads to the next room, or the next room is Oswald's and the door leads to
    /// Bonnie's room. The nearest match wins. MoreLinq's MinBy can return ties, hence First.
    /// </summary>
    public DoorUseInfo GetDoorInUse()
    {
        var matchingDoors = SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors.Where(door =>
            (SpringBonnie.CurrentRoom == Oswald.CurrentRoom && door.ConnectedRoom == m_nextRoom) ||
            (m_nextRoom == Oswald.CurrentRoom && door.ConnectedRoom == SpringBonnie.CurrentRoom));

        if (matchingDoors.Any())
        {
            var doorUsed = matchingDoors.MinBy(door => Vector3.SqrMagnitude(door.Position - GetSpringBonnie.Position)).First();

            return new DoorUseInfo
            {
                doorUsed = doorUsed,
                isEntering = true,
                hasExternalAnimation = doorUsed.HasComponent<BonnieDoorExplicitAnimationEndEvent>()
            };
        }

        // When no door matches, doorUsed is null and the other fields keep their defaults.
        return new DoorUseInfo
        {
            doorUsed = null
        };
    }
    
    /// <summary>
    /// Matches doors by name. It returns null as soon as the first condition holds, and returns a
    /// door only when the next room is Oswald's and the door's name contains Bonnie's room.
    /// </summary>
    public InteractableDoor GetDoorInUseOld()
    {
        foreach (var door in SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors)
        {
            if (SpringBonnie.CurrentRoom == Oswald.CurrentRoom && door.name.Contains(m_nextRoom))
            {
                return null;
            } else if (m_nextRoom == Oswald.CurrentRoom && door.name.Contains(SpringBonnie.CurrentRoom))
            {
                return door;
            }
        }
        return null;
    }

    /// <summary>
    /// Picks the settings group for the current state and copies its actions into the queue.
    /// Holding, Spawning and Uninitialized have no group, so the queue stays as it was. Either way,
    /// the action timer is then rebuilt from the current action's duration and that action is
    /// initialized.
    /// </summary>
    protected override void LoadPredefinedActionsByState()
    {
        var settings = GetDifficultyAISettingGroup();
        var group = m_currentState switch
        {
            AnimatronicState.Idling => settings.BehaviourStates.Idle,
            AnimatronicState.Patrolling => settings.BehaviourStates.Patrol,
            AnimatronicState.Lured => settings.BehaviourStates.Lured,
            AnimatronicState.Chasing => settings.BehaviourStates.Chase,
            AnimatronicState.Searching => settings.BehaviourStates.Search,
            AnimatronicState.Alerted => settings.BehaviourStates.Alerted,
            _ => (AISettingScript.AIBehaviourByStates.AIActionGroup?)null
        };

        if (group != null)
        {
            group.Value.TryGetActions(out var aiActionInfos);
            m_queuedActions = new List<ZALRIVAN.AIActionInfo>(aiActionInfos);

            if (m_currentState == AnimatronicState.Chasing)
            {
                // A chase that opens with IdleScream gets its duration replaced by the difficulty
                // chase-reaction time, so difficulty sets how long Bonnie screams before running.
                if (aiActionInfos.Length > 0 && aiActionInfos[0].actions == AIActions.IdleScream)
                {
                    aiActionInfos[0] = new ZALRIVAN.AIActionInfo(AIActions.IdleScream, ZALRIVAN.AIActionEndType.Duration, GetDifficultyChaseReaction(), 0f);
                }
            }

            m_queuedActions = new List<ZALRIVAN.AIActionInfo>(aiActionInfos);
        }

        m_actionTimer = new Timer(GetCurrentActionInfo.duration);
        InitializeCurrentAction();
    }

    /// <summary>
    /// List.RemoveAt(0) throws on an empty list, so callers must know an action is queued;
    /// PlayNextAction is the version that checks first.
    /// </summary>
    public void RemoveFirstAction()
    {
        m_queuedActions.RemoveAt(0);

        if (HasQueuedAction)
            InitializeCurrentAction();
    }
    public void ClearActions() => m_queuedActions.Clear();

    public void RemoveFirstIfIdle()
    {
        if (m_queuedActions.Count > 0 && m_queuedActions[0].actions == AIActions.Idle)
            RemoveFirstAction();
    }

    /// <summary>
    /// Puts the action ahead of the current one; the interrupted action stays queued and starts
    /// again once the inserted ones finish.
    /// </summary>
    public void AddPriorityAction(ZALRIVAN.AIActionInfo insertedAction, bool init = true)
    {
        m_queuedActions.Insert(0, insertedAction);
        if (init)
        {
            InitializeCurrentAction();
        }
    }

    /// <summary>
    /// Keeps the order of the array, so its first element becomes the current action.
    /// </summary>
    public void AddPriorityAction(ZALRIVAN.AIActionInfo[] insertedActions, bool init = true)
    {
        m_queuedActions.InsertRange(0, insertedActions);
        if (init)
        {
            InitializeCurrentAction();
        }
    }

    /// <summary>
    /// A chance of 0 never rolls true. Unity's float Random.Range includes both ends, so a chance
    /// of 1 always rolls true, and 0.25 rolls true about a quarter of the time.
    /// </summary>
    private bool RollCanTurnOffLight(float chance) => chance > 0f && Random.Range(0f, 1f) <= chance;

    /// <summary>
    /// Refreshes the per-frame flags. A room change may switch off the light in the room just
    /// entered. m_sameRoom requires Bonnie, Oswald and the visible room to all share one name. Door
    /// info is cleared once no UseDoor action is queued and no traversal is pending.
    /// </summary>
    private void UpdateFlags()
    {
        if (SpringBonnie.CurrentRoom != m_currentRoom)
        {
            SpringBonnie.CurrentRoom = m_currentRoom;

            if (RollCanTurnOffLight(LocationManager.LoadedNightConfig.aiLightoffChance))
                LocationManager.SetLight(SpringBonnie.CurrentRoom, false);
        }
        
        // A null or empty room never counts as the same room, even if Oswald's room is also empty.
        m_sameRoom = !string.IsNullOrEmpty(SpringBonnie.CurrentRoom) &&
                     SpringBonnie.CurrentRoom.Equals(Oswald.CurrentRoom) && SpringBonnie.CurrentRoom.Equals(SingletonMB<LocationManager>.Instance.VisibleRoom.name);
        MatchingRoom = SpringBonnie.CurrentRoom == SingletonMB<LocationManager>.Instance.CurrentRoomName;
        if (m_setDeterminedChance)
        {
            m_setDeterminedChance = false;
            m_determinedChanceChase = new Timer(1.5f);
        }
        
        m_determinedChanceChase.Run();

        // Cleared here only if no UseDoor remains in the queue, so a pending door use keeps its
        // door.
        if (m_useDoor == false && currentDoor.doorUsed != null)
        {
            if (!ContainsAction(ZALRIVAN.AI.AIActions.UseDoor))
            {
                currentDoor.doorUsed = null;
                currentDoor.hasExternalAnimation = false;
                currentDoor.isEntering = false;
            }
        }
        
    }

    /// <summary>
    /// While waiting at a door flagged BonnieProximityEndGame, Oswald within 1.5 times the capture
    /// range ends the game; a capture range of 0.5 gives 0.75 units. The 0.8 s floor on the idle
    /// timer keeps it from firing as soon as the wait begins.
    /// </summary>
    private void GameOverOnDoorProximity()
    {
        if (GetCurrentAction == ZALRIVAN.AI.AIActions.TryingToUseDoor && currentDoor.doorUsed != null)
        {
            if (currentDoor.doorUsed.BonnieProximityEndGame &&
                Vector3.Distance(currentDoor.doorUsed.transform.position, SingletonMB<GameManager>.Instance.Oswald.Position) <= SingletonMB<GameManager>.Instance.AcceptableCaptureRange * 1.5f &&
                AllowedIdleTimer.elapsedSeconds >= 0.8f)
            {
                SingletonMB<GameManager>.Instance.GameEnd();
            }
        }
    }

    /// <summary>
    /// Starts a chase only when every gate passes: no god mode, not already chasing, Oswald can be
    /// chased and is not hiding, and the cooldown is over. In the second check, &amp;&amp; binds
    /// tighter than ||, so sharing a room counts only under CCTV loading, while an adventure PC or
    /// the purple controller's grab each pass on their own.
    /// </summary>
    private void SetChaseIfValid()
    {
        if (!GameManager.IsGodeMode && !IsChasingMode && Oswald.CanBeChased && !m_chaseCooldown.isRunning &&
            !SingletonMB<GameManager>.Instance.Oswald.IsHiding)
        {
            if (AdventurePC.Instance || m_sameRoom && LocationManager.RoomLoadType == RoomLoadType.CCTV || SingletonMB<GameManager>.Instance.PurpleBonnieController != null && SingletonMB<GameManager>.Instance.PurpleBonnieController.IsGrabbingOswald)
            {
                if (m_sameRoom)
                {
                    // Running while moving is noticed at any distance within the room; otherwise
                    // Oswald must be within m_detectRange.
                    if (IsInRange() || (SingletonMB<GameManager>.Instance.Oswald.IsRunning && SingletonMB<GameManager>.Instance.Oswald.IsMoving))
                    {
                        if (IsBonnieFacingOswald())
                        {
                            // Leaves the camera view first, so the chase is seen from the normal
                            // view.
                            if (LocationManager.RoomLoadType == RoomLoadType.CCTV)
                            {
                                CCTVSystem.Exit();
                            }

                            m_seen?.PlayAudio();
                            SetState(BonnieState.Chasing);
                            // Each chase started this way raises Oswald's heartbeat by 0.1.
                            SingletonMB<GameManager>.Instance.Oswald.Heartbeat += 0.1f;
                        }
                    }
                }
            }
        }
    }
    private bool IsInRange()
    {
        return Vector3.Distance(SingletonMB<GameManager>.Instance.Oswald.Position, GetSpringBonnie.Position) <= m_detectRange;
    }
    /// <summary>
    /// Shows the sprite when Bonnie is on a door link in frame 1 of "default_suspicious", or when
    /// it is in the visible room, is not using a door with its own animation and the post-door
    /// invisibility timer has expired. The result is written to both m_isVisible and the renderer.
    /// </summary>
    private void SetVisibility()
    {
        bool suspiciousPeekCondition = GetSpringBonnie.GetCustomAnimator.Action == "default_suspicious" && GetSpringBonnie.GetCustomAnimator.Frame == 1;
        bool onOffMeshLinkPeekCondition = suspiciousPeekCondition && GetSpringBonnie.NavigationAgent.isOnOffMeshLink;

        bool isVisibleCondition = onOffMeshLinkPeekCondition;
        bool isOnRoomCondition = m_currentRoom != string.Empty && SingletonMB<LocationManager>.Instance &&
                                 SingletonMB<LocationManager>.Instance.VisibleRoomName == m_currentRoom &&
                                 (currentDoor.doorUsed == null || (currentDoor.doorUsed != null && !currentDoor.hasExternalAnimation)) &&
                                 m_invisibilityTimer.isExpired;
        isVisibleCondition |= isOnRoomCondition;
        m_isVisible = GetSpringBonnie.GetSpriteRenderer.enabled = isVisibleCondition;
    }
    /// <summary>
    /// The direction is not normalized, so the dot product is distance times the cosine of the
    /// angle and the -0.7071 threshold is in world units. Oswald 2 units directly behind gives -2
    /// and fails, while 0.5 units directly behind gives -0.5 and passes, so close behind still
    /// counts as facing.
    /// </summary>
    private bool IsBonnieFacingOswald()
    {
        var direction = SingletonMB<GameManager>.Instance.Oswald.Position - GetSpringBonnie.Position;
        
        var vector = new AbsoluteDirection(GetSpringBonnie.FacingDirection).GetVector;
        var vector3 = new Vector3(vector.x, vector.y, 0);
        return Vector3.Dot(direction, vector3) >= -0.7071f;
    }

    /// <summary>
    /// While the text box is showing and Bonnie is away from Oswald, not at a door and not chasing,
    /// a custom-ended IdleWaitDialogue is put in front and the chase audio stops. The same method
    /// removes it once the box closes, and the interrupted action then starts again.
    /// </summary>
    public void PauseForDialogue()
    {
        if (!IsSameRoom && !IsAtDoor && SingletonMB<TextBox>.Instance && SingletonMB<TextBox>.Instance.IsInView && !IsCurrentAction((ZALRIVAN.AI.AIActions.IdleWaitDialogue)) && !IsChasingMode)
        {
            AddPriorityAction(new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.IdleWaitDialogue, ZALRIVAN.AIActionEndType.Custom, 4f));
            StopChaseMusic();
        }

        if (IsCurrentAction(ZALRIVAN.AI.AIActions.IdleWaitDialogue) && SingletonMB<TextBox>.Instance && !SingletonMB<TextBox>.Instance.IsInView)
        {
            RemoveFirstAction();
        }
    }
    /// <summary>
    /// Prepares the action at the front of the queue. It restarts the idle timer, turns door use
    /// off unless the action moves through rooms, sets the stop and move animations, halts the
    /// agent so movement restarts cleanly, and may pick a target.
    /// </summary>
    public override void InitializeCurrentAction()
    {
        AllowedIdleTimer.Reset();

        AllowedToUseDoor = false;

        // Resets the voice-played flag, so each new action may play its voice line again.
        GetSpringBonnie?.hasPlayedVO(false);
        switch (GetCurrentAction)
        {
            case ZALRIVAN.AI.AIActions.Idle:
                GetSpringBonnie.StopAnimName = GetSpringBonnie.IdleAnimName;
                GetSpringBonnie.MoveAnimName = GetSpringBonnie.PatrolAnimName;

                GetSpringBonnie.Stop();
                GetSpringBonnie.StopNavMesh();

                break;
            
            case ZALRIVAN.AI.AIActions.IdleWaitDialogue:
                GetSpringBonnie.StopAnimName = GetSpringBonnie.IdleAnimName;
                GetSpringBonnie.MoveAnimName = GetSpringBonnie.PatrolAnimName;

                GetSpringBonnie.Stop();
                GetSpringBonnie.StopNavMesh();

                break;

            case ZALRIVAN.AI.AIActions.IdleScream:
                GetSpringBonnie.StopAnimName = GetSpringBonnie.SuspiciousAnimName;
                GetSpringBonnie.MoveAnimName = GetSpringBonnie.PatrolAnimName;

                if (SceneManager.GetActiveScene().name.Contains("Past") ||
                    SceneManager.GetActiveScene().name.Contains("OSH"))
                    GetSpringBonnie.Randomizer_PlayVO(GetSpringBonnie.screamSFX, GetSpringBonnie.screamMuffledSFX,
                        MatchingRoom);
                GetSpringBonnie.Stop();
                GetSpringBonnie.StopNavMesh();

                break;

            case ZALRIVAN.AI.AIActions.IdleLaugh:
                GetSpringBonnie.StopAnimName = GetSpringBonnie.SuspiciousAnimName;
                GetSpringBonnie.MoveAnimName = GetSpringBonnie.PatrolAnimName;

                if (SceneManager.GetActiveScene().name.Contains("Past") ||
                    SceneManager.GetActiveScene().name.Contains("OSH"))
                    GetSpringBonnie.Randomizer_PlayVO(GetSpringBonnie.laughSFX, GetSpringBonnie.laughtMuffledSFX,
                        MatchingRoom);
                GetSpringBonnie.Stop();
                GetSpringBonnie.StopNavMesh();

                break;

            case ZALRIVAN.AI.AIActions.IdleLaughChance:
                GetSpringBonnie.StopAnimName = GetSpringBonnie.SuspiciousAnimName;
                GetSpringBonnie.MoveAnimName = GetSpringBonnie.PatrolAnimName;

                // Laughs in about 10% of starts and otherwise only changes animation.
                if (Random.Range(0f, 1f) < 0.1f)
                {
                    if (SceneManager.GetActiveScene().name.Contains("Past") ||
                        SceneManager.GetActiveScene().name.Contains("OSH"))
                        GetSpringBonnie.Randomizer_PlayVO(GetSpringBonnie.laughSFX, GetSpringBonnie.laughtMuffledSFX,
                            MatchingRoom);
                }

                GetSpringBonnie.Stop();
                GetSpringBonnie.StopNavMesh();

                break;

            case ZALRIVAN.AI.AIActions.IdleBusy:
                GetSpringBonnie.StopAnimName = GetSpringBonnie.SearchAnimName;
                GetSpringBonnie.MoveAnimName = GetSpringBonnie.PatrolAnimName;

                GetSpringBonnie.searchSFX?.Play();
                GetSpringBonnie.Stop();
                GetSpringBonnie.StopNavMesh();

                break;

            case ZALRIVAN.AI.AIActions.IdleLookAround:
            case ZALRIVAN.AI.AIActions.IdleBlind:
                GetSpringBonnie.StopAnimName = GetSpringBonnie.SuspiciousAnimName;
                GetSpringBonnie.MoveAnimName = GetSpringBonnie.PatrolAnimName;

                GetSpringBonnie?.PlayVO(GetDistanceToPlayer(), 2.5f);

                GetSpringBonnie.Stop();
                GetSpringBonnie.StopNavMesh();

                break;

            case ZALRIVAN.AI.AIActions.IdleSearching:
                GetSpringBonnie.StopAnimName = GetSpringBonnie.SuspiciousAnimName;
                GetSpringBonnie.MoveAnimName = GetSpringBonnie.PatrolAnimName;

                GetSpringBonnie?.PlayVO(GetDistanceToPlayer(), 2.5f);

                GetSpringBonnie.Stop();
                GetSpringBonnie.StopNavMesh();

                break;

            case ZALRIVAN.AI.AIActions.GoToPlayerProximity:
                AllowedToUseDoor = true;

                GetSpringBonnie.StopAnimName = GetSpringBonnie.SuspiciousAnimName;
                GetSpringBonnie.MoveAnimName = GetSpringBonnie.ChaseAnimName;

                GetSpringBonnie.Stop();
                GetSpringBonnie.StopNavMesh();

                // Picks a random reachable point within 1 unit of Oswald; GoToPlayerProximity in
                // Update walks there and finishes within 0.3 units.
                GetSpringBonnie.TryGetRandomPosition(SingletonMB<GameManager>.Instance.Oswald.Position, 1f, out m_targetPosition, 50f);

                break;

            case ZALRIVAN.AI.AIActions.GoToPlayer:
                AllowedToUseDoor = true;
                // The test crawling flag replaces both chase animations with "default_crawl".
                if (SingletonMB<GameManager>.Instance.TestCrawling == true)
                {
                    GetSpringBonnie.StopAnimName = "default_crawl";
                    GetSpringBonnie.MoveAnimName = "default_crawl";
                }
                else
                {
                    GetSpringBonnie.StopAnimName = GetSpringBonnie.SuspiciousAnimName;
                    GetSpringBonnie.MoveAnimName = GetSpringBonnie.ChaseAnimName;
                }

                GetSpringBonnie.Stop();
                GetSpringBonnie.StopNavMesh();

                break;

            case ZALRIVAN.AI.AIActions.GoToPlayerSlow:
                AllowedToUseDoor = true;

                GetSpringBonnie.StopAnimName = GetSpringBonnie.SuspiciousAnimName;
                GetSpringBonnie.MoveAnimName = GetSpringBonnie.ChaseAnimName;

                GetSpringBonnie.Stop();
                GetSpringBonnie.StopNavMesh();

                break;

            case ZALRIVAN.AI.AIActions.GoToTargetRoom:
                AllowedToUseDoor = true;

                GetSpringBonnie.StopAnimName = GetSpringBonnie.SuspiciousAnimName;
                GetSpringBonnie.MoveAnimName = GetSpringBonnie.PatrolAnimName;

                GetSpringBonnie.Stop();
                GetSpringBonnie.StopNavMesh();

                UpdateTargetRoomFromGeneratedPath();

                break;

            case ZALRIVAN.AI.AIActions.GoToTargetRoomBlind:
                AllowedToUseDoor = true;

                GetSpringBonnie.StopAnimName = GetSpringBonnie.SuspiciousAnimName;
                GetSpringBonnie.MoveAnimName = GetSpringBonnie.PatrolAnimName;

                GetSpringBonnie.Stop();
                GetSpringBonnie.StopNavMesh();

                UpdateTargetRoomFromGeneratedPath();

                break;

            case ZALRIVAN.AI.AIActions.GoToNearHidingSpot:
                AllowedToUseDoor = true;

                GetSpringBonnie.StopAnimName = GetSpringBonnie.SearchAnimName;
                GetSpringBonnie.MoveAnimName = GetSpringBonnie.PatrolAnimName;

                GetSpringBonnie.Stop();
                GetSpringBonnie.StopNavMesh();

                // The hiding spot search needs a known room. In Oswald's room it first tries spots
                // near Oswald using the 1.2 argument, then any spot in the room, and if both fail
                // it keeps Bonnie's own position so the action ends at once. When the room is
                // still unknown, the same search waits until CurrentRoom is set.
                if (CurrentRoom != string.Empty)
                {
                    TargetRoom = m_currentRoom;

                    if (IsSameRoom)
                    {
                        if (NavMeshLocations.TryGetRandomHidingSpotLocations(CurrentRoom, SingletonMB<GameManager>.Instance.Oswald.Position, 1.2f, out m_targetPosition))
                        {
                            m_targetPosition = NavMeshAIHelper.GrabNearestPosition(m_targetPosition);
                        }
                        else if (NavMeshLocations.TryGetRandomHidingSpotLocations(CurrentRoom, out m_targetPosition))
                        {
                            m_targetPosition = NavMeshAIHelper.GrabNearestPosition(m_targetPosition);
                        }
                        else
                        {
                            Log.Error("Cannot find hiding spot location at " + CurrentRoom);
                            m_targetPosition = GetSpringBonnie.Position;
                        }
                    } else
                    {
                        if (NavMeshLocations.TryGetRandomHidingSpotLocations(CurrentRoom, out m_targetPosition))
                        {
                            m_targetPosition = NavMeshAIHelper.GrabNearestPosition(m_targetPosition);
                        }
                        else
                        {
                            Log.Error("Cannot find hiding spot location at " + CurrentRoom);
                            m_targetPosition = GetSpringBonnie.Position;
                        }
                    }
                } else
                {
                    this.InvokeDelayed(new WaitUntil(() => CurrentRoom != string.Empty),() =>
                    {
                        TargetRoom = m_currentRoom;

                        if (IsSameRoom)
                        {
                            if (NavMeshLocations.TryGetRandomHidingSpotLocations(CurrentRoom, SingletonMB<GameManager>.Instance.Oswald.Position, 1.2f, out m_targetPosition))
                            {
                                m_targetPosition = NavMeshAIHelper.GrabNearestPosition(m_targetPosition);
                            }
                            else if (NavMeshLocations.TryGetRandomHidingSpotLocations(CurrentRoom, out m_targetPosition))
                            {
                                m_targetPosition = NavMeshAIHelper.GrabNearestPosition(m_targetPosition);
                            }
                            else
                            {
                                Log.Error("Cannot find hiding spot location at " + CurrentRoom);
                                m_targetPosition = GetSpringBonnie.Position;
                            }
                        }
                        else
                        {
                            if (NavMeshLocations.TryGetRandomHidingSpotLocations(CurrentRoom, out m_targetPosition))
                            {
                                m_targetPosition = NavMeshAIHelper.GrabNearestPosition(m_targetPosition);
                            }
                            else
                            {
                                Log.Error("Cannot find hiding spot location at " + CurrentRoom);
                                m_targetPosition = GetSpringBonnie.Position;
                            }
                        }
                    });
                }
                break;

            case ZALRIVAN.AI.AIActions.SearchHidingSpot:
                AllowedToUseDoor = true;
                GetSpringBonnie.StopAnimName = GetSpringBonnie.SearchAnimName;
                GetSpringBonnie.MoveAnimName = GetSpringBonnie.PatrolAnimName;

                GetSpringBonnie.searchSFX?.Play();
                GetSpringBonnie.Stop();
                GetSpringBonnie.StopNavMesh();

                break;

            case ZALRIVAN.AI.AIActions.SearchHidingSpotDone:
                AllowedToUseDoor = true;
                GetSpringBonnie.StopAnimName = GetSpringBonnie.SearchAnimName;
                GetSpringBonnie.MoveAnimName = GetSpringBonnie.PatrolAnimName;

                GetSpringBonnie.searchSFX?.Play();
                GetSpringBonnie.Stop();
                GetSpringBonnie.StopNavMesh();

                break;

            // Decides what follows a finished patrol room from the path's decision. The cases that
            // return skip the timer reset at the end of this method, while those that break still
            // reach it.
            case ZALRIVAN.AI.AIActions.PatrolRoomDone:
                GetSpringBonnie.StopAnimName = GetSpringBonnie.SuspiciousAnimName;
                GetSpringBonnie.MoveAnimName = GetSpringBonnie.PatrolAnimName;

                GetSpringBonnie.Stop();
                GetSpringBonnie.StopNavMesh();

                switch (m_generatedPatrolPath.IdealAction)
                {
                    case ZALRIVAN.AIPostPatrolDecision.KeepPatrolling:
                        AIPostPatrolDecision_KeepPatrolling();
                        return;

                    case ZALRIVAN.AIPostPatrolDecision.KeepPatrollingBlind:
                        AIPostPatrolDecision_KeepPatrolling(true);
                        return;

                    case ZALRIVAN.AIPostPatrolDecision.Idle:
                        SetState(BonnieState.Idling);
                        return;

                    case ZALRIVAN.AIPostPatrolDecision.IdleShuffle:
                        SetState(BonnieState.Idling, false,
                            AIActionHelper.GetEndOfAction(AIActions.RoomRoaming, 4f),
                            AIActionHelper.GetDuration(AIActions.IdleLookAround, 5f + GetDifficultyRoomStayTime(), 4f),
                            AIActionHelper.GetEndOfAction(AIActions.PatrolRoomDone, 4f));
                        break;

                    case ZALRIVAN.AIPostPatrolDecision.IdleShuffleBlind:
                        SetState(BonnieState.Idling, false,
                            AIActionHelper.GetEndOfAction(AIActions.RoomRoamingBlind, 0f),
                            AIActionHelper.GetDuration(AIActions.IdleBlind, 5f + GetDifficultyRoomStayTime(), 4f),
                            AIActionHelper.GetEndOfAction(AIActions.PatrolRoomDone, 0f));
                        break;
                    
                    case ZALRIVAN.AIPostPatrolDecision.IdleHoldStill:
                        SetState(BonnieState.Idling, false,
                            AIActionHelper.GetDuration(AIActions.Idle, 5f + GetDifficultyRoomStayTime(), 4f), 
                            AIActionHelper.GetEndOfAction(AIActions.PatrolRoomDone, 4f));
                        break;
                    
                    case ZALRIVAN.AIPostPatrolDecision.BonnieSpecial_Night3TyingChild:
                        SetState(BonnieState.Idling, false, new ZALRIVAN.AIActionInfo(AIActions.BonnieTyingUpIgnorePlayer, ZALRIVAN.AIActionEndType.Custom, 0f));
                        break;
                    
                    case ZALRIVAN.AIPostPatrolDecision.GBonnie_Night3SearchHidingSpot:
                        Log.Error("Search Hiding Spot");
                        SetState(BonnieState.Patrolling, false,
                            AIActionHelper.GetDuration(AIActions.Idle, 2f, 4f), 
                            AIActionHelper.GetEndOfAction(AIActions.GoToTargetRoom, 4f), 
                            AIActionHelper.GetDuration(AIActions.Idle, 2f, 4f),
                            AIActionHelper.GetEndOfAction(AIActions.GoToNearHidingSpot, 0f),
                            AIActionHelper.GetDuration(AIActions.IdleSearching, 2f, 4f)
                        );
                        break;
                    
                    case ZALRIVAN.AIPostPatrolDecision.HoldBusy:
                        UpdateTargetRoomFromGeneratedPath();
                        
                        // Bonnie already within 0.05 units of the target skips the walk and starts
                        // the busy idle at once.
                        if (Vector3.Distance(GetSpringBonnie.Position, m_targetPosition) <= 0.05f)
                        {
                            SetState(BonnieState.Idling, strict: false,
                                AIActionHelper.GetDuration(AIActions.IdleBusy, 5f + GetDifficultyRoomStayTime(), 0f),
                                AIActionHelper.GetEndOfAction(AIActions.PatrolRoomDone, 0f)
                            );
                        }
                        else
                        {
                            SetState(BonnieState.Idling, strict: false,
                                AIActionHelper.GetEndOfAction(AIActions.GoToTargetRoom, 4f),
                                AIActionHelper.GetDuration(AIActions.IdleBusy, 5f + GetDifficultyRoomStayTime(), 0f),
                                AIActionHelper.GetEndOfAction(AIActions.PatrolRoomDone, 0f)
                            );
                        }
                        
                        return;
                }
                break;

            case ZALRIVAN.AI.AIActions.GoToNoise:
                AllowedToUseDoor = true;

                GetSpringBonnie.StopAnimName = GetSpringBonnie.SuspiciousAnimName;
                GetSpringBonnie.MoveAnimName = GetSpringBonnie.ChaseAnimName;

                GetSpringBonnie.Stop();
                GetSpringBonnie.StopNavMesh();

                // Heads to the noise room and position published by NoiseSystem; with no
                // NoiseSystem the room is empty.
                TargetRoom = SingletonMB<NoiseSystem>.Instance?.NoisyRoom ?? string.Empty;
                m_targetPosition = NoiseSystem.NoisePosition;
                break;

            case ZALRIVAN.AI.AIActions.PurifyNoise:
                GetSpringBonnie.StopAnimName = GetSpringBonnie.SuspiciousAnimName;
                GetSpringBonnie.MoveAnimName = GetSpringBonnie.PatrolAnimName;

                GetSpringBonnie.Stop();
                GetSpringBonnie.StopNavMesh();

                SingletonMB<NoiseSystem>.Instance?.BonniePurified();
                break;

            case ZALRIVAN.AI.AIActions.RoomRoaming:
            case ZALRIVAN.AI.AIActions.RoomRoamingBlind:
                GetSpringBonnie.StopAnimName = GetSpringBonnie.SuspiciousAnimName;
                GetSpringBonnie.MoveAnimName = GetSpringBonnie.PatrolAnimName;

                GetSpringBonnie.Stop();
                GetSpringBonnie.StopNavMesh();

                // The roaming target is a random point within 1.5 units of the room's position,
                // chosen once the current room is known.
                this.InvokeDelayed(new WaitUntil(() => CurrentRoom != string.Empty), () =>
                {
                    TargetRoom = m_currentRoom;
                    NavMeshLocations.TryGetPositionOfRoom(CurrentRoom, out m_targetPosition);
                    GetSpringBonnie.TryGetRandomPosition(m_targetPosition, 1.5f, out m_targetPosition, 50f);
                });

                break;

            case ZALRIVAN.AI.AIActions.RoomRoamingNearPlayer:
                GetSpringBonnie.StopAnimName = GetSpringBonnie.SuspiciousAnimName;
                GetSpringBonnie.MoveAnimName = GetSpringBonnie.PatrolAnimName;

                GetSpringBonnie.Stop();
                GetSpringBonnie.StopNavMesh();

                // Emptied at once so that Update's roaming branch waits until the delayed callback
                // has chosen a point near Oswald.
                TargetRoom = string.Empty;
                this.InvokeDelayed(new WaitUntil(() => CurrentRoom != string.Empty), () =>
                {
                    TargetRoom = m_currentRoom;
                    GetSpringBonnie.TryGetRandomPosition(SingletonMB<GameManager>.Instance.Oswald.Position, 0.8f, out m_targetPosition, 50f);
                });

                break;

            case ZALRIVAN.AI.AIActions.TryingToUseDoor:
                AllowedToUseDoor = true;

                // GetDoorUseAnimation also refreshes currentDoor, so the door info matches this
                // door attempt.
                GetSpringBonnie.StopAnimName = GetDoorUseAnimation();
                GetSpringBonnie.MoveAnimName = GetSpringBonnie.PatrolAnimName;

                // The unlock sound plays here only while the sprite is off screen and the next
                // room is not Oswald's.
                if (!GetSpringBonnie.GetSpriteRenderer.isVisible && Oswald.CurrentRoom != m_nextRoom)
                    PlayOpenDoorSFX(m_currentRoom, m_nextRoom);

                GetSpringBonnie.Stop();
                GetSpringBonnie.StopNavMesh();

                break;

            case ZALRIVAN.AI.AIActions.UseDoor:
                AllowedToUseDoor = true;

                GetSpringBonnie.StopAnimName = GetDoorUseAnimation();
                GetSpringBonnie.MoveAnimName = GetSpringBonnie.PatrolAnimName;


                GetSpringBonnie.Stop();
                GetSpringBonnie.StopNavMesh();

                break;

            case ZALRIVAN.AI.AIActions.Alerted:
                AllowedToUseDoor = true;

                GetSpringBonnie.StopAnimName = GetSpringBonnie.AlertedAnimName;
                GetSpringBonnie.MoveAnimName = GetSpringBonnie.ChaseAnimName;

                if (SceneManager.GetActiveScene().name.Contains("Past") ||
                    SceneManager.GetActiveScene().name.Contains("OSH"))
                {
                    // The alerted scream is spawned through the directional audio system at
                    // Bonnie's position, in Past and OSH scenes only.
                    GetSpringBonnie.screamSFXMixedAudio.UpdateAudio();
                    DirectionalAudioSystem.SpawnAudio(GetSpringBonnie.transform.position,
                        GetSpringBonnie.screamSFXMixedAudio.mixedAudio.Clip, false,
                        GetSpringBonnie.screamSFXMixedAudio.mixedAudio.Mix, false);
                }

                GetSpringBonnie.Stop();
                GetSpringBonnie.StopNavMesh();
                break;

            case ZALRIVAN.AI.AIActions.NoiseMakerStomp:
                GetSpringBonnie.StopAnimName = GetSpringBonnie.StompNoiseMakerAnimName;
                GetSpringBonnie.MoveAnimName = GetSpringBonnie.PatrolAnimName;

                GetSpringBonnie.Stop();
                GetSpringBonnie.StopNavMesh();

                // The Where lambda runs while FirstOrDefault enumerates, which is before the Pop
                // below, so both refer to the same noise maker. If no module with that identifier
                // exists, FirstOrDefault returns null.
                if (IsSameRoom)
                {
                    StartCoroutine(FindObjectsOfType<NoiseModule>().
                        Where(x => x.Identifier == NoiseMakerBreakObjects.Peek().identifier).
                        FirstOrDefault().DelayCheckBrokenNoiseMaker(1.3f));
                }

                // Popping here means every stomp or swing uses up one stack entry and removes its
                // identifier from the save's available noise makers.
                GameSave.Current.Difficulty_AvailableNoiseMakers.Remove(NoiseMakerBreakObjects.Pop().identifier);
                break;

            case ZALRIVAN.AI.AIActions.NoiseMakerSwing:
                GetSpringBonnie.StopAnimName = GetSpringBonnie.SwingNoiseMakerAnimName;
                GetSpringBonnie.MoveAnimName = GetSpringBonnie.PatrolAnimName;

                GetSpringBonnie.Stop();
                GetSpringBonnie.StopNavMesh();

                if (IsSameRoom)
                {
                    StartCoroutine(FindObjectsOfType<NoiseModule>().
                        Where(x => x.Identifier == NoiseMakerBreakObjects.Peek().identifier).
                        FirstOrDefault().DelayCheckBrokenNoiseMaker(1.2f));
                }

                GameSave.Current.Difficulty_AvailableNoiseMakers.Remove(NoiseMakerBreakObjects.Pop().identifier);
                break;

            case ZALRIVAN.AI.AIActions.GoToNoiseMaker:
                AllowedToUseDoor = true;
                GetSpringBonnie.StopAnimName = GetSpringBonnie.SuspiciousAnimName;
                GetSpringBonnie.MoveAnimName = GetSpringBonnie.PatrolAnimName;

                GetSpringBonnie.Stop();
                GetSpringBonnie.StopNavMesh();

                // The target is the navmesh point nearest the top noise maker, which is left on
                // the stack for the stomp or swing that comes next.
                m_targetPosition = NavMeshAIHelper.GrabNearestPosition(NoiseMakerBreakObjects.Peek().position);

                break;
        }

        // Only duration-ended actions get a new timer; other end types leave the old timer, and
        // Update ignores it for them.
        if (GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.Duration)
        {
            m_actionTimer = new Timer(GetCurrentActionInfo.duration);
        }
    }

    /// <summary>
    /// Chooses a door-use animation from the door's facing: N gives the vertical knob, SE and SW
    /// the south knob, and every other facing, or no door, the horizontal knob. It also refreshes
    /// currentDoor as a side effect.
    /// </summary>
    public string GetDoorUseAnimation()
    {
        currentDoor = GetDoorInUse();

        if (currentDoor.doorUsed)
        {
            switch (currentDoor.doorUsed.enterAnimFacing)
            {
                case InteractableDoor.EnterAnimFacing.N:
                    return GetSpringBonnie.AnimOpenDoorKnobVertical;

                case InteractableDoor.EnterAnimFacing.SE:
                case InteractableDoor.EnterAnimFacing.SW:
                    return GetSpringBonnie.AnimOpenDoorKnobSouth;
            }
        }

        return GetSpringBonnie.AnimOpenDoorKnobHorizontal;
    }

    /// <summary>
    /// Looks up a sound by a direction-specific key built from the location's short name, such as
    /// "X/A&lt;=&gt;X/B" for going from A to B, so the reverse direction needs its own entry.
    /// Scenes whose name contains "Future" play nothing.
    /// </summary>
    public void PlayOpenDoorSFX(string currRoom, string nextRoom)
    {
        if (SceneManager.GetActiveScene().name.Contains("Future"))
            return;
        if (GetSpringBonnie.LUT_UnlockDoorSFX.TryGetValue(
                SingletonMB<LocationManager>.Instance.LocationShort + "/" + currRoom + "<=>" +
                SingletonMB<LocationManager>.Instance.LocationShort + "/" + nextRoom, out var sfx))
            sfx?.Invoke();
    }

    public void PlayShutDoorSFX(string currRoom, string nextRoom)
    {
        if (SceneManager.GetActiveScene().name.Contains("Future"))
            return;
        if (GetSpringBonnie.LUT_ShutDoorSFX.TryGetValue(
                SingletonMB<LocationManager>.Instance.LocationShort + "/" + currRoom + "<=>" +
                SingletonMB<LocationManager>.Instance.LocationShort + "/" + nextRoom, out var sfx))
            sfx?.Invoke();
    }

    /// <summary>
    /// False for a null queue, and true if the action appears anywhere in the queue, not just at
    /// the front.
    /// </summary>
    public bool ContainsAction(ZALRIVAN.AI.AIActions action)
    {
        if (m_queuedActions != null)
        {
            //get count of the expected action in the queue
            return m_queuedActions.Where(a => a.actions == action).Count() > 0;
        }

        return false;
    }

    /// <summary>
    /// False for a null or empty queue, so callers can loop on it without indexing into an empty
    /// list.
    /// </summary>
    public bool IsCurrentAction(ZALRIVAN.AI.AIActions action)
    {
        //if there is even an action
        if (m_queuedActions != null)
        {
            if (m_queuedActions.Count > 0)
            {
                //if the current action is expected
                return GetCurrentAction == action;
            }
        }
        return false;
    }

    public bool IsCurrentAction(ZALRIVAN.AI.AIActions[] actions)
    {
        //get an array of the expected action
        if (m_queuedActions != null)
        {
            if (m_queuedActions.Count > 0)
            {
                //if the current action is expected
                foreach (var action in actions)
                {
                    if (action == GetCurrentAction)
                        return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Unlike RemoveFirstAction, it tolerates an empty queue, and it initializes the next action
    /// only if one remains.
    /// </summary>
    public void PlayNextAction()
    {
        if (m_queuedActions != null && m_queuedActions.Count > 0)
        {
            m_queuedActions.RemoveAt(0);
        }
        if (HasQueuedAction)
            InitializeCurrentAction();
    }

    //manual set for actions that need to check whether an action is completed. specify the array
    public void BonnieActionEnded(params ZALRIVAN.AI.AIActions[] actions)
    {
        // Only actions that end on their animation are advanced, so a late animation callback
        // cannot cut a timed action short.
        if (HasQueuedAction)
        {
            if (IsCurrentAction(actions))
            {
                if (GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.EndOfAnimation)
                {
                    PlayNextAction();
                }
            }
        }
    }

    public void PlayState(BonnieState newState) => SetState(newState, true);

    public bool showDebugOverlay
    {
        get
        {
            // True only when the global setting equals 1; any other value, or a missing one, hides
            // the overlay.
            return GlobalSave.Current.GetInt("FNAFSettings/Debugging/Overlay", 0) == 1 ? true : false;
        }
    }

    /// <summary>
    /// Drops a pending TryingToUseDoor so that UseDoor becomes current and the door traversal
    /// happens at once.
    /// </summary>
    public void ForceUseDoor()
    {
        if (IsCurrentAction(ZALRIVAN.AI.AIActions.TryingToUseDoor))
        {
            RemoveFirstAction();
        }
    }

    public void ForceSetCurrentRoom(string roomName)
    {
        // Writes the field directly rather than going through the CurrentRoom property used
        // elsewhere in this class.
        m_currentRoom = roomName;
    }

    /// <summary>
    /// Queues a walk to the top noise maker and a swing (2.7 s) or stomp (2.2 s) based on its
    /// isSwing flag. With searchFirst, it also looks around for 1 s and laughs before, and looks
    /// around for 1 s after. Callers check that the stack is not empty, since Peek would throw on
    /// an empty stack.
    /// </summary>
    private void BreakNoiseMaker(bool searchFirst = false)
    {
        List<ZALRIVAN.AIActionInfo> newInfo = new List<ZALRIVAN.AIActionInfo>();

        if (searchFirst)
        {
            newInfo.Add(AIActionHelper.GetDuration(AIActions.IdleLookAround, 1f, 4f));
            newInfo.Add(AIActionHelper.GetEndOfAction(AIActions.IdleLaugh, 4f));
        }
        newInfo.Add(AIActionHelper.GetEndOfAction(AIActions.GoToNoiseMaker, 4f));

        if (NoiseMakerBreakObjects.Peek().isSwing)
        {
            newInfo.Add(AIActionHelper.GetDuration(AIActions.NoiseMakerSwing, 2.7f, 0f));
        }
        else
        {
            newInfo.Add(AIActionHelper.GetDuration(AIActions.NoiseMakerStomp, 2.2f, 0f));
        }

        if (searchFirst)
        {
            newInfo.Add(AIActionHelper.GetDuration(AIActions.IdleLookAround, 1f, 4f));
        }
        
        SetState(BonnieState.Patrolling, false, newInfo.ToArray());
    }
    
    public float GetDistanceToPlayer() => Vector3.Distance(SingletonMB<GameManager>.Instance.Oswald.Position,
        GetSpringBonnie.Position);

    /// <summary>
    /// The order of steps matters: spawning returns early, visibility and door traversal come
    /// before chase timing and detection, then the state mode machine refills or advances the
    /// queue, and the detect range, movement and timers are handled last.
    /// </summary>
    void Update()
    {
        PauseDetectionTimer = (PauseDetectionTimer - Time.deltaTime).AtLeast(0f);
        
        // While spawning, Bonnie stays hidden and waits for the spawn timer. Open dialogue pauses
        // it unless Bonnie is in Oswald's room. When the timer's Run returns false and a current
        // room exists, Bonnie is placed near that room and starts patrolling.
        if (IsSpawningMode)
        {
            if (!IsSameRoom && SingletonMB<TextBox>.Instance && SingletonMB<TextBox>.Instance.IsInView)
            {
                return;
            }
            m_isVisible = GetSpringBonnie.GetSpriteRenderer.enabled = false;
            ProcessPassiveNoise();
            if (!m_spawningTimer.Run() && SingletonMB<LocationManager>.Instance.CurrentRoom)
            {
                // In Oswald's room the path has one adjacent room; otherwise it runs adjacent
                // room, Oswald's room, another adjacent room, so the patrol passes through the
                // player's room.
                if (IsSameRoom)
                {
                    NavMeshLocations.TryGetRandomAdjacent(SingletonMB<LocationManager>.Instance.CurrentRoom.name,
                        out var roomName);

                    var spawnPatrolPath = new PatrolPath()
                    {
                        InitialPathByName = new PatrolPath.PathNode[]
                        {
                            new PatrolPath.PathNode()
                            {
                                Name = roomName
                            }
                        }
                    };
                    
                    PatrolPathSetup(spawnPatrolPath);

                    if (!(NavMesh.SamplePosition(m_generatedPatrolPath.TargetRoomPosition, out var navMeshHit, 0.5f, 1)
                        && GetSpringBonnie.NavigationAgent.Warp(navMeshHit.position)))
                    {
                        Log.Error($"Failed to teleport bonnie to {m_generatedPatrolPath.TargetRoomPosition}. Current position: {GetSpringBonnie.Position}");
                    }
                    m_isVisible = GetSpringBonnie.GetSpriteRenderer.enabled = true;
                    
                    SetState(BonnieState.Patrolling);
                    m_spawningTimer.Reset();
                }
                else
                {
                    NavMeshLocations.TryGetRandomAdjacent(SingletonMB<LocationManager>.Instance.CurrentRoom.name, out var attemptedRoomName);
                    // Two separate random picks, which may return the same adjacent room.
                    NavMeshLocations.TryGetRandomAdjacent(SingletonMB<LocationManager>.Instance.CurrentRoom.name, out var attemptedRoomName2);

                    var spawnPatrolPath = new PatrolPath()
                    {
                        InitialPathByName = new PatrolPath.PathNode[]
                        {
                            new PatrolPath.PathNode()
                            {
                                Name = attemptedRoomName
                            },
                            new PatrolPath.PathNode()
                            {
                                Name = SingletonMB<LocationManager>.Instance.CurrentRoom.name
                            },
                            new PatrolPath.PathNode()
                            {
                                Name = attemptedRoomName2
                            }
                        }
                    };
                    
                    PatrolPathSetup(spawnPatrolPath);

                    if (!(NavMesh.SamplePosition(m_generatedPatrolPath.TargetRoomPosition, out var navMeshHit, 0.5f, 1)
                        && GetSpringBonnie.NavigationAgent.Warp(navMeshHit.position)))
                    {
                        Log.Error($"Failed to teleport bonnie to {m_generatedPatrolPath.TargetRoomPosition}. Current position: {GetSpringBonnie.Position}");
                    }
                    m_isVisible = GetSpringBonnie.GetSpriteRenderer.enabled = true;
                    
                    SetState(BonnieState.Patrolling);
                    m_spawningTimer.Reset();
                }
            }
            return;
        }
        // Visibility is updated even before the navmesh exists, so Bonnie stays hidden while the
        // navmesh loads.
        SetVisibility();
        m_invisibilityTimer.Run();

        //early cancel if no nav mesh (needed during navmesh load)
        if (!SingletonMB<NavMeshLocations>.Instance || m_currentState is AnimatronicState.Uninitialized)
            return;

        //if ai at door
        if (GetSpringBonnie.NavigationAgent.isOnOffMeshLink)
        {
            if (m_isVisible)
            {
                GetSpringBonnie.GetSpriteRenderer.enabled = true;
            }

            // The traversal happens once UseDoor has completed and set m_useDoor: Bonnie warps to
            // the first corner of the path on the far side of the door, fades back in, and the
            // door info is then cleared.
            if (m_atDoor)
            {
                GetCurrentRoomEntranceDoor()?.OnDoorUsedByAnimatronicEvent?.Invoke();
                
                if (m_useDoor) //this block of code is used to move Bonnie/Chica
                {
                    m_useDoor = false;
                    m_atDoor = false;

                    GetDoorUsageDuration(currentDoor.doorUsed, out var enterTime, out var doorOpenTime);
                    if(_doorFadeIn == null)
                        _doorFadeIn = StartCoroutine(FadeInThroughDoor(enterTime - doorOpenTime));
                        
                    // The room is copied now because m_currentRoom will already be the new room
                    // when the delayed shut sound runs.
                    var tmp_curRoom = m_currentRoom;

                        var tmp_enterLocation = GetSpringBonnie.NavigationAgent.path.corners[0];
                        if (IsSameRoom)
                        {
                            GetSpringBonnie.GetSpriteRenderer.enabled = false;
                        }

                        GetSpringBonnie.NavigationAgent.Warp(tmp_enterLocation);

                        if (m_nextRoom == Oswald.CurrentRoom)
                        {
                            GetSpringBonnie.scaryTone?.PlayAudio();
                        }

                        if (!currentDoor.doorUsed || !currentDoor.hasExternalAnimation)
                        {
                            var door = currentDoor.doorUsed;
                            AIDoorTag aiDoorTag = null;

                            var canPlayDoorSFX = true;
                            // Curtains play their shut sound after 0.1 s and other doors after 0.3
                            // s; a tag with DontCloseDoor suppresses the sound entirely.
                            float doorSFXDelay = 0f;
                            if (door && door.GetComponent<InteractableDoor>().enterAnimType == InteractableDoor
                                .EnterAnimType.Curtain)
                            {
                                doorSFXDelay = 0.1f;
                            }
                            else
                            {
                                doorSFXDelay = 0.3f;
                            }

                            if (currentDoor.doorUsed)
                            {
                                aiDoorTag = currentDoor.doorUsed.GetComponent<AIDoorTag>();
                            }

                            if (aiDoorTag != null && aiDoorTag.enabled && aiDoorTag.DontCloseDoor)
                            {
                                canPlayDoorSFX = false;
                            }

                            if (canPlayDoorSFX)
                            {
                                this.InvokeDelayed(doorSFXDelay, () => { PlayShutDoorSFX(tmp_curRoom, m_nextRoom); });
                            }
                        }

                        // Hides Bonnie for the timer's duration so it does not flash at the old
                        // door before the warp shows.
                        m_invisibilityTimer.Reset();

                        currentDoor.doorUsed = null;
                        currentDoor.hasExternalAnimation = false;
                        currentDoor.isEntering = false;
                }
            }
        }

        HandleDoorShaking();

        //if scene ended or ending no chase
        if (SingletonMB<SceneFader>.Instance != null && !SingletonMB<SceneFader>.Instance.LoadingScene)
        {
            //while in chase and in idle and fading to scene
            if (IsChasingMode && !IsCurrentAction(AIActions.IdleWaitDialogue))
            {
                // Dialogue pauses do not count as chase time, so the speed ramp holds while the
                // text box is open.
                chaseElapsed += Time.deltaTime;
            }
            else
            {
                chaseElapsed = 0f;
            }
        }


        //run timers
        m_chaseCooldown.Run();

        //set flags
        UpdateFlags();

        //process passive noise
        ProcessPassiveNoise();

        //end game if close to door
        GameOverOnDoorProximity();

        //set to chase if conditions are met
        SetChaseIfValid();

        //dynamic chase vol
        DynamicChaseVolume();

        //pause ai for dialogue
        PauseForDialogue();

        // Ready halts the agent and moves to Process on the next frame, so every new sequence
        // starts from a standstill.
        switch (m_currentStateMode)
        {
            case ZALRIVAN.AIStateMode.Ready:
                {
                    GetSpringBonnie.Stop();
                    GetSpringBonnie.StopNavMesh();

                    m_currentStateMode = ZALRIVAN.AIStateMode.Process;
                    break;
                }
            case ZALRIVAN.AIStateMode.Process:
                {
                    // An empty queue is refilled by state. Lured and the default case first break
                    // queued noise makers, then apply a deferred patrol change, and only then load
                    // new actions.
                    if (HasQueuedAction == false) //with queue
                    {
                        switch (m_currentState)
                        {
                            case AnimatronicState.Lured:
                            {
                                    m_currentStateMode = ZALRIVAN.AIStateMode.Ready;
                                    if (!NoiseMakerBreakObjects.Empty())
                                    {
                                        BreakNoiseMaker();
                                    }
                                    else if (m_doNextPatrol)
                                    {
                                        if (string.IsNullOrEmpty(m_doNextPatrolIdentifier))
                                        {
                                            NextPatrolPath(m_doNextPatrolTeleport);
                                        }
                                        else
                                        {
                                            SetPatrolPath(m_doNextPatrolIdentifier, m_doNextPatrolTeleport);
                                        }

                                        m_doNextPatrol = false;
                                        m_doNextPatrolIdentifier = string.Empty;
                                        m_doNextPatrolTeleport = false;
                                    }
                                    else
                                    {
                                        // Picks one of laugh or scream as a zero-length opener,
                                        // then looks around, walks to the target room and finishes
                                        // the patrol room.
                                        SetState(BonnieState.Patrolling, true, AIActionHelper.GetDuration(new[]
                                            {
                                                ZALRIVAN.AI.AIActions.IdleLaugh,
                                                ZALRIVAN.AI.AIActions.IdleScream
                                            }.Random<ZALRIVAN.AI.AIActions>(Random.value), 0f, 4f), AIActionHelper.GetDuration(AIActions.IdleLookAround, 5f + GetDifficultyRoomStayTime(), 4f), AIActionHelper.GetEndOfAction(AIActions.GoToTargetRoom, 4f), AIActionHelper.GetEndOfAction(AIActions.PatrolRoomDone, 4f)
                                        );
                                    }
                                    break;
                            }

                            case AnimatronicState.Searching:
                            {
                                //if hiding minigame is going
                                if (BaseMinigame.ActiveMinigame != null)
                                    return;

                                // The end-of-search flag only takes effect here, so QueueStopChase
                                // leaves a search only once the queue has run empty.
                                if (m_endSearch)
                                {
                                    m_endSearch = false;
                                    m_currentStateMode = ZALRIVAN.AIStateMode.Ready;

                                    if (!NoiseMakerBreakObjects.Empty())
                                    {
                                        BreakNoiseMaker(true);
                                    }
                                    else
                                    {
                                        // Random.Range on integers excludes 2, so this picks
                                        // between the two sequences with equal chance.
                                        int randomNumber = Random.Range(0, 2);
                                        if (randomNumber == 0)
                                        {
                                            SetState(BonnieState.Patrolling, strict: true,
                                                AIActionHelper.GetDuration(AIActions.IdleLookAround, 1f, 4f),
                                                AIActionHelper.GetEndOfAction(AIActions.RoomRoamingNearPlayer, 4f),
                                                AIActionHelper.GetEndOfAction(AIActions.IdleLaugh, 4f),
                                                AIActionHelper.GetDuration(AIActions.IdleLookAround, 1f, 4f),
                                                AIActionHelper.GetEndOfAction(AIActions.GoToTargetRoom, 4f),
                                                AIActionHelper.GetEndOfAction(AIActions.PatrolRoomDone, 4f)
                                            );
                                        }
                                        else
                                        {
                                            SetState(BonnieState.Patrolling, strict: true,
                                                AIActionHelper.GetDuration(AIActions.IdleLookAround, 1f, 4f),
                                                AIActionHelper.GetEndOfAction(AIActions.GoToTargetRoom, 4f),
                                                AIActionHelper.GetEndOfAction(AIActions.PatrolRoomDone, 4f)
                                            );
                                        }
                                    }
                                }
                                else
                                {
                                    // Without an end request, the search actions are loaded again,
                                    // so the search repeats until told to end.
                                    m_currentStateMode = ZALRIVAN.AIStateMode.Ready;
                                    LoadPredefinedActionsByState();
                                }
                                break;
                            }

                            default:
                            {
                                m_currentStateMode = ZALRIVAN.AIStateMode.Ready;
                                if (!NoiseMakerBreakObjects.Empty())
                                {
                                    BreakNoiseMaker();
                                }
                                else if (m_doNextPatrol)
                                {
                                    if (string.IsNullOrEmpty(m_doNextPatrolIdentifier))
                                    {
                                        NextPatrolPath(m_doNextPatrolTeleport);
                                    }
                                    else
                                    {
                                        SetPatrolPath(m_doNextPatrolIdentifier, m_doNextPatrolTeleport);
                                    }

                                    m_doNextPatrol = false;
                                    m_doNextPatrolIdentifier = string.Empty;
                                    m_doNextPatrolTeleport = false;
                                }
                                else
                                {
                                    LoadPredefinedActionsByState();
                                }
                                break;
                            }
                        }
                    }
                    else if (!IsChasingMode && !IsSearchingMode)
                    {
                        // Outside chase and search, Bonnie is never determined; deferred patrol
                        // changes apply here, but not while luring.
                        m_isDetermined = false;

                        if (m_doNextPatrol && !IsLuringMode)
                        {
                            if (string.IsNullOrEmpty(m_doNextPatrolIdentifier))
                            {
                                NextPatrolPath(m_doNextPatrolTeleport);
                            }
                            else
                            {
                                SetPatrolPath(m_doNextPatrolIdentifier, m_doNextPatrolTeleport);
                            }

                            m_doNextPatrol = false;
                            m_doNextPatrolIdentifier = string.Empty;
                            m_doNextPatrolTeleport = false;
                        }
                    }
                    else if (IsChasingMode && !IsPatrollingMode && !IsLuringMode)
                    {
                        // In Oswald's room, m_isDetermined is re-rolled at 50% each frame while
                        // the determined timer is running, and is always true after it stops. In
                        // another room it is false.
                        if (IsSameRoom)
                        {
                            if (m_determinedChanceChase.isRunning)
                            {
                                m_isDetermined = Random.Range(0f, 1f) <= 0.5f;
                            }
                            else
                            {
                                m_isDetermined = true;
                            }

                            // Oswald hidden within 1.5 units of a visible Bonnie starts the hiding
                            // minigame once the 0.3 s grace has run out; if any condition fails,
                            // the grace is restored to 0.3.
                            if (SingletonMB<GameManager>.Instance.Oswald.IsHidden && GetDistanceToPlayer() < 1.5f && m_isVisible)
                            {
                                if (_minigameStartTimer > 0)
                                {
                                    _minigameStartTimer -= Time.deltaTime;
                                }
                                else
                                {
                                    SingletonMB<NoiseSystem>.Instance?.BonniePurified();
                                    SetState(BonnieState.Searching);
                                    HidingMinigame.BeginMinigame();
                                }
                            } else
                            {
                                _minigameStartTimer = 0.3f;
                            }
                        }
                        else
                        {
                            m_isDetermined = false;
                        }
                    }
                    break;
                }
        }

        //update values
        m_detectRange = DEFAULT_DETECT_RANGE * GetDarknessMultiplier(m_darknessRadiusMultiplier) *
                        GetDifficultyDetectRange();
        if (HasQueuedAction)
        {
            m_detectRange = GetCurrentActionInfo.awareness *
                            GetDarknessMultiplier(m_darknessRadiusMultiplier) *
                            GetDifficultyDetectRange();

            // Steers the current action. Movement targets take Bonnie's own height before the
            // distance check, so only the horizontal distance decides arrival: 0.05 units for
            // rooms and spots, and 0.3 units for player proximity.
            switch (GetCurrentAction)
            {
                case ZALRIVAN.AI.AIActions.Idle:
                case ZALRIVAN.AI.AIActions.IdleWaitDialogue:
                case ZALRIVAN.AI.AIActions.IdleScream:
                case ZALRIVAN.AI.AIActions.IdleLaugh:
                case ZALRIVAN.AI.AIActions.IdleLaughChance:
                case ZALRIVAN.AI.AIActions.IdleBusy:
                case ZALRIVAN.AI.AIActions.IdleLookAround:
                case ZALRIVAN.AI.AIActions.IdleSearching:
                case ZALRIVAN.AI.AIActions.IdleBlind:
                    {
                        // End-of-action idles have nothing to wait for, so they are skipped on the
                        // next frame.
                        if (GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.EndOfAction)
                        {
                            PlayNextAction();
                        }
                        break;
                    }

                case ZALRIVAN.AI.AIActions.GoToPlayerProximity:
                    {
                        m_targetPosition.y = GetSpringBonnie.Position.y;
                        TargetRoom = SingletonMB<LocationManager>.Instance.CurrentRoomName;

                        if (Vector3.Distance(GetSpringBonnie.Position, m_targetPosition) < 0.3f)
                        {
                            m_currentStateMode = ZALRIVAN.AIStateMode.Ready;

                            GetSpringBonnie.Stop();
                            GetSpringBonnie.StopNavMesh();

                            if (GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.EndOfAction)
                            {
                                PlayNextAction();
                            }
                        }
                        else
                        {
                            GetSpringBonnie.MoveSpeed = GetPatrolSpeed();
                            GetSpringBonnie.MoveTowardsPosition(m_targetPosition);
                        }
                        break;
                    }

                case ZALRIVAN.AI.AIActions.GoToPlayer:
                    {
                        m_targetPosition = SingletonMB<GameManager>.Instance.Oswald.Position;
                        TargetRoom = SingletonMB<LocationManager>.Instance.CurrentRoomName;

                        // The arrival threshold is at most 0.1. With a capture range of 0.5,
                        // min(0.4, 0.1) gives 0.1, and without a GameManager it is also 0.1.
                        if (Vector3.Distance(GetSpringBonnie.Position, m_targetPosition) <
                            Mathf.Min(SingletonMB<GameManager>.Instance?.AcceptableCaptureRange - 0.1f ?? 0.1f, 0.1f))
                        {
                            TargetRoom = string.Empty;
                            m_currentStateMode = ZALRIVAN.AIStateMode.Ready;
                            m_hasChaseTeleported = false;
                            oswaldHideElapsed = 0f;

                            GetSpringBonnie.Stop();
                            GetSpringBonnie.StopNavMesh();

                            //if previously go to player
                            if (GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.EndOfAction)
                            {
                                PlayNextAction();
                            }
                        }
                        else
                        {
                            if (SingletonMB<GameManager>.Instance.Oswald.IsHiding)
                                oswaldHideElapsed += Time.deltaTime;
                            else
                                oswaldHideElapsed = 0f;

                            // Once Oswald has hidden for over 1 s, the chase has run for over 1 s
                            // and Bonnie is not in his room, Bonnie is warped once to the closest
                            // room next to the target room, to cut the pursuit short.
                            if (oswaldHideElapsed > 1f && !IsSameRoom && chaseElapsed > 1f && !m_hasChaseTeleported)
                            {
                                GetSpringBonnie.Stop();
                                GetSpringBonnie.StopNavMesh();
                                NavMeshLocations.TryGetClosestAdjacentRoom(TargetRoom, GetSpringBonnie.Position,
                                    out var positionNew);
                                positionNew = NavMeshAIHelper.GrabNearestPosition(positionNew);
                                GetSpringBonnie.NavigationAgent.Warp(positionNew);

                                m_hasChaseTeleported = true;
                            }

                            // Speed stays at 0 while a scene is loading or there is no SceneFader,
                            // so Bonnie cannot move during a transition.
                            GetSpringBonnie.MoveSpeed = SingletonMB<SceneFader>.Instance && !SingletonMB<SceneFader>.Instance.LoadingScene ? GetChaseSpeed() * (SingletonMB<GameManager>.Instance.Oswald.IsHiding && !IsSameRoom ? 1f : 1f) : 0f;
                            GetSpringBonnie.MoveTowardsPosition(m_targetPosition);
                        }
                        break;
                    }

                case ZALRIVAN.AI.AIActions.GoToPlayerSlow:
                    {
                        m_targetPosition = SingletonMB<GameManager>.Instance.Oswald.Position;
                        TargetRoom = SingletonMB<LocationManager>.Instance.CurrentRoomName;
                        // The slow approach stops at the edge of the detect range instead of
                        // reaching Oswald, and moves at a fifth of the chase speed.
                        if (Vector3.Distance(GetSpringBonnie.Position, m_targetPosition) < m_detectRange)
                        {
                            TargetRoom = string.Empty;
                            m_currentStateMode = ZALRIVAN.AIStateMode.Ready;

                            GetSpringBonnie.Stop();
                            GetSpringBonnie.StopNavMesh();

                            //if previously go to player
                            if (GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.EndOfAction)
                            {
                                PlayNextAction();
                            }
                        }
                        else
                        {
                            GetSpringBonnie.MoveSpeed = GetChaseSpeed() * 0.2f;
                            GetSpringBonnie.MoveTowardsPosition(m_targetPosition);
                        }
                        break;
                    }
                
                case ZALRIVAN.AI.AIActions.GoToTargetRoom:
                case ZALRIVAN.AI.AIActions.GoToTargetRoomBlind:
                    {
                        m_targetPosition.y = GetSpringBonnie.Position.y;

                        if (Vector3.Distance(GetSpringBonnie.Position, m_targetPosition) <= 0.05f)
                        {
                            TargetRoom = string.Empty;
                            m_currentStateMode = ZALRIVAN.AIStateMode.Ready;

                            GetSpringBonnie.Stop();
                            GetSpringBonnie.StopNavMesh();

                            //ending bonnie action
                            if (GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.EndOfAction)
                            {
                                PlayNextAction();
                            }
                        }
                        else
                        {
                            GetSpringBonnie.MoveSpeed = GetPatrolSpeed();
                            GetSpringBonnie.MoveTowardsPosition(m_targetPosition);
                            GetSpringBonnie?.PlayVO(GetDistanceToPlayer(), 2f);
                        }
                        break;
                    }
                
                case ZALRIVAN.AI.AIActions.GoToNearHidingSpot:
                    {
                        m_targetPosition.y = GetSpringBonnie.Position.y;

                        if (Vector3.Distance(GetSpringBonnie.Position, m_targetPosition) <= 0.05f)
                        {
                            m_currentStateMode = ZALRIVAN.AIStateMode.Ready;

                            GetSpringBonnie.Stop();
                            GetSpringBonnie.StopNavMesh();

                            //ending bonnie action
                            if (GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.EndOfAction)
                            {
                                PlayNextAction();
                            }
                        }
                        else
                        {
                            GetSpringBonnie.MoveSpeed = GetSearchSpeed();
                            GetSpringBonnie.MoveTowardsPosition(m_targetPosition);
                        }
                        break;
                    }

                case ZALRIVAN.AI.AIActions.SearchHidingSpotDone:
                    {
                        m_targetPosition.y = GetSpringBonnie.Position.y;
                        // The capture happens only if Oswald is hidden in a spot within 0.15 units
                        // of the searched target. On a miss, the action is skipped whatever its
                        // end type; on a capture, it advances only if it ends on completion.
                        if (SingletonMB<GameManager>.Instance.Oswald.IsHidden && SingletonMB<GameManager>.Instance.Oswald.HidingSpot && Vector3.Distance(SingletonMB<GameManager>.Instance.Oswald.HidingSpot.Position, m_targetPosition) <= 0.15f)
                        {
                            GameManager.TryCaptureOswald();
                            //ending bonnie action
                            if (GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.EndOfAction)
                            {
                                PlayNextAction();
                            }
                        } else
                        {
                            PlayNextAction();
                        }
                        break;
                    }

                case ZALRIVAN.AI.AIActions.PatrolRoomDone:
                    {
                        //ending bonnie action
                        if (GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.EndOfAction)
                        {
                            PlayNextAction();
                        }
                        break;
                    }

                case ZALRIVAN.AI.AIActions.GoToNoise:
                    {
                        if (_lureRedirectTimer <= 0)
                        {
                            _lureRedirectTimer = 0.15f;

                            // Checked at most once every 0.15 s, and only on nights whose prefix
                            // ends in "5": a lure target over the "Backstage Past" or "Basement
                            // Past" room is moved to the LureRedirect position.
                            if (LocationManager.LoadedNightConfig.prefixData.EndsWith("5"))
                            {
                                if (Physics.Raycast(m_targetPosition, Vector3.down, out var hit, 5f, room_layer, QueryTriggerInteraction.Ignore)) {
                                    if (hit.collider.name == "Backstage Past" || hit.collider.name == "Basement Past") {
                                        Debug.Log("LURE REDIRECT");
                                        m_targetPosition = SingletonMB<LureRedirect>.Instance.GetPosition();
                                    }
                                }
                            }
                        } else
                        {
                            _lureRedirectTimer -= Time.deltaTime;
                        }
                        
                        m_targetPosition.y = GetSpringBonnie.Position.y;

                        if (Vector3.Distance(GetSpringBonnie.Position, m_targetPosition) <= 0.05f)
                        {
                            // The room at arrival is captured here, so m_isAtNoiseTargetRoom
                            // clears when Bonnie leaves that room and keeps CanRedirectLure true
                            // until then.
                            var enteredRoom = TargetRoom;
                            this.InvokeDelayed(new WaitUntil(() => CurrentRoom != enteredRoom), () =>
                            {
                                m_isAtNoiseTargetRoom = false;
                            });
                            
                            m_isAtNoiseTargetRoom = true;

                            SingletonMB<NoiseSystem>.Instance?.BonniePurified();

                            TargetRoom = string.Empty;
                            m_currentStateMode = ZALRIVAN.AIStateMode.Ready;

                            GetSpringBonnie.Stop();
                            GetSpringBonnie.StopNavMesh();

                            //ending bonnie action
                            if (GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.EndOfAction)
                            {
                                PlayNextAction();
                            }
                        }
                        else
                        {

                            GetSpringBonnie.MoveSpeed = GetLuredSpeed();
                            GetSpringBonnie.MoveTowardsPosition(m_targetPosition);
                        }
                        break;
                    }

                case ZALRIVAN.AI.AIActions.GoToNoiseMaker:
                    {
                        m_targetPosition.y = GetSpringBonnie.Position.y;

                        if (Vector3.Distance(GetSpringBonnie.Position, m_targetPosition) <= 0.05f)
                        {
                            TargetRoom = string.Empty;
                            m_currentStateMode = ZALRIVAN.AIStateMode.Ready;

                            GetSpringBonnie.Stop();
                            GetSpringBonnie.StopNavMesh();

                            //ending bonnie action
                            if (GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.EndOfAction)
                            {
                                PlayNextAction();
                            }
                        } else
                        {
                            GetSpringBonnie.MoveSpeed = GetPatrolSpeed();
                            GetSpringBonnie.MoveTowardsPosition(m_targetPosition);
                        }
                        break;
                    }

                case ZALRIVAN.AI.AIActions.PurifyNoise:
                    {
                        //ending bonnie action
                        if (GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.EndOfAction)
                        {
                            PlayNextAction();
                        }
                        break;
                    }

                case ZALRIVAN.AI.AIActions.RoomRoaming:
                case ZALRIVAN.AI.AIActions.RoomRoamingBlind:
                case ZALRIVAN.AI.AIActions.RoomRoamingNearPlayer:
                    {
                        //if target position is somehow empty before room roam is done
                        if (TargetRoom == string.Empty) break;

                        m_targetPosition.y = GetSpringBonnie.Position.y;

                        if (Vector3.Distance(GetSpringBonnie.Position, m_targetPosition) <= 0.05f)
                        {
                            m_currentStateMode = ZALRIVAN.AIStateMode.Ready;

                            GetSpringBonnie.Stop();
                            GetSpringBonnie.StopNavMesh();

                            //ending bonnie action
                            if (GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.EndOfAction)
                            {
                                PlayNextAction();
                            }
                        }
                        else
                        {
                            GetSpringBonnie.MoveSpeed = GetPatrolSpeed();
                            GetSpringBonnie.MoveTowardsPosition(m_targetPosition);
                        }
                        break;
                    }

                case ZALRIVAN.AI.AIActions.UseDoor:
                    {
                        if (GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.EndOfAction)
                        {
                            // Setting m_useDoor hands the traversal to the off-mesh block at the
                            // top of the next Update; the door is then closed unless its tag has
                            // DontCloseDoor enabled.
                            GetSpringBonnie.doorInteraction.BonnieCloseDoor();
                            m_useDoor = true;
                            PlayNextAction();

                            if (!currentDoor.hasExternalAnimation)
                            {
                                var door = currentDoor.doorUsed;
                                if (door != null && door != null)
                                {
                                    var aiDoorTag = door.GetComponent<AIDoorTag>();
                                    var canCloseDoor = true;
                                    if (aiDoorTag && aiDoorTag.enabled && aiDoorTag.DontCloseDoor)
                                    {
                                        canCloseDoor = false;
                                    }

                                    if (canCloseDoor)
                                    {
                                        door.CloseDoor();

                                        if (SoundDatabaseDataScript.TryGetAudioByType(AudioDatabaseType.Environment, "Door Slam", out var sfx, PlayMode.SingleFromMultipleRandomByWeight)
                                            && door.enterAnimType != InteractableDoor.EnterAnimType.Curtain
                                            && GetSpringBonnie.GetSpriteRenderer
                                            && door != null && GetSpringBonnie.GetSpriteRenderer.enabled
                                            && door.GetCustomAnimator.IsPlaying && sfx)
                                        {
                                            var doorPosition = GetCurrentRoomEntranceDoor().transform.position;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    }
            }
        }

        // Duration-ended actions advance once their timer's Run returns false. A finished
        // IdleSearching instead starts a search if Oswald is hiding in the same room, and
        // otherwise sounds the alarm and chases.
        if (HasQueuedAction && GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.Duration)
        {
            if (!m_actionTimer.Run())
            {
                if (GetCurrentAction == ZALRIVAN.AI.AIActions.IdleSearching)
                {
                    if (SingletonMB<GameManager>.Instance.Oswald.IsHiding && IsSameRoom)
                    {
                        SetState(BonnieState.Searching);
                    } else
                    {
                        m_seen?.PlayAudio();
                        SetState(BonnieState.Chasing);
                    }
                }
                else
                {
                    PlayNextAction();
                }
            }
        }

        // A non-idle action whose position has not changed since the last frame lets the idle
        // timer run. When its Run returns false, Bonnie is reset to patrolling with a single
        // PatrolRoomDone, so a blocked path cannot stall the AI.
        switch (GetCurrentAction)
        {
            case ZALRIVAN.AI.AIActions.Idle:
            case ZALRIVAN.AI.AIActions.IdleWaitDialogue:
            case ZALRIVAN.AI.AIActions.IdleScream:
            case ZALRIVAN.AI.AIActions.IdleLaugh:
            case ZALRIVAN.AI.AIActions.IdleLaughChance:
            case ZALRIVAN.AI.AIActions.IdleBusy:
            case ZALRIVAN.AI.AIActions.IdleLookAround:
            case ZALRIVAN.AI.AIActions.IdleSearching:
            case ZALRIVAN.AI.AIActions.IdleBlind:
                break;
            
            default:
            {
                if (m_previousPosition != m_currentPosition)
                {
                    m_previousPosition = m_currentPosition;
                } else if(!AllowedIdleTimer.Run())
                {
                    SetState(BonnieState.Patrolling, strict: false, AIActionHelper.GetEndOfAction(AIActions.PatrolRoomDone, 4f));
                }
            }
                break;
        }

        // The entrance door is unusable while Bonnie is at it, and usable again once m_atDoor
        // clears.
        GetCurrentRoomEntranceDoor()?.SetUnusable(m_atDoor);

        if (showDebugOverlay == true)
        {
            DebugTextOverlay.ShowTextL(new string[] {
                        "=====GOLDEN BONNIE======",
                        $"GameObject Enabled: {GetSpringBonnie.gameObject.activeInHierarchy}",
                        $"AI Enabled: {m_aiEnabled}",
                        "AI State: " + m_currentState.ToString(),
                        "Current Action: " + (m_queuedActions?.Count > 0 ? m_queuedActions[0].actions.ToString() : "None"),
                        "Current Room: " + m_currentRoom,
                        "Target Room: " + TargetRoom,
                        $"Target Position: {m_targetPosition}",
                        $"Remaining Distance {(GetSpringBonnie.NavigationAgent.hasPath && GetSpringBonnie.NavigationAgent.isActiveAndEnabled ? GetSpringBonnie.NavigationAgent.GetRemainingDistance() : 0f)}"
                        }, Color.red);
        }
    }

    /// <summary>
    /// Removes door actions from the front until something else, or nothing, is current, then
    /// clears the door flag and restores full opacity, for use after a teleport out of a doorway.
    /// </summary>
    public void DoorTeleportReset()
    {
        while (IsCurrentAction(AIActions.TryingToUseDoor) || IsCurrentAction(AIActions.UseDoor))
        {
            RemoveFirstAction();
        }
            
        m_atDoor = false;
        GetSpringBonnie.GetSpriteRenderer.color = new Color(1f, 1f, 1f, 1f);
    }

    private float _warpTimer;

    /// <summary>
    /// Armed by the door-shake scan and carried out in HandleDoorShaking once Time.time reaches
    /// _warpTimer.
    /// </summary>
    private bool _forceUseDoor;

    /// <summary>
    /// Matches doors by name: a door whose name contains the next room when Bonnie is in Oswald's
    /// room, or one whose name contains Bonnie's room when the next room is Oswald's. &amp;&amp;
    /// binds tighter than || here.
    /// </summary>
    private InteractableDoor GetCurrentRoomEntranceDoor()
    {
        bool oswaldCondition = SpringBonnie.CurrentRoom == Oswald.CurrentRoom;
        foreach (var door in SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors)
        {
            if (oswaldCondition && door.name.Contains(m_nextRoom) || m_nextRoom == Oswald.CurrentRoom && door.name.Contains(SpringBonnie.CurrentRoom))
            {
                return door;
            }
        }
        return null;
    }

    public void CloseDoor()
    {
        currentDoor.doorUsed?.CloseDoor();
    }

    private string _previousOswaldRoom = null;
    private InteractableDoor _shakingDoor;

    /// <summary>
    /// Does nothing in the attic or after "OswaldTag". A chase or alert cancels the door fades and
    /// restores opacity. When Oswald changes room, a Bonnie within 2 units in that room is pushed 2
    /// units away from him. Otherwise the method may rattle the door between the rooms and force
    /// Bonnie through it.
    /// </summary>
    private void HandleDoorShaking()
    {
        if (SingletonMB<LocationManager>.Instance.CurrentRoomName == "Attic Night")
        {
            return;
        }
        if (CurrentRoom == "Attic Night")
        {
            return;
        }

        if (GameSave.Current.InteractedObjects.Contains("OswaldTag"))
            return;

        if (IsChasingMode || (m_isVisible && IsChasingMode)) // hide bonnie and reset opacity for bonnie
        {
            if (_doorFadeOut != null)
            {
                StopCoroutine(_doorFadeOut);
                _doorFadeOut = null;
            }

            if (_doorOpenTimer != null)
            {
                StopCoroutine(_doorOpenTimer);
                _doorOpenTimer = null;
            }

            GetSpringBonnie.GetCustomAnimator.GetSpriteRenderer.color = new Color(1f, 1f, 1f, 1f);
            return;
        }

        //if oswald resets and is somewhat close to bonnie, move bonnie outside
        if (_previousOswaldRoom != SingletonMB<GameManager>.Instance.Oswald.currentRoom)
        {
            _previousOswaldRoom = SingletonMB<GameManager>.Instance.Oswald.currentRoom;

            //check if oswald is in the room
            if (!SingletonMB<GameManager>.Instance.Oswald.GetSpriteRenderer.gameObject.activeInHierarchy)
            {
                return;
            }

            //check if bonnie is inside the current room
            var checkRange = 2f;
            var distance = Vector3.Distance(SingletonMB<GameManager>.Instance.Oswald.Position, GetSpringBonnie.Position);

            if (CurrentRoom == SingletonMB<GameManager>.Instance.Oswald.currentRoom && distance < checkRange)
            {
                var direction = GetSpringBonnie.transform.position - SingletonMB<GameManager>.Instance.Oswald.transform.position;
                // Samples within 3 units on all areas (-1), so the push lands on the nearest
                // walkable point.
                if (NavMesh.SamplePosition(
                        SingletonMB<GameManager>.Instance.Oswald.transform.position + direction.normalized * checkRange, out var hit, 3, -1))
                {
                    GetSpringBonnie.NavigationAgent.Warp(hit.position);
                }
            }
        }

        if (_forceUseDoor)
        {
            // Half a second after the warp, the forced entry stops the fades, starts the door's
            // shake cooldown and skips the remaining wait. After 0.25 s the shaking stops, and if
            // Oswald is in the same room and not hiding, Bonnie is put into the Alerted state
            // through base.SetState, because BonnieState has no Alerted value.
            if (IsCurrentAction(AIActions.TryingToUseDoor))
            {
                if (Time.time >= _warpTimer)
                {
                    _forceUseDoor = false;
                    if (_doorFadeOut != null)
                        StopCoroutine(_doorFadeOut);

                    if (_doorOpenTimer != null)
                        StopCoroutine(_doorOpenTimer);

                    _doorFadeOut = null;
                    _doorOpenTimer = null;
                    _shakingDoor.StartDoorShakeCoolDown();
                    ForceUseDoor();
                    GetSpringBonnie.GetCustomAnimator.GetSpriteRenderer.color = new Color(1f, 1f, 1f, 1f);
                    this.InvokeDelayed(0.25f, () =>
                    {
                        _shakingDoor.StopShakingDoor();
                        _shakingDoor = null;
                        if (!GameManager.IsGodeMode && CurrentRoom == SingletonMB<GameManager>.Instance.Oswald.currentRoom && !SingletonMB<GameManager>.Instance.Oswald.IsHiding)
                        {
                            base.SetState(AnimatronicState.Alerted, true);
                        }
                    });
                }
            }
        }
        
        if (Time.time < _doorShakeTimer)
        {
            return;
        }

        if (CurrentRoom == Oswald.CurrentRoom) // skip when bonnie is in the same room
        {
            return;
        }


        //check path corners leading from bonnie's room into oswald's room
        for (int i = 0; i < GetSpringBonnie.NavigationAgent.path.corners.Length; i++)
        {
            if (i + 1 >= GetSpringBonnie.NavigationAgent.path.corners.Length)
            {
                break;
            }

            if (Physics.Raycast(GetSpringBonnie.NavigationAgent.path.corners[i], Vector3.down, out var hit, 3f, room_layer))
            {
                if (hit.collider.name == CurrentRoom)
                {
                    var distance1 = Vector3.Distance(GetSpringBonnie.NavigationAgent.path.corners[i], GetSpringBonnie.transform.position);
                    if (Physics.Raycast(GetSpringBonnie.NavigationAgent.path.corners[i + 1], Vector3.down, out var hit2, 3f, room_layer))
                    {
                        if (hit2.collider.name == Oswald.CurrentRoom)
                        {
                            var distance2 = Vector3.Distance(GetSpringBonnie.NavigationAgent.path.corners[i + 1],
                                SingletonMB<GameManager>.Instance.Oswald.transform.position);
                            // Shakes only when Bonnie is within the configured distance of its
                            // corner and Oswald is within it of the far corner. Only the first
                            // eligible door shakes: it must contain Bonnie's room in its name, not
                            // be a south door, not be in use, and not lead to "Backstage Past".
                            if (distance1 <= SingletonSO<InteractableDoorShakeSO>.Instance.distanceToShake &&
                                distance2 <= SingletonSO<InteractableDoorShakeSO>.Instance.distanceToShake)
                            {
                                //shake door near position bonnie is in
                                foreach (var door in SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors)
                                {
                                    if (door.name.Contains(CurrentRoom) && !door.IsSouthDoor() && !door.isInUse && !door.GetDoorTargetRoomName().Contains("Backstage Past", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        door.TryShakeDoor();
                                        _doorShakeTimer = Time.time + 0.1f;
                                        // With Oswald within 0.8 units of the far corner, Bonnie
                                        // is warped to the doorway corner and the forced entry is
                                        // armed for 0.5 s later, with a 2-second pause before the
                                        // next scan.
                                        if (distance1 <= SingletonSO<InteractableDoorShakeSO>.Instance.distanceToShake && distance2 <= 0.8f)
                                        {
                                            _doorShakeTimer = Time.time + 2f;
                                            var vector3 = GetSpringBonnie.NavigationAgent.path.corners[i];
                                            GetSpringBonnie.NavigationAgent.Warp(vector3);
                                            door.StopShakingDoor();
                                            AllowedToUseDoor = true;
                                            _forceUseDoor = true;
                                            _warpTimer = Time.time + 0.5f;
                                            _shakingDoor = door;
                                        }

                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Draws the agent's path with the first corner in green and the rest in red, plus a line to
    /// the noise while lured.
    /// </summary>
    void OnDrawGizmos()
    {
        if (SingletonMB<BonnieController>.Instance == null) return;

        var springBonnie = GetSpringBonnie;

        if (springBonnie == null) return;

        for (int i = 0; i < GetSpringBonnie.NavigationAgent.path.corners.Length; i++)
        {
            var corner = GetSpringBonnie.NavigationAgent.path.corners[i];

            if (i == 0)
                Gizmos.color = Color.green;
            else
                Gizmos.color = Color.red;

            Gizmos.DrawSphere(corner, 0.2f);
        }

        if (IsLuringMode)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawSphere(NoiseSystem.NoisePosition, 0.02f);

            Gizmos.color = Color.blue;
            Gizmos.DrawLine(NoiseSystem.NoisePosition, GetSpringBonnie.Position);
        }
    }

    /// <summary>
    /// Kept for existing callers; each forwards to SetState with the matching BonnieState.
    /// </summary>
    [Obsolete("Use SetState(BonnieState) instead")]
    public void SetStateIdle(bool strict = true) => SetState(BonnieState.Idling, strict);

    [Obsolete("Use SetState(BonnieState) instead")]
    public void SetStatePatrolling(bool strict = true) => SetState(BonnieState.Patrolling, strict);

    [Obsolete("Use SetState(BonnieState) instead")]
    public void SetStateLuring(bool strict = true) => SetState(BonnieState.Lured, strict);

    [Obsolete("Use SetState(BonnieState) instead")]
    public void SetStateChasing(bool strict = true) => SetState(BonnieState.Chasing, strict);

    [Obsolete("Use SetState(BonnieState) instead")]
    public void SetStateSearching(bool strict = true) => SetState(BonnieState.Searching, strict);

    [Obsolete("Use SetState(BonnieState) instead")]
    public void SetStateSpawning(bool strict = true) => SetState(BonnieState.Spawning, strict);

    /// <summary>
    /// Starts the three chase loops 0.1 s apart; none of them start once "OswaldTag" has been
    /// interacted with.
    /// </summary>
    private IEnumerator AddLoops()
    {
        if (GameSave.Current.InteractedObjects.Contains("OswaldTag"))
        {
            yield break;
        }

        SingletonMB<AudioManager>.Instance?.AddLoopAudio("Black Heartbeat");
        yield return new WaitForSeconds(0.1f);
        SingletonMB<AudioManager>.Instance?.AddLoopAudio("Growl Loop");
        yield return new WaitForSeconds(0.1f);
        SingletonMB<AudioManager>.Instance?.AddLoopAudio("Oswalds Terrified");
    }

    /// <summary>
    /// Stops the chase music and the three loops started by AddLoops; any of these may already be
    /// stopped.
    /// </summary>
    private void StopChaseMusic()
    {
        SingletonMB<AudioManager>.Instance?.ClearChaseMusic();

        SingletonMB<AudioManager>.Instance?.StopLoopAudio("Black Heartbeat");
        SingletonMB<AudioManager>.Instance?.StopLoopAudio("Growl Loop");
        SingletonMB<AudioManager>.Instance?.StopLoopAudio("Oswalds Terrified");
    }

    public void StopAllChaseMusic() => StopChaseMusic();

    private void DynamicChaseVolume()
    {
    }

    /// <summary>
    /// Keeps one set of passive loops per state. An invisible Bonnie has all of them destroyed.
    /// Each branch starts its loops only when its key loop is not active, so they are not restarted
    /// every frame. Scenes whose name contains "Future", or a save with "OswaldTag", get no new
    /// loops.
    /// </summary>
    private void ProcessPassiveNoise()
    {
        if (m_isVisible == false)
        {
            SingletonMB<GameManager>.Instance.SpringBonnie.passiveIdleSFX.DestroyActiveSound();
            SingletonMB<GameManager>.Instance.SpringBonnie.passiveChaseSFX.DestroyActiveSound();
            SingletonMB<GameManager>.Instance.SpringBonnie.passiveMoveSFX.DestroyActiveSound();
            SingletonMB<GameManager>.Instance.SpringBonnie.wheezingSFX.DestroyActiveSound();
            return;
        }

        switch (m_currentState)
        {
            // Every state not listed below, such as Searching or Lured, uses the idle loop set.
            case AnimatronicState.Idling:
            default:
                {
                    if (!SingletonMB<GameManager>.Instance.SpringBonnie.passiveIdleSFX.HasActiveSound())
                    {
                        //loops are broken into multiple files, 2 seconds each
                        if (!SceneManager.GetActiveScene().name.Contains("Future") && !GameSave.Current.InteractedObjects.Contains("OswaldTag"))
                            SingletonMB<GameManager>.Instance.SpringBonnie.passiveIdleSFX.PlayLoop();

                        SingletonMB<GameManager>.Instance.SpringBonnie.passiveChaseSFX.DestroyActiveSound();
                        SingletonMB<GameManager>.Instance.SpringBonnie.passiveMoveSFX.DestroyActiveSound();
                        if (!SceneManager.GetActiveScene().name.Contains("Future") && !GameSave.Current.InteractedObjects.Contains("OswaldTag"))
                            SingletonMB<GameManager>.Instance.SpringBonnie.wheezingSFX.PlayLoop();
                    }
                    break;
                }
            case AnimatronicState.Patrolling:
                {
                    if (!SingletonMB<GameManager>.Instance.SpringBonnie.passiveMoveSFX.HasActiveSound())
                    {
                        SingletonMB<GameManager>.Instance.SpringBonnie.passiveIdleSFX.DestroyActiveSound();
                        SingletonMB<GameManager>.Instance.SpringBonnie.passiveChaseSFX.DestroyActiveSound();
                        //loops are broken into multiple files, 2 seconds each
                        if (!SceneManager.GetActiveScene().name.Contains("Future") && !GameSave.Current.InteractedObjects.Contains("OswaldTag"))
                            SingletonMB<GameManager>.Instance.SpringBonnie.passiveMoveSFX.PlayLoop();

                        if (!SceneManager.GetActiveScene().name.Contains("Future") && !GameSave.Current.InteractedObjects.Contains("OswaldTag")) SingletonMB<GameManager>.Instance.SpringBonnie.wheezingSFX.PlayLoop();
                    }
                    break;
                }
            case AnimatronicState.Alerted:
            case AnimatronicState.Chasing:
                {
                    // Once "OswaldTag" has been interacted with, the chase loop is destroyed
                    // instead of started; the move and wheeze loops stop in both cases.
                    if (!SingletonMB<GameManager>.Instance.SpringBonnie.passiveChaseSFX.HasActiveSound())
                    {
                        SingletonMB<GameManager>.Instance.SpringBonnie.passiveIdleSFX.DestroyActiveSound();
                        //loops are broken into multiple files, 2 seconds each
                        if (!SceneManager.GetActiveScene().name.Contains("Future") && !GameSave.Current.InteractedObjects.Contains("OswaldTag"))
                        {
                            SingletonMB<GameManager>.Instance.SpringBonnie.passiveChaseSFX.PlayLoop();
                            Debug.LogError("Play Chase Music: " + SceneManager.GetActiveScene().name);
                        }
                        else if(GameSave.Current.InteractedObjects.Contains("OswaldTag"))
                        {
                            SingletonMB<GameManager>.Instance.SpringBonnie.passiveChaseSFX.DestroyActiveSound();
                            Debug.LogError("Destroy Chase Music: " + SceneManager.GetActiveScene().name);
                        }
                        SingletonMB<GameManager>.Instance.SpringBonnie.passiveMoveSFX.DestroyActiveSound();
                        SingletonMB<GameManager>.Instance.SpringBonnie.wheezingSFX.DestroyActiveSound();
                    }
                    break;
                }
        }
    }
}
