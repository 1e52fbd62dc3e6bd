/*
 * Drives the Chica animatronic as a two-level queue. QueuedStates holds a short decision path of
 * ChicaStates, and for the current state LoadPredefinedActionsByState fills m_queuedActions.
 * InitializeCurrentAction sets up the head of that queue, and Update advances it on arrival,
 * animation end, duration timer or explicit removal; when the action queue empties, Update pops
 * the next state or draws a new random default path. FixedUpdate watches the navigation agent for
 * off-mesh links and inserts a four-step door sequence, which Update, OpenDoorWithKnobDelay and
 * FadeOutThroughDoor carry out through the shared m_atDoor, m_useDoor and currentDoor values.
 * SetScreamIfValid runs on every initialized frame and can override any plan with the Screaming
 * state. SaveState, TryRun and Initialize write and read the per-night save, so a loaded game
 * resumes the same path, position, queues and action timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZALRIVAN;
using LazyMagic;
using LazyMagic.LazyClasses;
using Newtonsoft.Json;

using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Random = System.Random;
using static GlobalSave;

/// <summary>
/// Start leaves the state Uninitialized and Update returns early in that state, so nothing moves
/// until TryRun or Initialize has run.
/// </summary>
public class ChicaController : AnimatronicController<ChicaController>
{
	/// <summary>
	/// Created on first access by ??=, so listeners can subscribe before any instance exists; being
	/// static, one event is shared by every ChicaController, and OnEnable/OnDisable add and remove
	/// this instance's handler.
	/// </summary>
	public static UnityEvent OnChicaScream 
		=> m_onChicaScream ??= new UnityEvent ();

	/// <summary>
	/// Raised with true while the vertical door-walk animation is at frame 10 or later during
	/// TryingToUseDoor, and with false once UseDoor finishes.
	/// </summary>
	public static UnityEvent<bool> OnChicaSpriteEnteredNDoor 
		=> m_OnChicaSpriteEnteredNDoor ??= new UnityEvent<bool> ();

	private static UnityEvent m_onChicaScream = null;
	private static UnityEvent<bool> m_OnChicaSpriteEnteredNDoor = null;

	/// <summary>
	/// Per-state detect range filled in the Inspector; GetDetectRange falls back to 0.3 and
	/// DetectionRange to 1 when a state has no entry.
	/// </summary>
	[UnityEngine.SerializeField] private SerializableDictionary<ChicaState, float> m_detectRangeSet 
		= new SerializableDictionary<ChicaState, float>();

	/// <summary>
	/// Applied to walk speed only when the player's current room isn't reported lit, through
	/// GetDarknessMultiplier; a WalkSpeed of 2 with a difficulty factor of 1 becomes 2.6 in the
	/// dark.
	/// </summary>
	[UnityEngine.SerializeField] private float m_darknessSpeedMultiplier = 1.3f;
	/// <summary>
	/// Widens the scream distance in SetScreamIfValid the same way: a DetectionRange of 1 in the
	/// dark becomes 1.25 before the difficulty factor and the halving.
	/// </summary>
	[UnityEngine.SerializeField] private float m_darknessRadiusMultiplier = 1.25f;

	/// <summary>
	/// Each row is a sequence of states played in order; Update pops the head when the action queue
	/// runs dry. Rows are picked with UnityEngine.Random.Range(0, Count), whose int upper bound is
	/// exclusive, so every row can be drawn. Every row ends in Hungry, which loads the same action
	/// list as Patrolling.
	/// </summary>
	private static readonly List<ChicaState[]> DefaultDecisionPath = new List<ChicaState[]>
	{
		new [] { ChicaState.Idling, ChicaState.Patrolling, ChicaState.Hungry },
		new [] { ChicaState.Idling, ChicaState.Hungry },
		new [] { ChicaState.Patrolling, ChicaState.Hungry },
	};

	private static readonly List<ChicaState[]> AlertDecisionPath = new List<ChicaState[]>
	{
		new [] { ChicaState.Screaming, ChicaState.Hungry },
		new [] { ChicaState.Screaming },
	};

	/// <summary>
	/// Used by SetLuredPosition; its single row runs Lured and then FoodSatisfied, which replays
	/// the patrol action list.
	/// </summary>
	private static readonly List<ChicaState[]> LuredDecisionPath = new List<ChicaState[]>
	{
		new [] { ChicaState.Lured, ChicaState.FoodSatisfied },
	};
	
	/// <summary>
	/// SaveState stores this whole list, and the restore path sets the state to its first element.
	/// </summary>
	private List<ChicaState> QueuedStates = new List<ChicaState> ();
	
	/// <summary>
	/// Aggression level read from the save in Start; every GetDifficulty helper passes it with a
	/// base and a step to DifficultyHelper.
	/// </summary>
	private int m_chicaDifficulty = 0;
	/// <summary>
	/// Created lazily by SetScreamIfValid and reset after each scream, so screams are spaced by at
	/// least its duration of 10.
	/// </summary>
	protected LazyMagic.LazyClasses.Timer m_screamCooldown = null;
	/// <summary>
	/// Hiding-spot tag chosen by the last hiding-spot search; passed back into the next lookup, and
	/// read by SearchHidingSpot for facing and for the Purple Bonnie check.
	/// </summary>
	protected SaveChicaSearchTag m_activeSearchTag = null;
	/// <summary>
	/// Counts hiding spots searched in the room named Dining Area Past. The immediate lookups stop
	/// taking new spots at 2, Update ends the walk once it is past 2, and completing a door
	/// crossing resets it to 0.
	/// </summary>
	protected int m_tablesChecked = 0;
	/// <summary>
	/// Exposed to other code through ChicaHidingSpotBlockRange.
	/// </summary>
	protected float m_chicaBlockRange = 1.65f;
	/// <summary>
	/// Scales the unit step from GetDirectionFromEnterAnimFacing into the TryingToUseDoor target:
	/// an E door puts the target 0.7 to the right.
	/// </summary>
	protected float m_doorTravelDistanceMultiplier = 0.7f;
	
	/// <summary>
	/// Seconds OpenDoorWithKnobDelay waits before opening a door, except for a visible Chica at an
	/// N-facing door, which waits zero.
	/// </summary>
	protected float knobDelay = 0f;
	/// <summary>
	/// Agent radius captured in Start, so the radius of 5 set during UseDoor can be put back when
	/// Update completes the door warp.
	/// </summary>
	protected float defaultNavMeshAgentRadius = 0f;

	[UnityEngine.SerializeField] protected Chica Chica = null;

	/// <summary>
	/// Handle of the running FadeOutThroughDoor, so screams and dialogue pauses can stop it; the
	/// coroutine sets it to null when it runs to the end.
	/// </summary>
	private Coroutine _fadeout = null;
	/// <summary>
	/// Both masks are overwritten in Start from the layer names, so Inspector values don't last
	/// into play.
	/// </summary>
	[UnityEngine.SerializeField] private LayerMask floor_layer;
	[UnityEngine.SerializeField] private LayerMask room_layer;
	/// <summary>
	/// Position where the door sequence began, recorded in FixedUpdate; SetScreamIfValid can warp
	/// Chica back here.
	/// </summary>
	private Vector3 _doorStartPos;
	/// <summary>
	/// Nav-mesh point of the lure set by SetLuredPosition; the lure actions fall back to Chica's
	/// current position while it is null, and GrabLureItem clears it on arrival.
	/// </summary>
	public Vector3? LuredPosition;
	//==============================================
	//Getters
	public override float DEFAULT_DETECT_RANGE => 0.3f;
	
	//="Detect Range : How close must Oswald be to prevent Chica from entering a room.
	public float GetDetectRange(ChicaState state)
	{
		// Looks up the range for the given state, not the current one; a state with no entry gets
		// DEFAULT_DETECT_RANGE, which is 0.3.
		if (m_detectRangeSet.TryGetValue (state, out float detectRange))
			return detectRange;

		return DEFAULT_DETECT_RANGE;
	}

	/// <summary>
	/// Awareness of the action at the head of the queue, or 0 when the queue is empty.
	/// </summary>
	public float CurrentDetectionRange
		=> HasQueuedAction ? GetCurrentActionInfo.awareness : 0f;

	/// <summary>
	/// Each Mode property compares the stored base AnimatronicState, so these follow m_currentState
	/// rather than QueuedStates.
	/// </summary>
	public bool Uninitialized
		=> m_currentState.Equals (AnimatronicState.Uninitialized);

	public bool IsIdleMode
		=> m_currentState.Equals (AnimatronicState.Idling);

	public bool IsPatrollingMode 
		=> m_currentState.Equals (AnimatronicState.Patrolling);

	public bool IsHungryMode 
		=> m_currentState.Equals (AnimatronicState.Hungry);

	public bool IsScreamingMode 
		=> m_currentState.Equals (AnimatronicState.Screaming);

	public bool IsLuredMode 
		=> m_currentState.Equals (AnimatronicState.Lured);

	public bool IsSatisfiedMode 
		=> m_currentState.Equals (AnimatronicState.FoodSatisfied);
	
	//="Detect Range : How close must Oswald be to prevent Chica from entering a room.
	public float DetectionRange 
		=> m_detectRangeSet.TryGetValue (GetAIState (), out float detectRange) ? detectRange : 1f;

	public float DarknessRadiusMultipler 
		=> m_darknessRadiusMultiplier;

	/// <summary>
	/// Goes through ConvertToChica, so a base state with no ChicaState counterpart throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	public ChicaState GetAIState () 
		=> ConvertToChica (m_currentState);
	
	/// <summary>
	/// Returns a copy, so callers such as SaveState can't change the live queue.
	/// </summary>
	public ChicaState[] GetQueuedAIState () 
		=> QueuedStates.ToArray();

	public int TablesChecked
		=> m_tablesChecked;

	public float ChicaHidingSpotBlockRange
		=> m_chicaBlockRange;
	
	public DoorUseInfo CurrentDoor
		=> currentDoor;

	public override AnimatronicNPC GetAnimatronicNPC
		=> Chica;

	public Chica GetChica
		=> Chica;

	public override SerializableList<PatrolPathNightInformation> LoadedNightConfig_ConfiguredPatrolPaths 
		=> LocationManager.LoadedNightConfig.ConfiguredChicaPatrolPaths;

	public override ZALRIVAN.PatrolPath LoadedLocationConfig_DefaultPatrolPath 
		=> LocationManager.LoadedLocationConfig.DefaultChicaPatrolPath;

	/// <summary>
	/// One ChicaPatrolBrain is created per controller when the instance is built.
	/// </summary>
	public override AnimatronicPatrolBrain GetPatrolBrain { get; } = 
		new ChicaPatrolBrain();


	//==============================================
	//Helper

	protected AnimatronicState ConvertToAnimatronic (ChicaState state) =>
		state switch
		{
			ChicaState.Uninitialized  => AnimatronicState.Uninitialized,
			ChicaState.Idling  => AnimatronicState.Idling,
			ChicaState.Patrolling  => AnimatronicState.Patrolling,
			ChicaState.Hungry  => AnimatronicState.Hungry,
			ChicaState.Screaming  => AnimatronicState.Screaming,
			ChicaState.Lured  => AnimatronicState.Lured,
			ChicaState.FoodSatisfied  => AnimatronicState.FoodSatisfied,
			_ => throw new ArgumentOutOfRangeException (nameof (state))
		};

	/// <summary>
	/// The two conversions map the seven shared states one to one, and any other value throws, so a
	/// state added to one enum needs a case in both switches.
	/// </summary>
	protected ChicaState ConvertToChica (AnimatronicState state) =>
		state switch
		{
			AnimatronicState.Uninitialized  => ChicaState.Uninitialized,
			AnimatronicState.Idling  => ChicaState.Idling,
			AnimatronicState.Patrolling  => ChicaState.Patrolling,
			AnimatronicState.Lured  => ChicaState.Lured,
			AnimatronicState.Hungry  => ChicaState.Hungry,
			AnimatronicState.Screaming  => ChicaState.Screaming,
			AnimatronicState.FoodSatisfied  => ChicaState.FoodSatisfied,
			_  => throw new ArgumentOutOfRangeException (nameof (state))
		};

	/// <summary>
	/// Events
	/// </summary>
	private void OnEnable ()
	{
		// Must stay paired with OnDisable: the events are static and outlive this component, so a
		// handler left subscribed would keep calling a disabled controller.
		OnChicaScream.AddListener (CheckForAchievement);
		GameLoader.OnSaveGameStarted += SaveState;
	}

	private void OnDisable ()
	{
		OnChicaScream.RemoveListener (CheckForAchievement);
		GameLoader.OnSaveGameStarted -= SaveState;
	}

	// The save keeps what TryRun restores on the loaded night.
	private void SaveState ()
	{
		// Before TryRun or Initialize has run, or while the AI is off, nothing is written for this
		// night.
		if (!AIEnabled || Uninitialized)
			return;

		// Every key is scoped by the loaded night's prefixData, the same key TryRun and Initialize
		// read back.
		string level = LocationManager.LoadedNightConfig.prefixData;
		GameSave.Current.Chica_SetAIState (level, GetQueuedAIState ());
		GameSave.Current.Chica_SetAIPosition (level, GetChica.Position);
		GameSave.Current.Chica_SetSavePatrolPath (level, m_generatedPatrolPath.ToSavableFormat ());
		GameSave.Current.Chica_SetPatrolPathIndex (level, m_patrolPathIndex);
		GameSave.Current.Chica_SetNextPatrolState (level, m_doNextPatrol, m_doNextPatrolTeleport, m_doNextPatrolIdentifier);
		GameSave.Current.Chica_SetQueuedActions (level, QueuedActions);
		// Saved so the restore path can rebuild m_actionTimer from the stored current action
		// duration.
		GameSave.Current.Chica_SetCurrentActionDuration (level, CurrentActionDuration);
	}
	

	private void CheckForAchievement ()
	{
		// Runs on every OnChicaScream invoke; the achievement hook receives the name and 1.
		AchievementHook.SetAchievementAcquired ("Chica's Party", 1);
	}
	//==============================================
	// Global Setters

	public void SetState (ChicaState newState, bool strict = true)
	{
		// The public overload passes null for the preset actions, so only the private overload can
		// hand the base SetState a list.
		SetState (newState, strict, null);
	}

	private void SetState (ChicaState newState, bool strict, ZALRIVAN.AIActionInfo[] actions)
	{
		base.SetState (ConvertToAnimatronic(newState), strict, actions);
	}

	public float GetDoorUsageDuration (InteractableDoor door) 
	{
		// A missing door gets the shorter 1.75 duration; SW and SE facings get 2, every other
		// facing 1.75.
		if (!door)
			return 1.75f;

		return door.enterAnimFacing switch
		{
			InteractableDoor.EnterAnimFacing.SW => 2f,
			InteractableDoor.EnterAnimFacing.SE => 2f,
			_ => 1.75f
		};
	}

	/// <summary>
	/// Returns 1 only when both the save and LocationManager report the player's current room lit,
	/// otherwise the given multiplier. The room checked is the player's, not Chica's.
	/// </summary>
	public float GetDarknessMultiplier (float multiplier) => 
		GameSave.Current.GetIsRoomLit (SingletonMB<LocationManager>.Instance.LocationPrefix, SingletonMB<LocationManager>.Instance.CurrentRoomName) && 
		SingletonMB<LocationManager>.Instance.IsCurrentRoomLit () ? 1 : multiplier;

	/// <summary>
	/// These helpers hand the aggression level, a base and a step to DifficultyHelper; the
	/// RoomStayTime pair uses negative steps, and the Half variant uses exactly half the base and
	/// step of the full one.
	/// </summary>
	private float GetDifficultyMoveSpeed () => DifficultyHelper.GetDifficultyMultiplier (m_chicaDifficulty, 0.75f, 0.05f);

	private float GetDifficultyRoomStayTime () => DifficultyHelper.GetDifficultyMultiplier (m_chicaDifficulty, 1.25f, -0.25f);

	private float GetDifficultyRoomStayTimeHalf () => DifficultyHelper.GetDifficultyMultiplier (m_chicaDifficulty, 0.625f, -0.125f);
	
	public float GetDifficultyDetectRange () => DifficultyHelper.GetDifficultyMultiplier (m_chicaDifficulty, 0.95f, 0.01f);

	public float GetDifficultyNoiseMultiplier () => DifficultyHelper.GetDifficultyMultiplier (m_chicaDifficulty, 0.85f, 0.03f);

	public void SetPauseDuration (float duration)
	{
		m_pauseTimer = new LazyMagic.LazyClasses.Timer (duration);
	}

	/// <summary>
	/// Runs once: it needs the AI enabled and the state still Uninitialized, so later calls return
	/// false with no effect. A saved night restores path, index, pending patrol switch, position
	/// and queues; otherwise a configured path is set up and a random default decision path starts.
	/// Placement and the first SetState wait until the agent is active, so TryRun returns true
	/// before Chica has a state.
	/// </summary>
	public override bool TryRun ()
	{
		if (!AIEnabled || !Uninitialized)
			return false;

		string msg = "Initializing Chica Controller";
		msg += "\nAttempting to initialize...";

		if (GameSave.Current.Chica_HasAIState(LocationManager.LoadedNightConfig.prefixData))
		{
			msg += "\nChica save state detected! loading save state";
			// The restored path gives both the room name and the fallback spawn point; a saved
			// position overrides that point below.
			m_generatedPatrolPath = GeneratedPatrolPath.LoadFromSave(GameSave.Current.Chica_GetSavePatrolPath(LocationManager.LoadedNightConfig.prefixData));
			m_patrolPathIndex = GameSave.Current.Chica_GetPatrolPathIndex(LocationManager.LoadedNightConfig.prefixData);
			CurrentRoom = m_generatedPatrolPath.TargetRoomName;

			// With no stored switch, all three pending-patrol fields are cleared, so Update
			// doesn't act on stale values.
			if (GameSave.Current.Chica_TryGetNextPatrolState(LocationManager.LoadedNightConfig.prefixData, out GameSave.NextPatrolState nextPatrolState))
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

			Vector3 SpawnPosition = m_generatedPatrolPath.TargetRoomPosition;

			if (GameSave.Current.Chica_TryGetAIPosition(LocationManager.LoadedNightConfig.prefixData, out Vector3 aiPosition))
			{
				SpawnPosition = aiPosition;
			}

			GetChica.Position = SpawnPosition;
			GetChica.gameObject.SetActive(true);
			// Warp needs an active agent, so this waits for it; the sample searches within 0.5 of
			// the spawn on area mask 1 and falls back to the raw point when no nav-mesh lies that
			// close.
			this.InvokeDelayed(new WaitUntil(() => GetChica.NavigationAgent.isActiveAndEnabled), () =>
			{
				if (NavMesh.SamplePosition(SpawnPosition, out var navHit, 0.5f, 1))
				{
					GetChica.NavigationAgent.Warp(navHit.position);
				}
				else
				{
					GetChica.NavigationAgent.Warp(SpawnPosition);
				}

				// Spawning within 1 of Oswald goes to the scream check instead of restoring the
				// queue.
				if (Vector3.Distance(GetChica.transform.position, GameManager.Instance.Oswald.Position) < 1f)
				{
					SetScreamIfValid();
				}
				else
				{
					if (GameSave.Current.Chica_TryGetAIState(LocationManager.LoadedNightConfig.prefixData, out ChicaState[] previousQueuedStates))
					{
						// An empty stored list is treated like a missing one and replaced by a
						// random default path.
						if (previousQueuedStates.Length != 0)
						{
							QueuedStates = new List<ChicaState>(previousQueuedStates);
						}
						else
						{
							QueuedStates = new List<ChicaState>(DefaultDecisionPath.ElementAt(UnityEngine.Random.Range(0, DefaultDecisionPath.Count)));
						}
					}
					else
					{
						QueuedStates = new List<ChicaState>(DefaultDecisionPath.ElementAt(UnityEngine.Random.Range(0, DefaultDecisionPath.Count)));
					}

					// Not strict, and with the saved action list, so the restored state resumes
					// its own actions; the action timer is then rebuilt from the saved duration.
					this.SetState(QueuedStates[0], false, GameSave.Current.Chica_GetQueuedActions(LocationManager.LoadedNightConfig.prefixData));
					this.m_actionTimer = new LazyMagic.LazyClasses.Timer(GameSave.Current.Chica_GetCurrentActionDuration(LocationManager.LoadedNightConfig.prefixData));
				}
			});
		}
		else
		{
			msg += "\nSetting up new patrol state";
			// Cold start: the configured path is set up at the current index, which Start set to
			// 0.
			SetupConfiguredPatrolPath ();
			CurrentRoom = m_generatedPatrolPath.TargetRoomName;

			GetChica.Position = m_generatedPatrolPath.TargetRoomPosition;
			GetChica.gameObject.SetActive(true);

			this.InvokeDelayed(new WaitUntil(() => GetChica.NavigationAgent.isActiveAndEnabled), () =>
			{
				if (NavMesh.SamplePosition(m_generatedPatrolPath.TargetRoomPosition, out var navHit, 0.5f, 1))
				{
					GetChica.NavigationAgent.Warp(navHit.position);
				}
				else
				{
					GetChica.NavigationAgent.Warp(m_generatedPatrolPath.TargetRoomPosition);
				}

				if (Vector3.Distance (GetChica.transform.position, GameManager.Instance.Oswald.Position) < 1f)
				{
					SetScreamIfValid ();
				}
				else
				{
					QueuedStates = new List<ChicaState> (DefaultDecisionPath.ElementAt (UnityEngine.Random.Range (0, DefaultDecisionPath.Count)));

					SetState (QueuedStates [0], false);

				}
			});
		}
		Log.Message (msg);
		msg = string.Empty;
		return true;
	}


	/// <summary>
	/// Only toggles the flag; FixedUpdate returns at once while it is false, and TryRun and
	/// SaveState check AIEnabled.
	/// </summary>
	public void EnableAI ()
	{
		m_aiEnabled = true;
	}
	
	public void DisableAI ()
	{
		m_aiEnabled = false;
	}

	/// <summary>
	/// Same restore or cold-start sequence as TryRun, but without the enabled and Uninitialized
	/// guards or the log, so calling it again rebuilds Chica's path and queues.
	/// </summary>
	public void Initialize ()
	{
		if (GameSave.Current.Chica_HasAIState(LocationManager.LoadedNightConfig.prefixData))
		{
			m_generatedPatrolPath = GeneratedPatrolPath.LoadFromSave(GameSave.Current.Chica_GetSavePatrolPath(LocationManager.LoadedNightConfig.prefixData));
			m_patrolPathIndex = GameSave.Current.Chica_GetPatrolPathIndex(LocationManager.LoadedNightConfig.prefixData);
			CurrentRoom = m_generatedPatrolPath.TargetRoomName;

			if (GameSave.Current.Chica_TryGetNextPatrolState(LocationManager.LoadedNightConfig.prefixData, out GameSave.NextPatrolState nextPatrolState))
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

			Vector3 SpawnPosition = m_generatedPatrolPath.TargetRoomPosition;

			if (GameSave.Current.Chica_TryGetAIPosition(LocationManager.LoadedNightConfig.prefixData, out Vector3 aiPosition))
			{
				// saved position found, overriding spawn position
				SpawnPosition = aiPosition;
			}

			GetChica.Position = SpawnPosition;
			GetChica.gameObject.SetActive(true);
			this.InvokeDelayed(new WaitUntil(() => GetChica.NavigationAgent.isActiveAndEnabled), () =>
			{
				// Chica's navigation is now active, attempting to warp to position in navigation

				if (NavMesh.SamplePosition(SpawnPosition, out var navHit, 0.5f, 1))
				{
					GetChica.NavigationAgent.Warp(navHit.position);
				}
				else
				{
					GetChica.NavigationAgent.Warp(SpawnPosition);
				}

				if (Vector3.Distance(GetChica.transform.position, GameManager.Instance.Oswald.Position) < 1f)
				{
					SetScreamIfValid();
				}
				else
				{
					if (GameSave.Current.Chica_TryGetAIState(LocationManager.LoadedNightConfig.prefixData, out ChicaState[] previousQueuedStates))
					{
						if (previousQueuedStates.Length != 0)
						{
							// Continuing queue from previous decision path save state
							QueuedStates = new List<ChicaState>(previousQueuedStates);
						}
						else
						{
							// Save state seems empty! Defaulting to random decision path...
							QueuedStates = new List<ChicaState>(DefaultDecisionPath.ElementAt(UnityEngine.Random.Range(0, DefaultDecisionPath.Count)));
						}
					}
					else
					{
						// Save state doesn't exist! Defaulting to random decision path...
						QueuedStates = new List<ChicaState>(DefaultDecisionPath.ElementAt(UnityEngine.Random.Range(0, DefaultDecisionPath.Count)));
					}

					this.SetState(QueuedStates[0], false, GameSave.Current.Chica_GetQueuedActions(LocationManager.LoadedNightConfig.prefixData));
					this.m_actionTimer = new LazyMagic.LazyClasses.Timer(GameSave.Current.Chica_GetCurrentActionDuration(LocationManager.LoadedNightConfig.prefixData));
				}
			});
		}
		else
		{
			// Save state doesn't exist! Setting up new patrol state
			SetupConfiguredPatrolPath();
			CurrentRoom = m_generatedPatrolPath.TargetRoomName;

			GetChica.Position = m_generatedPatrolPath.TargetRoomPosition;
			GetChica.gameObject.SetActive(true);

			this.InvokeDelayed(new WaitUntil(() => GetChica.NavigationAgent.isActiveAndEnabled), () =>
			{
				if (NavMesh.SamplePosition(m_generatedPatrolPath.TargetRoomPosition, out var navHit, 0.5f, 1))
				{
					GetChica.NavigationAgent.Warp(navHit.position);
				}
				else
				{
					GetChica.NavigationAgent.Warp(m_generatedPatrolPath.TargetRoomPosition);
				}

				if (Vector3.Distance (GetChica.transform.position, GameManager.Instance.Oswald.Position) < 1f)
				{
					SetScreamIfValid ();
				}
				else
				{
					// no save state detected! using cold start, defaulting to random decision path...
					QueuedStates = new List<ChicaState> (DefaultDecisionPath.ElementAt (UnityEngine.Random.Range (0, DefaultDecisionPath.Count)));
					
					SetState (QueuedStates [0], false);
				}
			});
		}
	}
	
	public void NextPatrolPath (bool teleport = false, ZALRIVAN.PatrolPath? patrolPath = null)
	{
		// Moves to the next configured path index, clamped to the last one. Example: with 3
		// configured paths and the index at 2, the candidate is Min(3, 2) = 2, equal to the index,
		// so the call does nothing and the last path is never left this way.
		int candidate = Mathf.Min (m_patrolPathIndex + 1, LocationManager.LoadedNightConfig.ConfiguredChicaPatrolPaths.Count - 1);
		if (m_patrolPathIndex == candidate)
			return;

		m_patrolPathIndex = candidate;
		// An explicit path replaces the configured one for the new index; otherwise
		// SetupAutomaticPatrolPath builds it.
		if (patrolPath.HasValue)
		{
			PatrolPathSetup (patrolPath.Value);
		}
		else
		{
			SetupAutomaticPatrolPath ();
		}

		// A teleport warps straight to the new target room with no nav-mesh sampling; landing
		// within 1 of Oswald hands control to the scream check and skips the decision below.
		if (teleport)
		{
			GetChica.NavigationAgent.Warp (m_generatedPatrolPath.TargetRoomPosition);

			if (Vector3.Distance (GetChica.transform.position, GameManager.Instance.Oswald.Position) < 1f)
			{
				SetScreamIfValid ();
				return;
			}
		}

		// The path's IdealAction picks the follow-up: the patrol kinds move the target to the next
		// room and enter FoodSatisfied, whose action list is the patrol one; the idle kinds enter
		// Idling; any other value leaves the state as it was.
		switch (m_generatedPatrolPath.IdealAction)
		{
			case ZALRIVAN.AIPostPatrolDecision.KeepPatrolling:
			case ZALRIVAN.AIPostPatrolDecision.KeepPatrollingBlind:
				m_generatedPatrolPath.TrySetTargetToNextRoom ();
				TargetRoom = m_generatedPatrolPath.TargetRoomName;
				m_targetPosition = m_generatedPatrolPath.TargetRoomPosition;
				SetState (ChicaState.FoodSatisfied, false);
				break;
			case ZALRIVAN.AIPostPatrolDecision.HoldBusy:
			case ZALRIVAN.AIPostPatrolDecision.Idle:
			case ZALRIVAN.AIPostPatrolDecision.IdleShuffle:
			case ZALRIVAN.AIPostPatrolDecision.IdleShuffleBlind:
			case ZALRIVAN.AIPostPatrolDecision.IdleHoldStill:
				SetState (ChicaState.Idling);
				break;
			default:
				return;
		}
	}
	
	public void NextPatrolPathButSatisfied (bool teleport = false, ZALRIVAN.PatrolPath? patrolPath = null)
	{
		// Same steps as NextPatrolPath, except the proximity scream check runs even without a
		// teleport.
		int candidate = Mathf.Min (m_patrolPathIndex + 1, LocationManager.LoadedNightConfig.ConfiguredChicaPatrolPaths.Count - 1);
		if (m_patrolPathIndex == candidate)
			return;

		m_patrolPathIndex = candidate;
		if (patrolPath.HasValue)
		{
			PatrolPathSetup (patrolPath.Value);
		}
		else
		{
			SetupAutomaticPatrolPath ();
		}

		if (teleport)
		{
			GetChica.NavigationAgent.Warp (m_generatedPatrolPath.TargetRoomPosition);
		}
		
		if (Vector3.Distance (GetChica.transform.position, GameManager.Instance.Oswald.Position) < 1f)
		{
			SetScreamIfValid ();
			return;
		}

		switch (m_generatedPatrolPath.IdealAction)
		{
			case ZALRIVAN.AIPostPatrolDecision.KeepPatrolling:
			case ZALRIVAN.AIPostPatrolDecision.KeepPatrollingBlind:
				m_generatedPatrolPath.TrySetTargetToNextRoom ();
				TargetRoom = m_generatedPatrolPath.TargetRoomName;
				m_targetPosition = m_generatedPatrolPath.TargetRoomPosition;
				SetState (ChicaState.FoodSatisfied, false);
				break;
			case ZALRIVAN.AIPostPatrolDecision.HoldBusy:
			case ZALRIVAN.AIPostPatrolDecision.Idle:
			case ZALRIVAN.AIPostPatrolDecision.IdleShuffle:
			case ZALRIVAN.AIPostPatrolDecision.IdleShuffleBlind:
			case ZALRIVAN.AIPostPatrolDecision.IdleHoldStill:
				SetState (ChicaState.Idling);
				break;
			default:
				return;
		}
	}
	
	private void PatrolPathSetup (ZALRIVAN.PatrolPath pp)
	{
		// Wraps the given patrol path in a fresh GeneratedPatrolPath, dropping any progress
		// through the old one.
		m_generatedPatrolPath = new GeneratedPatrolPath (pp);
	}
	
	private void NewDecisionPath (ChicaState[] states)
	{
		// Replaces the whole decision path and starts its first state with strict left true; the
		// array needs at least one state, because index 0 is read.
		QueuedStates = new List<ChicaState> (states);
		SetState (QueuedStates [0]);
	}
	
	public bool TrySetPatrolPath (string targetIdentifier
		, bool teleport = false)
	{
		SetPatrolPath (targetIdentifier, teleport);
		return true;
	}

	public void SetPatrolPath (string targetIdentifier
		, bool teleport = false)
	{
		// Takes the first configured path whose Identifier matches case-insensitively. Not found
		// falls back to NextPatrolPath; a match at the current index logs an error and changes
		// nothing; otherwise the index is set, the path rebuilt, and once the agent is on the
		// nav-mesh Chica is optionally teleported and put into Patrolling.
		int foundIdentifer = -1;
		for (int i = 0; i < LocationManager.LoadedNightConfig.ConfiguredChicaPatrolPaths.Count; i++)
		{
			if (LocationManager.LoadedNightConfig.ConfiguredChicaPatrolPaths [i].patrolPaths.Identifier.ToLower().Equals (targetIdentifier.ToLower()))
			{
				foundIdentifer = i;
				break;
			}
		}
		
		if (foundIdentifer < 0)
		{
			Log.Error ("Error, can't find a patrol path with identifier = " + targetIdentifier + " \nWill be using a default patrol path selection (NextPatrolPath)");
			NextPatrolPath (teleport);
			return;
		}

		if (m_patrolPathIndex == foundIdentifer)
		{
			Log.Error(string.Format("Failed to set patrol path, patrol path index ({0}) is the same as the target index ({1})", m_patrolPathIndex, foundIdentifer));
			return;
		}

		m_patrolPathIndex = foundIdentifer;
		SetupConfiguredPatrolPath ();

		var warpDestination = m_generatedPatrolPath.TargetRoomPosition;
		this.InvokeDelayed ( new WaitUntil (() => GetChica.NavigationAgent.enabled && GetChica.NavigationAgent.isActiveAndEnabled && GetChica.NavigationAgent.isOnNavMesh), () =>
		{
			// The && chain warps only when teleport is set and a nav-mesh point lies within 0.5; a
			// false Warp result also drops into the error branch.
			if (teleport && NavMesh.SamplePosition (m_generatedPatrolPath.TargetRoomPosition, out var navHit, 0.5f, 1) &&
			    GetChica.NavigationAgent.Warp(navHit.position))
			{
				Log.QuickDebug($"Successfully teleported Chica @ {navHit.position}. Current position: {GetChica.Position}");

				if (Vector3.Distance (GetChica.transform.position, GameManager.Instance.Oswald.Position) < 1f)
				{
					SetScreamIfValid ();
					return;
				}
			}
			else
			{
				Log.Error($"Failed to teleport Chica to {m_generatedPatrolPath.TargetRoomPosition}. Current position: {GetChica.Position}");
			}
			
			// Patrolling is entered with one preset PatrolRoomDone action, whose case in
			// InitializeCurrentAction branches on the new path's IdealAction.
			SetState (ChicaState.Patrolling, false, new ZALRIVAN.AIActionInfo []
			{
				new ZALRIVAN.AIActionInfo(ZALRIVAN.AI.AIActions.PatrolRoomDone, ZALRIVAN.AIActionEndType.EndOfAction, 4f)
			});
		});
	}

	
	void Start ()
	{
		// Resets counters and timers and marks the state Uninitialized, which TryRun requires; the
		// door timer starts at 2 and the others at 0.
		m_patrolPathIndex = 0;
		m_tablesChecked = 0;
		m_stateTimer = new LazyMagic.LazyClasses.Timer (0f);
		m_pauseTimer = new LazyMagic.LazyClasses.Timer (0f);
		m_doorTimer = new LazyMagic.LazyClasses.Timer (2f);
		
		CurrentRoom = null;
		m_generatedPatrolPath = null;
		m_currentState = AnimatronicState.Uninitialized;
		CurrentRoom = string.Empty;
		// The shift turns each layer index into a one-layer mask for the Physics.Raycast calls in
		// FixedUpdate.
		floor_layer = 1 << LayerMask.NameToLayer ("Floor");
		room_layer = 1 << LayerMask.NameToLayer ("Room");
		defaultNavMeshAgentRadius = GetChica.NavigationAgent.radius;
		
		// Read once, so later changes to the saved aggression aren't seen by this instance.
		m_chicaDifficulty = GameSave.Current.Difficulty_ChicaAggression; 
	}

	private void FixedUpdate ()
	{
		// Room tracking and door detection run on the physics step. On an off-mesh link with door
		// use allowed, the first step of the crossing records the start position, finds the next
		// room, sets m_atDoor and pushes the door actions; m_atDoor keeps later steps from pushing
		// them again until Update or DoorTeleportReset clears it.
		if (!m_aiEnabled)
			return;
		
		if (GetChica.NavigationAgent.isOnOffMeshLink && AllowedToUseDoor)
		{
			if (!m_atDoor)
			{
				_doorStartPos = GetChica.Position;

				//next room from ground position
				if (Physics.Raycast (GetChica.NavigationAgent.path.corners [0], Vector3.down, out RaycastHit hit,
						3, room_layer))
				{
					// The room collider's object name becomes m_nextRoom, which
					// GetCurrentRoomEntranceDoor matches against door names; a miss within 3 units
					// below the path's first corner keeps the old value.
					m_nextRoom = hit.transform.name;
				}

				m_atDoor = true;
				float doorUseDuration = GetDoorUsageDuration (GetCurrentRoomEntranceDoor ());
				// Inserted at the front in this order: walk to the knob, turn it for the door's
				// usage duration, walk through, then use the door; InitializeCurrentAction runs at
				// once for the first.
				AddPriorityAction (new AIActionInfo [4]
				{
					AIActionHelper.GetEndOfAction (ZALRIVAN.AI.AIActions.IsWalkingToDoorknob, 0f),
					AIActionHelper.GetDuration (ZALRIVAN.AI.AIActions.IsTurningKnob, doorUseDuration, 0f),
					AIActionHelper.GetEndOfAction (ZALRIVAN.AI.AIActions.TryingToUseDoor, 0f),
					AIActionHelper.GetEndOfAction (ZALRIVAN.AI.AIActions.UseDoor, 0f)
				});
			}
		}
		else
		{
			// Off the link, a 5-unit downward ray from 1 above Chica names the current room; no
			// hit keeps the last room.
			if (Physics.Raycast (GetChica.Position + Vector3.up, Vector3.down, out RaycastHit hit,
					5, room_layer))
			{
				CurrentRoom = hit.collider.name;
			}
		}
	}

	protected override void OnStateChangeBegin (AnimatronicState newState)
	{
		base.OnStateChangeBegin (newState);
		// Entering Patrolling builds a fresh automatic path after the base handling.
		if (newState == AnimatronicState.Patrolling)
		{
			SetupAutomaticPatrolPath ();
		}
	}

	protected override void LoadPredefinedActionsByState ()
	{
		// Fills m_queuedActions for the current base state, then starts the timer for the first
		// action and initializes it; states without a case keep the existing queue.
		switch (m_currentState)
		{
			case AnimatronicState.Idling :
			{
				// Range(0, 3) on ints yields 0 to 2, so chance is 1, 2 or 3 with equal odds,
				// choosing one of three roaming patterns.
				int chance = UnityEngine.Random.Range(0, 3) + 1;
				switch (chance)
				{
					case 1:
						m_queuedActions = new List<AIActionInfo> ()
						{
							new (ZALRIVAN.AI.AIActions.RoomRoaming, 1f + GetDifficultyRoomStayTimeHalf (), GetDetectRange (ChicaState.Idling)),
							new (ZALRIVAN.AI.AIActions.RoomRoaming, 2f + GetDifficultyRoomStayTimeHalf (), GetDetectRange (ChicaState.Idling)),
							new (ZALRIVAN.AI.AIActions.RoomRoaming, 0.5f, GetDetectRange (ChicaState.Idling))
						};
						break;
					case 2:
						m_queuedActions = new List<AIActionInfo> ()
						{
							new (ZALRIVAN.AI.AIActions.RoomRoaming, 2f + GetDifficultyRoomStayTimeHalf (), GetDetectRange (ChicaState.Idling))
						};
						break;
					case 3:
						m_queuedActions = new List<AIActionInfo> ()
						{
							new (ZALRIVAN.AI.AIActions.RoomRoaming, 1f + GetDifficultyRoomStayTimeHalf (), GetDetectRange (ChicaState.Idling)),
							new (ZALRIVAN.AI.AIActions.RoomRoaming, 1f + GetDifficultyRoomStayTimeHalf (), GetDetectRange (ChicaState.Idling))
						};
						break;
				}
				break;
			}
			// These three states share one list: roam, walk to the patrol target with three
			// quarters of the patrol detect range, advance the target, and the same again.
			case AnimatronicState.Patrolling :
			case AnimatronicState.Hungry :
			case AnimatronicState.FoodSatisfied :
			{
				m_queuedActions = new List<AIActionInfo> ()
				{
					new (ZALRIVAN.AI.AIActions.RoomRoaming, 2f + GetDifficultyRoomStayTimeHalf (), GetDetectRange (ChicaState.Patrolling)),
					new (ZALRIVAN.AI.AIActions.GoToTargetRoom, ZALRIVAN.AIActionEndType.EndOfAction, GetDetectRange (ChicaState.Patrolling) * 0.75f),
					new (ZALRIVAN.AI.AIActions.PatrolRoomDoneNoDecision, ZALRIVAN.AIActionEndType.EndOfAction, GetDetectRange (ChicaState.Patrolling)),
					new (ZALRIVAN.AI.AIActions.RoomRoaming, 2f + GetDifficultyRoomStayTimeHalf (), GetDetectRange (ChicaState.Patrolling)),
					new (ZALRIVAN.AI.AIActions.GoToTargetRoom, ZALRIVAN.AIActionEndType.EndOfAction, GetDetectRange (ChicaState.Patrolling) * 0.75f),
					new (ZALRIVAN.AI.AIActions.PatrolRoomDoneNoDecision, ZALRIVAN.AIActionEndType.EndOfAction, GetDetectRange (ChicaState.Patrolling)),
				};
				break;
			}
			// Screaming first makes the noise, held until its animation ends, then roams twice
			// with its own detect range.
			case AnimatronicState.Screaming :
			{
				m_queuedActions = new List<AIActionInfo> ()
				{
					new (ZALRIVAN.AI.AIActions.CreateNoise, ZALRIVAN.AIActionEndType.EndOfAnimation, 0f),
					new (ZALRIVAN.AI.AIActions.RoomRoaming, 1f, GetDetectRange (ChicaState.Screaming)),
					new (ZALRIVAN.AI.AIActions.RoomRoaming, 1f, GetDetectRange (ChicaState.Screaming))
				};
				break;
			}
			// The lure sequence walks to LuredPosition, plays the grab, then roams with a detect
			// range of zero.
			case AnimatronicState.Lured :
			{
				m_queuedActions = new List<AIActionInfo> ()
				{
					new (ZALRIVAN.AI.AIActions.GotoLureItem, ZALRIVAN.AIActionEndType.EndOfAction, 0f),
					new (ZALRIVAN.AI.AIActions.GrabLureItem, ZALRIVAN.AIActionEndType.EndOfAnimation, 0f),
					new (ZALRIVAN.AI.AIActions.GrabLureItemActual, 1f, 0f),
					new (ZALRIVAN.AI.AIActions.RoomRoaming, 2f, 0f),
					new (ZALRIVAN.AI.AIActions.RoomRoaming, 2f, 0f)
				};
				break;
			}
		}

		// Built from the head's duration whatever its end type; InitializeCurrentAction rebuilds
		// it only for Duration actions.
		m_actionTimer = new LazyMagic.LazyClasses.Timer (GetCurrentActionInfo.duration);

		InitializeCurrentAction ();
	}

	//==============================================
	// Global Functions

	public void SetLuredPosition (Vector3 newPosition)
	{
		// Snaps the lure onto the nav-mesh and replaces the decision path with the lure path,
		// dropping whatever states were queued.
		LuredPosition = ZALRIVAN.AI.NavMeshAIHelper.GrabNearestPosition (newPosition);
		QueuedStates = new List<ChicaState> (LuredDecisionPath.ElementAt (UnityEngine.Random.Range(0, LuredDecisionPath.Count)));
		SetState (QueuedStates [0], false);
	}

	public void SearchAtPlayerPosition ()
	{
		// Overwrites the action queue without changing state: go to the player's room, then to the
		// hiding spot nearest Oswald, search and check it, return to the patrol target, advance
		// it, and LoopState starts the current state over.
		TargetRoom = SingletonMB<LocationManager>.Instance.CurrentRoomName;
		m_targetPosition = ZALRIVAN.AI.NavMeshAIHelper.GrabNearestPosition (GameManager.Instance.Oswald.Position);
		m_queuedActions = new List<AIActionInfo> ()
		{
			new (ZALRIVAN.AI.AIActions.GoToPlayerRoom, ZALRIVAN.AIActionEndType.EndOfAction, GetDetectRange (ChicaState.Patrolling)),
			new (ZALRIVAN.AI.AIActions.GoToOswaldHidingSpot, ZALRIVAN.AIActionEndType.EndOfAction, GetDetectRange (ChicaState.Patrolling)),
			new (ZALRIVAN.AI.AIActions.SearchHidingSpot, ZALRIVAN.AIActionEndType.EndOfAnimation, GetDetectRange (ChicaState.Patrolling)),
			new (ZALRIVAN.AI.AIActions.SearchHidingSpotDone, ZALRIVAN.AIActionEndType.EndOfAction, GetDetectRange (ChicaState.Patrolling)),
			new (ZALRIVAN.AI.AIActions.GoToTargetRoom, ZALRIVAN.AIActionEndType.EndOfAction, GetDetectRange (ChicaState.Patrolling)),
			new (ZALRIVAN.AI.AIActions.PatrolRoomDoneNoDecision, ZALRIVAN.AIActionEndType.EndOfAction, GetDetectRange (ChicaState.Patrolling)),
			new (ZALRIVAN.AI.AIActions.LoopState, ZALRIVAN.AIActionEndType.EndOfAction, GetDetectRange (ChicaState.Patrolling))
		};
		InitializeCurrentAction ();
	}

	public void RemoveFirstAction ()
	{
		// Expects a non-empty queue, since RemoveAt(0) on an empty list throws; the new head is
		// initialized only if one remains.
		m_queuedActions.RemoveAt (0);
		if (HasQueuedAction)
			InitializeCurrentAction ();
	}

	public void ClearActions ()
	{
		m_queuedActions.Clear ();
	}

	public void RemoveFirstIfIdle ()
	{
		// Drops the head only when it is a plain Idle action.
		if (m_queuedActions.Count > 0)
		{
			if (m_queuedActions [0].actions == ZALRIVAN.AI.AIActions.Idle)
				RemoveFirstAction ();
		}
	}

	public void AddPriorityAction (ZALRIVAN.AIActionInfo insertedAction, bool init = true)
	{
		// Pushes work ahead of the current action; the interrupted action stays queued and is
		// initialized again when it returns to the head.
		m_queuedActions.Insert (0, insertedAction);

		if (init)
		{
			InitializeCurrentAction ();
		}
	}

	public void AddPriorityAction (ZALRIVAN.AIActionInfo[] insertedActions, bool init = true)
	{
		m_queuedActions.InsertRange (0, insertedActions);

		if (init)
		{
			InitializeCurrentAction ();
		}
	}
	
	private void UpdateFlags ()
	{
		// Copies this controller's room into the static Chica.CurrentRoom, which
		// GetCurrentRoomEntranceDoor compares with Oswald's, and sets m_sameRoom; an empty room
		// never counts as shared.
		if (global::Chica.CurrentRoom != m_currentRoom)
		{
			global::Chica.CurrentRoom = m_currentRoom;
		}

		m_sameRoom = !string.IsNullOrEmpty (global::Chica.CurrentRoom) && global::Chica.CurrentRoom.Equals (Oswald.CurrentRoom);

		//cleanup conditions
		if (!m_useDoor && currentDoor.doorUsed != null)
		{
			// Door info is cleared only once m_useDoor is off and neither door-walk action remains
			// queued, so a half-finished sequence keeps its door.
			if (!ContainsAction (ZALRIVAN.AI.AIActions.UseDoor) && !ContainsAction (ZALRIVAN.AI.AIActions.TryingToUseDoor))
			{
				currentDoor.doorUsed = null;
				currentDoor.hasExternalAnimation = false;
				currentDoor.isEntering = false;
			}
		}
	}

	private void ProcessPassiveNoise ()
	{
		// Invisible Chica plays no loop. Otherwise idle plays for Idling, lured for Lured, and
		// movement for every other state; a loop starts, and the other two are stopped, only when
		// that sound isn't already active.
		if (!m_isVisible)
		{
			GameManager.Instance.ChicaController.GetChica.passiveIdleSFX.DestroyActiveSound ();
			GameManager.Instance.ChicaController.GetChica.passiveLuredSFX.DestroyActiveSound ();
			GameManager.Instance.ChicaController.GetChica.passiveMoveSFX.DestroyActiveSound ();
			return;
		}

		switch (m_currentState)
		{
			case AnimatronicState.Idling:
			{
				if (!GameManager.Instance.ChicaController.GetChica.passiveIdleSFX.HasActiveSound ())
				{
					GameManager.Instance.ChicaController.GetChica.passiveIdleSFX.PlayLoop ();
					GameManager.Instance.ChicaController.GetChica.passiveLuredSFX.DestroyActiveSound ();
					GameManager.Instance.ChicaController.GetChica.passiveMoveSFX.DestroyActiveSound ();
				}
				break;
			}
			case AnimatronicState.Lured:
			{
				if (!GameManager.Instance.ChicaController.GetChica.passiveLuredSFX.HasActiveSound ())
				{
					GameManager.Instance.ChicaController.GetChica.passiveIdleSFX.DestroyActiveSound ();
					GameManager.Instance.ChicaController.GetChica.passiveLuredSFX.PlayLoop ();
					GameManager.Instance.ChicaController.GetChica.passiveMoveSFX.DestroyActiveSound ();
				}
				break;
			}
			default:
			{
				if (!GameManager.Instance.ChicaController.GetChica.passiveMoveSFX.HasActiveSound ())
				{
					GameManager.Instance.ChicaController.GetChica.passiveIdleSFX.DestroyActiveSound ();
					GameManager.Instance.ChicaController.GetChica.passiveLuredSFX.DestroyActiveSound ();
					GameManager.Instance.ChicaController.GetChica.passiveMoveSFX.PlayLoop ();
				}
				break;
			}
		}
	}
	

	private void SetScreamIfValid ()
	{
		// Lured and FoodSatisfied never scream. The cooldown is created already expired so the
		// first check can pass. A scream needs the cooldown expired, Oswald not hiding, the same
		// room, and a distance below DetectionRange × darkness × difficulty ÷ 2: with a range of 1
		// in a dark room and a difficulty factor of 1 that is 1 × 1.25 × 1 ÷ 2 = 0.625.
		if (IsLuredMode || IsSatisfiedMode)
			return;

		if (m_screamCooldown == null)
		{
			m_screamCooldown = new Timer (10f);
			m_screamCooldown.Expire ();
		}
		// Run is called before the check on every pass, including passes that don't scream.
		m_screamCooldown.Run ();
		if (m_screamCooldown.isExpired
			&& !GameManager.Instance.Oswald.IsHiding
		    && m_sameRoom
			&& Vector3.Distance (GetChica.Position, GameManager.Instance.Oswald.Position) < DetectionRange
			* GetDarknessMultiplier (m_darknessRadiusMultiplier) * GetDifficultyDetectRange () / 2f)
		{
			// A scream in the middle of a door crossing aborts it: the fade stops, the door
			// closes, opacity is restored, the queue is emptied, and Chica faces west or east
			// toward Oswald by the sign of the x difference.
			if (m_atDoor)
			{
				if (_fadeout != null)
				{
					StopCoroutine (_fadeout);
					_fadeout = null;
				}

				CloseDoor ();
				GetChica.GetCustomAnimator.GetSpriteRenderer.color = new Color (1f, 1f, 1f, 1f);
				ClearActions ();
				GetChica.Stop ();
				GetChica.SetFacingDirection (GameManager.Instance.Oswald.Position.x - GetChica.transform.position.x < 0f ? "W" : "E");

				if (CurrentRoom != TargetRoom && GetChica.GetCustomAnimator.GetSpriteRenderer.color.a <= 0.75f)
				{
					foreach (InteractableDoor item in SingletonMB<LocationManager>.Instance.CurrentRoom.InteractableDoors)
					{
						if (item.GetDoorTargetRoomName () == TargetRoom)
						{
							GetChica.NavigationAgent.Warp (_doorStartPos);
							break;
						}
					}
				}
			}

			// Screaming's list in LoadPredefinedActionsByState starts with CreateNoise; the
			// heartbeat rises by 0.1 and a ChicaNoise event is recorded in the save.
			OnChicaScream?.Invoke ();
			m_seen?.PlayAudio ();
			SetState (ChicaState.Screaming);
			m_screamCooldown.Reset ();
			GameManager.Instance.Oswald.Heartbeat += 0.1f;
			GameSave.Current.EventsCompleted.Add ("ChicaNoise");
			Debug.Log ("Chica Alert");
		}
	}

	private void SetVisiblity ()
	{
		// The sprite shows in two cases: frame 36 of the vertical door walk while on an off-mesh
		// link, or Chica in the room the player sees, not using an externally animated door, and
		// not idling at a door she is using in the player's room. The result is cached in
		// m_isVisible for the sound and door code.
		bool isEnteringDoor = GetChica.GetCustomAnimator.Action == "openingdoor_walkvertical" &&
		                      GetChica.GetCustomAnimator.Frame == 36;
		bool isSameRoomAtDoorLocked = IsSameRoom && m_useDoor && IsAtDoor && GetChica.GetCustomAnimator.Action == "idle_static";
		bool isOffMeshLink = GetChica.NavigationAgent.isOnOffMeshLink;
		bool isVisibleToPlayer = m_currentRoom != string.Empty && SingletonMB<LocationManager>.Instance && SingletonMB<LocationManager>.Instance.VisibleRoomName == m_currentRoom &&
		                         (currentDoor.doorUsed == null || currentDoor.doorUsed != null && !currentDoor.hasExternalAnimation);
		
		if (isOffMeshLink && isEnteringDoor || isVisibleToPlayer && !isSameRoomAtDoorLocked)
		{
			GetChica.GetSpriteRenderer.enabled = m_isVisible = true;
		}
		else
		{
			GetChica.GetSpriteRenderer.enabled = m_isVisible = false;
		}
	}
	
	private bool IsChicaFacingOswald () 
	{
		// Compares only the x signs of the direction to Oswald and of the facing vector; a zero on
		// either side returns false.
		Vector3 direction = (GameManager.Instance.Oswald.Position - GetChica.Position).normalized;
		Vector2Int directionVector = new AbsoluteDirection (GetChica.FacingDirection).GetVector;
		if ((direction.x > 0 && directionVector.x > 0) || (direction.x < 0 && directionVector.x < 0))
		{
			// Chica and Oswald are on the same side
			// Chica is facing Oswald
			return true;
		}

		return false;
	}

	private void ResetMaskInteraction ()
	{
		GetChica.GetCustomAnimator.GetSpriteRenderer.maskInteraction = SpriteMaskInteraction.None;
	}

	public void PauseForDialogue()
	{
		// While a text box is open and Chica isn't in Oswald's room, a Custom-ended
		// IdleWaitDialogue is pushed in front; neither the default branch nor the duration timer
		// in Update advances it. Once the box closes, unless the tracked objective is PLAYER_HIDE,
		// the wait is removed along with a following knob turn and door attempt, the entrance door
		// closes, and the fade is stopped with opacity restored.
		if (!IsSameRoom && SingletonMB<TextBox>.Instance && SingletonMB<TextBox>.Instance.IsInView &&
		    !IsCurrentAction(ZALRIVAN.AI.AIActions.IdleWaitDialogue) && !IsCurrentAction(ZALRIVAN.AI.AIActions.CreateNoise))
		{

			AddPriorityAction(new AIActionInfo(ZALRIVAN.AI.AIActions.IdleWaitDialogue, ZALRIVAN.AIActionEndType.Custom, 4));
		}
		else if (IsCurrentAction(ZALRIVAN.AI.AIActions.IdleWaitDialogue) && SingletonMB<TextBox>.Instance)
		{

			if (!SingletonMB<TextBox>.Instance.IsInView)
			{
				Quest quest = QuestManager.TrackingQuest;
				if (!(quest != null && quest.TryGetCurrentObjective (out Quest.Objective objective) &&
				      objective.Identifier == "PLAYER_HIDE"))
				{
					RemoveFirstAction();
				
				
					if (IsCurrentAction(ZALRIVAN.AI.AIActions.IsTurningKnob))
						RemoveFirstAction();

					if (IsCurrentAction(ZALRIVAN.AI.AIActions.TryingToUseDoor))
						RemoveFirstAction();
				
					GetCurrentRoomEntranceDoor()?.CloseDoor();
					if (_fadeout != null)
					{
						StopCoroutine(_fadeout);
					}

					GetChica.GetSpriteRenderer.color = new Color(1f, 1f, 1f, 1f);
				}
			}
		}
	}

	public override void InitializeCurrentAction ()
	{
		// Sets up the head of the queue: animation names, a stop of current movement, and the
		// target room and position that Update then walks toward. AllowedToUseDoor is reset first
		// and only movement and door actions turn it back on, which gates door detection in
		// FixedUpdate. Duration actions get a fresh timer at the end; cases that return early skip
		// that step.
		GetChica.hasPlayedVO (false);
		AllowedToUseDoor = false;
		switch (GetCurrentAction)
		{

			case ZALRIVAN.AI.AIActions.Idle :
			{
				GetChica.StopAnimName = GetChica.IdleAnimName;
				GetChica.MoveAnimName = GetChica.WalkAnimName;
				GetChica.Stop ();
				GetChica.StopNavMesh ();
				break;
			}
			case ZALRIVAN.AI.AIActions.IdleWaitDialogue :
			{
				GetChica.StopAnimName = GetChica.IdleAnimName;
				GetChica.MoveAnimName = GetChica.WalkAnimName;
				GetChica.Stop ();
				GetChica.StopNavMesh ();
				break;
			}
			case ZALRIVAN.AI.AIActions.IdleScream :
			{
				GetChica.StopAnimName = GetChica.IdleAnimName;
				GetChica.MoveAnimName = GetChica.WalkAnimName;
				GetChica.screamSFX?.Play ();
				GetChica.Stop ();
				GetChica.StopNavMesh ();
				break;
			}
			case ZALRIVAN.AI.AIActions.IdleLaugh :
			{
				GetChica.StopAnimName = GetChica.IdleAnimName;
				GetChica.MoveAnimName = GetChica.WalkAnimName;
				GetChica.laughSFX?.Play ();
				GetChica.Stop ();
				GetChica.StopNavMesh ();
				break;
			}
			case ZALRIVAN.AI.AIActions.IdleLaughChance :
			{
				GetChica.StopAnimName = GetChica.IdleAnimName;
				GetChica.MoveAnimName = GetChica.WalkAnimName;
				// Range(0f, 1f) works on floats, so this is a 10% laugh chance.
				if (UnityEngine.Random.Range(0f, 1f) < 0.1f)
					GetChica.laughSFX?.Play ();
				GetChica.Stop ();
				GetChica.StopNavMesh ();
				break;
			}
			case ZALRIVAN.AI.AIActions.IdleBusy :
			{
				GetChica.StopAnimName = GetChica.IdleAnimName;
				GetChica.MoveAnimName = GetChica.WalkAnimName;
				GetChica.searchSFX?.Play ();
				GetChica.Stop ();
				GetChica.StopNavMesh ();
				break;
			}
			case ZALRIVAN.AI.AIActions.IdleLookAround:
			case ZALRIVAN.AI.AIActions.IdleBlind:
			{
				GetChica.StopAnimName = GetChica.IdleAnimName;
				GetChica.MoveAnimName = GetChica.WalkAnimName;
				GetChica.Stop ();
				GetChica.StopNavMesh ();
				break;
			}
			case ZALRIVAN.AI.AIActions.GoToPlayerProximity :
			{
				AllowedToUseDoor = true;
				GetChica.StopAnimName = GetChica.IdleAnimName;
				GetChica.MoveAnimName = GetChica.WalkAnimName;
				GetChica.Stop ();
				GetChica.StopNavMesh ();
				// Picks a random point within 1 of Oswald; the out parameter overwrites
				// m_targetPosition.
				GetChica.TryGetRandomPosition (GameManager.Instance.Oswald.Position, 1f, out m_targetPosition);
				break;
			}
			case ZALRIVAN.AI.AIActions.GoToPlayer :
			{
				AllowedToUseDoor = true;
				GetChica.StopAnimName = GetChica.IdleAnimName;
				GetChica.MoveAnimName = GetChica.WalkAnimName;
				GetChica.Stop ();
				GetChica.StopNavMesh ();
				break;
			}
			case ZALRIVAN.AI.AIActions.GoToPlayerSlow :
			{
				AllowedToUseDoor = true;
				GetChica.StopAnimName = GetChica.IdleAnimName;
				GetChica.MoveAnimName = GetChica.WalkAnimName;
				GetChica.Stop ();
				GetChica.StopNavMesh ();
				break;
			}
			case ZALRIVAN.AI.AIActions.GoToTargetRoomBlind:
			case ZALRIVAN.AI.AIActions.GoToPlayerRoom :
			{
				AllowedToUseDoor = true;
				GetChica.StopAnimName = GetChica.IdleAnimName;
				GetChica.MoveAnimName = GetChica.WalkAnimName;
				GetChica.Stop ();
				GetChica.StopNavMesh ();
				// Both actions target the player's current room and its stored nav position.
				TargetRoom = SingletonMB<LocationManager>.Instance.CurrentRoomName;
				NavMeshLocations.TryGetPositionOfRoom (TargetRoom, out m_targetPosition);
				break;
			}
			case ZALRIVAN.AI.AIActions.GoToTargetRoom :
			{
				AllowedToUseDoor = true;
				GetChica.StopAnimName = GetChica.IdleAnimName;
				GetChica.MoveAnimName = GetChica.WalkAnimName;
				GetChica.Stop ();
				GetChica.StopNavMesh ();
				TargetRoom = m_generatedPatrolPath.TargetRoomName;
				m_targetPosition = m_generatedPatrolPath.TargetRoomPosition;
				break;
			}
			case ZALRIVAN.AI.AIActions.GoToOswaldHidingSpot :
			{
				AllowedToUseDoor = true;
				GetChica.StopAnimName = GetChica.IdleSearchAnimName;
				GetChica.MoveAnimName = GetChica.WalkAnimName;
				GetChica.Stop ();
				GetChica.StopNavMesh ();
				// An empty player room defers the lookup until LocationManager names one; until
				// then Update walks toward the previous m_targetPosition.
				if (SingletonMB<LocationManager>.Instance.CurrentRoomName != string.Empty)
				{
					TargetRoom = SingletonMB<LocationManager>.Instance.CurrentRoomName;
					// A spot is taken only while fewer than 2 have been searched; otherwise, or
					// when none is found, Chica targets her own position and arrives at once.
					// Example: after two tables in Dining Area Past the count is 2, so the third
					// lookup falls to the else branch.
					if (NavMeshLocations.TryChicaGetNearestHidingSpotLocationsByOrigin (TargetRoom, out SaveChicaSearchTag saveTag, m_activeSearchTag, GameManager.Instance.Oswald.Position) &&
					    m_tablesChecked < 2)
					{
						m_activeSearchTag = saveTag;
						// The target is the tag's position plus its offset, snapped to the
						// nav-mesh.
						m_targetPosition = ZALRIVAN.AI.NavMeshAIHelper.GrabNearestPosition (m_activeSearchTag.Position + m_activeSearchTag.Offset);
						if (CurrentRoom == "Dining Area Past")
						{
							m_tablesChecked++;
						}
					}
					else
					{
						Log.Warning ("Cannot find the current room " + TargetRoom);
						m_targetPosition = GetChica.Position;
					}
				}
				else
				{
					this.InvokeDelayed (new WaitUntil (() => SingletonMB<LocationManager>.Instance.CurrentRoomName != string.Empty), () =>
					{
						TargetRoom = SingletonMB<LocationManager>.Instance.CurrentRoomName;
						if (NavMeshLocations.TryChicaGetNearestHidingSpotLocationsByOrigin (TargetRoom, out SaveChicaSearchTag saveTag, m_activeSearchTag, GameManager.Instance.Oswald.Position))
						{
							m_activeSearchTag = saveTag;
							m_targetPosition = ZALRIVAN.AI.NavMeshAIHelper.GrabNearestPosition (m_activeSearchTag.Position + m_activeSearchTag.Offset);
						}
						else
						{
							Log.Warning ("Cannot find the current room " + TargetRoom);
							m_targetPosition = GetChica.Position;
						}
					});
				}
				break;
			}
			case ZALRIVAN.AI.AIActions.GoToNearHidingSpot :
			{
				AllowedToUseDoor = true;
				GetChica.StopAnimName = GetChica.IdleSearchAnimName;
				GetChica.MoveAnimName = GetChica.WalkAnimName;
				GetChica.Stop ();
				GetChica.StopNavMesh ();
				if (CurrentRoom != string.Empty)
				{
					TargetRoom = m_currentRoom;
					// A random spot in Chica's own room, passing the last tag to the lookup, with
					// the same limit of 2.
					if (NavMeshLocations.TryChicaGetRandomHidingSpotLocations (CurrentRoom, out SaveChicaSearchTag saveTag, m_activeSearchTag) && m_tablesChecked < 2)
					{
						m_activeSearchTag = saveTag;
						m_targetPosition = ZALRIVAN.AI.NavMeshAIHelper.GrabNearestPosition (m_activeSearchTag.Position + m_activeSearchTag.Offset);

						if (CurrentRoom == "Dining Area Past")
						{
							m_tablesChecked++;
						}
					}
					else
					{
						Log.Warning ("Cannot find the current room " + CurrentRoom);
						m_targetPosition = GetChica.Position;
					}
				}
				else
				{
					this.InvokeDelayed (new WaitUntil (() => CurrentRoom != string.Empty), () =>
					{
						TargetRoom = m_currentRoom;
						if (NavMeshLocations.TryChicaGetRandomHidingSpotLocations (CurrentRoom, out SaveChicaSearchTag saveTag, m_activeSearchTag) && m_tablesChecked < 2)
						{
							m_activeSearchTag = saveTag;
							m_targetPosition = ZALRIVAN.AI.NavMeshAIHelper.GrabNearestPosition (m_activeSearchTag.Position + m_activeSearchTag.Offset);

							if (CurrentRoom == "Dining Area Past")
							{
								m_tablesChecked++;
							}
						}
						else
						{
							Log.Warning ("Cannot find the current room " + CurrentRoom);
							m_targetPosition = GetChica.Position;
						}
					});
				}
				break;
			}
			case ZALRIVAN.AI.AIActions.IdleSearching :
			{
				AllowedToUseDoor = true;
				GetChica.StopAnimName = GetChica.IdleSearchAnimName;
				GetChica.MoveAnimName = GetChica.WalkAnimName;
				GetChica.Stop ();
				GetChica.StopNavMesh ();
				// After half a second, if this action is still current and Oswald hides in a spot
				// within 0.5 of the search target, Chica screams without the SetScreamIfValid
				// checks.
				this.InvokeDelayed (.5f, () =>
				{
					if (HasQueuedAction && GetCurrentAction == ZALRIVAN.AI.AIActions.IdleSearching 
					                                    && GameManager.Instance.Oswald.IsHidden && GameManager.Instance.Oswald.HidingSpot != null 
					                                    && Vector3.Distance (m_targetPosition, GameManager.Instance.Oswald.HidingSpot.Position) < 0.5f)
					{
						m_seen?.PlayAudio();
						SetState (ChicaState.Screaming);
						m_screamCooldown.Reset ();
						GameManager.Instance.Oswald.Heartbeat += 0.1f;
					}
				});
				break;
			}
			case ZALRIVAN.AI.AIActions.PatrolRoomDoneNoDecision :
			{
				GetChica.StopAnimName = GetChica.IdleAnimName;
				GetChica.MoveAnimName = GetChica.WalkAnimName;
				GetChica.Stop ();
				GetChica.StopNavMesh ();

				// Advances to the next room without a post-patrol decision; the GoToTargetRoom
				// that follows in the patrol list walks there.
				m_generatedPatrolPath.TrySetTargetToNextRoom ();
				TargetRoom = m_generatedPatrolPath.TargetRoomName;
				m_targetPosition = m_generatedPatrolPath.TargetRoomPosition;
				break;
			}
			case ZALRIVAN.AI.AIActions.PatrolRoomDone :
			{
				GetChica.StopAnimName = GetChica.IdleAnimName;
				GetChica.MoveAnimName = GetChica.WalkAnimName;
				GetChica.Stop ();
				GetChica.StopNavMesh ();
				// IdealAction chooses what follows; the shuffle, blind, hold and busy cases
				// re-enter Idling with a preset list ending in PatrolRoomDone, so the decision
				// runs again after the stay.
				switch (m_generatedPatrolPath.IdealAction)
				{
					case ZALRIVAN.AIPostPatrolDecision.KeepPatrolling :
					{
						AIPostPatrolDecision_KeepPatrolling (false);
						return;
					}
					case ZALRIVAN.AIPostPatrolDecision.KeepPatrollingBlind :
					{
						AIPostPatrolDecision_KeepPatrolling (true);
						return;
					}
					case ZALRIVAN.AIPostPatrolDecision.Idle :
					{
						SetState (ChicaState.Idling);
						return;
					}
					case ZALRIVAN.AIPostPatrolDecision.IdleShuffle :
					{
						// The stay lasts 5 plus the difficulty room-stay factor.
						SetState (ChicaState.Idling, false, new ZALRIVAN.AIActionInfo []
						{
							AIActionHelper.GetEndOfAction (ZALRIVAN.AI.AIActions.RoomRoaming, 4f),
							AIActionHelper.GetDuration (ZALRIVAN.AI.AIActions.IdleLookAround, 5 + GetDifficultyRoomStayTime (), 4f),
							AIActionHelper.GetEndOfAction (ZALRIVAN.AI.AIActions.PatrolRoomDone, 4f)
						});
						break;
					}
					case ZALRIVAN.AIPostPatrolDecision.IdleShuffleBlind :
					{
						SetState (ChicaState.Idling, false, new ZALRIVAN.AIActionInfo []
						{
							AIActionHelper.GetEndOfAction (ZALRIVAN.AI.AIActions.RoomRoamingBlind, 0f),
							AIActionHelper.GetDuration (ZALRIVAN.AI.AIActions.IdleBlind, 5 + GetDifficultyRoomStayTime (), 0f),
							AIActionHelper.GetEndOfAction (ZALRIVAN.AI.AIActions.PatrolRoomDone, 0f)
						});
						break;
					}
					case ZALRIVAN.AIPostPatrolDecision.IdleHoldStill :
					{
						SetState (ChicaState.Idling, false, new ZALRIVAN.AIActionInfo []
						{
							AIActionHelper.GetDuration (ZALRIVAN.AI.AIActions.Idle, 5 + GetDifficultyRoomStayTime (), 4f),
							AIActionHelper.GetEndOfAction (ZALRIVAN.AI.AIActions.PatrolRoomDone, 4f)
						});
						break;
					}
					case ZALRIVAN.AIPostPatrolDecision.HoldBusy :
					{
						TargetRoom = m_generatedPatrolPath.TargetRoomName;

						m_targetPosition = m_generatedPatrolPath.TargetRoomPosition;
						// Already within 0.05 of the busy spot skips the walk; otherwise
						// GoToTargetRoom is put first.
						if (Vector3.Distance (GetChica.Position, m_targetPosition) <= 0.05f)
						{
							SetState (ChicaState.Idling, false, new ZALRIVAN.AIActionInfo []
							{
								AIActionHelper.GetDuration (ZALRIVAN.AI.AIActions.IdleBusy, 5 + GetDifficultyRoomStayTime (), 0f),
								AIActionHelper.GetEndOfAction (ZALRIVAN.AI.AIActions.PatrolRoomDone, 0f)
							});
							return;
						}
						SetState (ChicaState.Idling, false, new ZALRIVAN.AIActionInfo []
						{
							AIActionHelper.GetEndOfAction (ZALRIVAN.AI.AIActions.GoToTargetRoom, 4f),
							AIActionHelper.GetDuration (ZALRIVAN.AI.AIActions.IdleBusy, 5 + GetDifficultyRoomStayTime (), 0f),
							AIActionHelper.GetEndOfAction (ZALRIVAN.AI.AIActions.PatrolRoomDone, 0f)
						});
						
						return;
					}
				}
				break;
			}
			case ZALRIVAN.AI.AIActions.GoToNoise :
			{
				AllowedToUseDoor = true;
				GetChica.StopAnimName = GetChica.IdleAnimName;
				GetChica.MoveAnimName = GetChica.WalkAnimName;
				GetChica.Stop ();
				GetChica.StopNavMesh ();

				m_targetPosition = NoiseSystem.NoisePosition;
				break;
			}
			case ZALRIVAN.AI.AIActions.CreateNoise :
			{
				GetChica.StopAnimName = GetChica.GlitchingAnimName;
				GetChica.MoveAnimName = GetChica.WalkAnimName;
				GetChica.Stop ();
				GetChica.StopNavMesh ();

				// Loudness is 100 scaled by the difficulty noise factor and clamped to 0–100: a
				// factor of 0.85 gives 85.
				SingletonMB<NoiseSystem>.Instance?.AddNoise (Mathf.Clamp(100f * GetDifficultyNoiseMultiplier (), 0f, 100f), GetChica.Position, m_currentRoom);
				GetChica.chicaGlitchSFX?.PlayAudio ();
				break;
			}
			case ZALRIVAN.AI.AIActions.RoomRoaming:
			case ZALRIVAN.AI.AIActions.RoomRoamingBlind:
			{
				GetChica.StopAnimName = GetChica.IdleAnimName;
				GetChica.MoveAnimName = GetChica.PatrolAnimName;

				GetChica.PlayVO (GetDistanceToPlayer ());
				GetChica.Stop ();
				GetChica.StopNavMesh ();
				// The roam target is chosen once the current room is known: the room's stored
				// point, then a random point within 1.5 of it. Until then TargetRoom keeps its old
				// value, and Update moves a roam only while TargetRoom is non-empty.
				this.InvokeDelayed (new WaitUntil (() => CurrentRoom != string.Empty), () =>
				{
					TargetRoom = m_currentRoom;
					NavMeshLocations.TryGetPositionOfRoom (CurrentRoom, out m_targetPosition);
					GetChica.TryGetRandomPosition (m_targetPosition, 1.5f, out m_targetPosition);
				});
				break;
			}
			case ZALRIVAN.AI.AIActions.IsWalkingToDoorknob:
			{
				AllowedToUseDoor = true;
				GetChica.StopAnimName = GetChica.IdleAnimName;
				GetChica.MoveAnimName = GetChica.WalkAnimName;
				GetChica.Stop ();
				GetChica.StopNavMesh ();
				
				// Stays put unless the entrance door exists and Chica shares Oswald's room, in
				// which case she walks to the door's opening-animation start.
				m_targetPosition = GetChica.Position;
				
				if (GetCurrentRoomEntranceDoor () && m_sameRoom)
				{
					m_targetPosition = ZALRIVAN.AI.NavMeshAIHelper.GrabNearestPosition (GetCurrentRoomEntranceDoor ().DoorOpenAnimStartPosition.position);
				}
				break;
			}
			case ZALRIVAN.AI.AIActions.IsTurningKnob:
			{
				AllowedToUseDoor = true;
				var currentRoomEntranceDoor = GetCurrentRoomEntranceDoor ();
				// N and SE doors use the vertical opening animation, facing north or south; all
				// others use the horizontal one, facing east or west for E and W.
				if (currentRoomEntranceDoor?.enterAnimFacing == InteractableDoor.EnterAnimFacing.N || 
				    currentRoomEntranceDoor?.enterAnimFacing == InteractableDoor.EnterAnimFacing.SE)
				{
					var eaf = currentRoomEntranceDoor?.enterAnimFacing;
					if (eaf != null) switch ((InteractableDoor.EnterAnimFacing)eaf)
					{
						case InteractableDoor.EnterAnimFacing.N:
							GetChica.FacingDirection = AbsoluteDirectionEnum.North;
							break;
						case InteractableDoor.EnterAnimFacing.SE:
							GetChica.FacingDirection = AbsoluteDirectionEnum.South;
							break;
					}

					GetChica.StopAnimName = GetChica.OpenDoorVerticalAnimName;

				}
				else
				{
					GetChica.StopAnimName = GetChica.OpenDoorHorizontalAnimName;
					var E = currentRoomEntranceDoor?.enterAnimFacing;
					if (E != null) switch ((InteractableDoor.EnterAnimFacing)E)
					{
						case InteractableDoor.EnterAnimFacing.E:
							GetChica.FacingDirection = AbsoluteDirectionEnum.East;
							break;
						case InteractableDoor.EnterAnimFacing.W:
							GetChica.FacingDirection = AbsoluteDirectionEnum.West;
							break;
					}
				}
				
				GetChica.MoveAnimName = GetChica.WalkAnimName;
				GetChica.Stop ();
				GetChica.StopNavMesh ();

				// The coroutine opens the door and starts the fade after knobDelay, but only if
				// the knob turn is still the current action by then.
				StartCoroutine (OpenDoorWithKnobDelay());

				break;
			}
			case ZALRIVAN.AI.AIActions.TryingToUseDoor:
			{
				AllowedToUseDoor = true;
				var currentRoomEntranceDoor = GetCurrentRoomEntranceDoor ();

				if (currentRoomEntranceDoor?.enterAnimFacing == InteractableDoor.EnterAnimFacing.N)
				{
					
					GetChica.MoveAnimName = GetChica.OpenDoorWalkVerticalAnimName;
					GetChica.StopAnimName = GetChica.OpenDoorWalkVerticalAnimName;
					
				}
				else
				{
					GetChica.MoveAnimName = GetChica.OpenDoorWalkHorizontalAnimName;
					GetChica.StopAnimName = GetChica.OpenDoorWalkHorizontalAnimName;
					
					var E = currentRoomEntranceDoor?.enterAnimFacing;
					if (E != null) switch ((InteractableDoor.EnterAnimFacing)E)
					{
						case InteractableDoor.EnterAnimFacing.E:
							GetChica.FacingDirection = AbsoluteDirectionEnum.East;
							break;
						case InteractableDoor.EnterAnimFacing.W:
							GetChica.FacingDirection = AbsoluteDirectionEnum.West;
							break;
					}
				}
				GetChica.Stop ();
				GetChica.StopNavMesh ();
				m_targetPosition = GetChica.Position;
				if (GetCurrentRoomEntranceDoor ())
				{
					// The target is the current position plus the facing's unit step times 0.7; an
					// SE door maps to zero and keeps the target in place.
					m_targetPosition += GetDirectionFromEnterAnimFacing (GetCurrentRoomEntranceDoor ().enterAnimFacing) * m_doorTravelDistanceMultiplier;
				}
				break;
			}
			case ZALRIVAN.AI.AIActions.UseDoor:
			{
				AllowedToUseDoor = true;
				
				if (GetCurrentRoomEntranceDoor()?.enterAnimFacing == InteractableDoor.EnterAnimFacing.N)
				{
					GetChica.MoveAnimName = GetChica.OpenDoorWalkVerticalAnimName;
					GetChica.StopAnimName = GetChica.OpenDoorWalkVerticalAnimName;
				}
				else
				{
					GetChica.MoveAnimName = GetChica.OpenDoorWalkHorizontalAnimName;
					GetChica.StopAnimName = GetChica.OpenDoorWalkHorizontalAnimName;
				}
				GetChica.Stop ();
				GetChica.StopNavMesh ();
				break;
			}
			case ZALRIVAN.AI.AIActions.GoPatrolling :
			{
				AllowedToUseDoor = true;
				GetChica.StopAnimName = GetChica.IdleAnimName;
				GetChica.MoveAnimName = GetChica.WalkAnimName;
				GetChica.Stop ();
				GetChica.StopNavMesh ();
				// NewDecisionPath sets a new state, and the return skips the timer reset at the
				// end.
				NewDecisionPath (DefaultDecisionPath.ElementAt (UnityEngine.Random.Range(0, DefaultDecisionPath.Count)));
				return;
			}
			case ZALRIVAN.AI.AIActions.LoopState :
			{
				AllowedToUseDoor = true;
				GetChica.StopAnimName = GetChica.IdleAnimName;
				GetChica.MoveAnimName = GetChica.WalkAnimName;
				GetChica.Stop ();
				GetChica.StopNavMesh ();
				// Calls the base SetState with the current state, not strict, to start the state
				// over.
				base.SetState (m_currentState, false);
				return;
			}

			case ZALRIVAN.AI.AIActions.GotoLureItem :
			{
				AllowedToUseDoor = true;
				GetChica.StopAnimName = GetChica.IdleSearchAnimName;
				GetChica.MoveAnimName = GetChica.WalkAnimName;
				GetChica.Stop ();
				GetChica.StopNavMesh ();
				TargetRoom = CurrentRoom;
				m_targetPosition = LuredPosition.HasValue ? LuredPosition.Value : GetChica.Position;
				break;
			}

			case ZALRIVAN.AI.AIActions.GrabLureItem :
			{
				AllowedToUseDoor = true;
				GetChica.StopAnimName = GetChica.IdleSearchAnimName;
				GetChica.MoveAnimName = GetChica.IdleSearchAnimName;
				GetChica.Stop ();
				GetChica.StopNavMesh ();
				TargetRoom = CurrentRoom;
				m_targetPosition = (LuredPosition != null) ? LuredPosition.Value : GetChica.Position;
				break;
			}

			case ZALRIVAN.AI.AIActions.SearchHidingSpot :
			{
				AllowedToUseDoor = true;
				// The search is cancelled, with the search animations left unset, when Purple
				// Bonnie stands within 0.5 of the tag.
				if (m_activeSearchTag != null && SingletonMB<PurpleBonnieController>.Instance && Vector3.Distance (m_activeSearchTag.Position, SingletonMB<PurpleBonnieController>.Instance.PurpleBonnie.Position) <= 0.5f)
				{
					Debug.Log ("Cancelled Search, Purple Bonnie is here");
				}
				else
				{
					GetChica.StopAnimName = GetChica.IdleSearchAnimName;
					GetChica.MoveAnimName = GetChica.IdleSearchAnimName;
					if (m_activeSearchTag != null && m_activeSearchTag.SearchDirection != string.Empty)
					{
						GetChica.SetFacingDirection (m_activeSearchTag.SearchDirection);
					}
				}
				GetChica.Stop ();
				GetChica.StopNavMesh ();
				break;
			}
			case ZALRIVAN.AI.AIActions.SearchHidingSpotDone :
			{
				AllowedToUseDoor = true;
				GetChica.StopAnimName = GetChica.IdleAnimName;
				GetChica.MoveAnimName = GetChica.IdleAnimName;
				GetChica.Stop ();
				GetChica.StopNavMesh ();
				// Oswald hidden in a spot within 1.55 of Chica triggers an immediate scream.
				if (SingletonMB<GameManager>.Instance?.Oswald && GameManager.Instance.Oswald.IsHidden && GameManager.Instance.Oswald.HidingSpot != null && Vector3.Distance (GetChica.Position, GameManager.Instance.Oswald.HidingSpot.Position) <= 1.55f)
				{
					OnChicaScream?.Invoke ();
					SetState (ChicaState.Screaming);
					m_screamCooldown.Reset ();
				}
				break;
			}
		}

		//if the current action ends after a duration, reset the timer
		if (GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.Duration)
		{
			// Only Duration actions get a timer here; Update counts it down and advances the queue
			// when Run returns false.
			m_actionTimer = new LazyMagic.LazyClasses.Timer (GetCurrentActionInfo.duration);
		}
	}

	public bool ContainsAction (ZALRIVAN.AI.AIActions action) 
	{
		// True if any queued action matches, not only the head.
		return m_queuedActions != null && m_queuedActions.Where (a => a.actions == action).Count () > 0;
	}
	
	public bool IsCurrentAction (ZALRIVAN.AI.AIActions action) 
	{
		return m_queuedActions != null && m_queuedActions.Count > 0 && GetCurrentAction == action;
	}

	public bool IsCurrentAction (ZALRIVAN.AI.AIActions[] actions) 
	{
		// True when the head matches any of the given actions; an empty queue gives false.
		if (m_queuedActions != null && m_queuedActions.Count > 0)
		{
			foreach (ZALRIVAN.AI.AIActions a in actions)
			{
				Log.Error ($"{a} vs. {GetCurrentAction}");
				if (a == GetCurrentAction)
				{
					return true;
				}
			}
		}
		return false;
	}

	public void PlayNextAction ()
	{
		// Unlike RemoveFirstAction, an empty queue is left alone.
		if (m_queuedActions != null && m_queuedActions.Count > 0)
		{
			m_queuedActions.RemoveAt (0);
		}

		if (HasQueuedAction)
			InitializeCurrentAction ();
	}
	
	public void ChicaActionEnded (params ZALRIVAN.AI.AIActions [] actions)
	{
		// Animation callbacks end only EndOfAnimation actions whose kind is among those given; any
		// other end type ignores the call.
		if (HasQueuedAction && IsCurrentAction (actions) && GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.EndOfAnimation)
		{
			PlayNextAction ();
		}
	}
	
	public void PlayState (ChicaState newState)
	{
		SetState (newState);
	}

	public bool showDebugOverlay
	{
		// Reads an integer setting from GlobalSave; 1 turns on the overlay drawn at the end of
		// Update.
		get => GlobalSave.Current.GetInt ("FNAFSettings/Debugging/Overlay", 0) == 1;
	}

	public void ForceUseDoor ()
	{
		// Lets other code end the walk through a door early when it is the current action.
		if (IsCurrentAction (ZALRIVAN.AI.AIActions.TryingToUseDoor))
			RemoveFirstAction ();
	}

	public float GetDistanceToPlayer ()
	{
		return Vector3.Distance (GameManager.Instance.Oswald.Position, GetChica.Position);
	}

	void Update ()
	{
		// Visibility is updated whenever Chica exists, but AI work waits for NavMeshLocations and
		// an initialized state. The order matters: the door crossing finishes first, then flags,
		// sounds, scream and dialogue checks, each of which can replace the queue, then the state
		// mode, movement for the head action, and the duration timer.
		if (GetChica)
		{
			SetVisiblity ();
		}

		if (!SingletonMB<NavMeshLocations>.Instance || m_currentState == AnimatronicState.Uninitialized)
			return;

		// After UseDoor has set m_useDoor, the crossing completes here: flags and the search count
		// reset, the agent radius comes back, the door closes, and Chica warps to the path's first
		// corner, with the entry sound and a second door close 0.1 later.
		if (GetChica.NavigationAgent.isOnOffMeshLink)
		{
			if (m_isVisible)
				GetChica.GetSpriteRenderer.enabled = true;
			
			if (m_atDoor)
			{
				GetCurrentRoomEntranceDoor()?.OnDoorUsedByAnimatronicEvent?.Invoke();
				if (m_useDoor)
				{
					m_useDoor = false;
					m_atDoor = false;
					m_tablesChecked = 0;
					GetChica.NavigationAgent.radius = defaultNavMeshAgentRadius;

					this.CloseDoor ();
					Vector3 newPos = GetChica.NavigationAgent.path.corners [0];
					if (IsSameRoom)
					{
						// Hidden for the arrival when it is in the player's room; SetVisiblity
						// decides again on the next frame.
						GetChica.GetSpriteRenderer.enabled = false;
					}
					GetChica.NavigationAgent.Warp (newPos);
					
					this.InvokeDelayed (0.1f, () =>
					{
						DirectionalAudioSystem.TryCreateSound (newPos, m_entered, SND_ATTR.ATTR_ECHO);
						this.CloseDoor ();
					});
				}
			}
		}

		UpdateFlags ();
		ProcessPassiveNoise ();
		SetScreamIfValid ();
		PauseForDialogue ();

		switch (m_currentStateMode)
		{
			// Ready stops movement for one frame and switches to Process; the arrival branches
			// below set Ready again.
			case ZALRIVAN.AIStateMode.Ready :
			{
				GetChica.Stop ();
				GetChica.StopNavMesh ();
				m_currentStateMode = ZALRIVAN.AIStateMode.Process;
				break;
			}
			case ZALRIVAN.AIStateMode.Process :
			{
				// An empty action queue moves the decision path on: drop the finished state and
				// start the next, or, when only one remains, draw a new random default path.
				// Example: Idling, Patrolling, Hungry runs Patrolling, then Hungry, then a fresh
				// path.
				if (!HasQueuedAction)
				{
					if (QueuedStates.Count > 1)
					{
						QueuedStates.RemoveAt (0);
						SetState (QueuedStates [0], false);
					}
					else
					{
						QueuedStates = new (DefaultDecisionPath.ElementAt (UnityEngine.Random.Range(0, DefaultDecisionPath.Count)));
						SetState (QueuedStates [0], false);
					}
				}
				else
				{
					m_isDetermined = false;

					// A pending patrol change, which may come from the save, runs here once the
					// queue has actions and Chica isn't lured, and is then cleared.
					if (m_doNextPatrol && IsLuredMode == false)
					{
						if (string.IsNullOrEmpty (m_doNextPatrolIdentifier))
						{
							NextPatrolPath (m_doNextPatrolTeleport);
						}
						else
						{
							SetPatrolPath (m_doNextPatrolIdentifier, m_doNextPatrolTeleport);
						}

						m_doNextPatrol = false;
						m_doNextPatrolIdentifier = string.Empty;
						m_doNextPatrolTeleport = false;
					}
				}

				break;
			}
		}

		if (HasQueuedAction)
		{

			// During the knob and door steps the sprite is drawn inside the mask unless the door
			// is a south door; otherwise the mask is cleared after 0.5, scheduled on every such
			// frame.
			if (GetCurrentAction == ZALRIVAN.AI.AIActions.UseDoor || GetCurrentAction == ZALRIVAN.AI.AIActions.TryingToUseDoor ||
			    GetCurrentAction == ZALRIVAN.AI.AIActions.IsTurningKnob)
			{
				if (GetCurrentRoomEntranceDoor ()?.IsSouthDoor() ?? false)
				{
					GetChica.GetCustomAnimator.GetSpriteRenderer.maskInteraction = SpriteMaskInteraction.None;
				}
				else
				{
					GetChica.GetCustomAnimator.GetSpriteRenderer.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
				}
			}
			else
			{
				this.InvokeDelayed(0.5f, () =>
				{
					GetChica.GetCustomAnimator.GetSpriteRenderer.maskInteraction = SpriteMaskInteraction.None;
				});
			}

			// Example: a dark room gives 1.3, and with a difficulty factor of 1 Chica moves at 1.3
			// × WalkSpeed.
			float moveSpeedMultiplier = GetDarknessMultiplier (m_darknessSpeedMultiplier) * GetDifficultyMoveSpeed ();


			switch (GetCurrentAction)
			{
				case ZALRIVAN.AI.AIActions.GoToTargetRoom: case ZALRIVAN.AI.AIActions.GoToTargetRoomBlind: case ZALRIVAN.AI.AIActions.GoToPlayerRoom: case ZALRIVAN.AI.AIActions.GotoLureItem:
				{
					// Y is flattened so height differences don't block arrival within 0.05;
					// arrival clears TargetRoom and finishes EndOfAction moves.
					m_targetPosition.y = GetChica.Position.y;
					if (Vector3.Distance (GetChica.Position, m_targetPosition) <= 0.05f)
					{
						TargetRoom = string.Empty;
						m_currentStateMode = ZALRIVAN.AIStateMode.Ready;
						GetChica.Stop ();
						GetChica.StopNavMesh ();
						if (GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.EndOfAction)
							PlayNextAction ();
					}
					else
					{
						GetChica.MoveSpeed = GetChica.WalkSpeed * moveSpeedMultiplier;
						GetChica.MoveTowardsPosition (m_targetPosition);
					}
					break;
				}
				case ZALRIVAN.AI.AIActions.GoToNearHidingSpot: case ZALRIVAN.AI.AIActions.GoToOswaldHidingSpot:
				{
					m_targetPosition.y = GetChica.Position.y;
					if (Vector3.Distance (GetChica.Position, m_targetPosition) <= 0.05f)
					{
						m_currentStateMode = ZALRIVAN.AIStateMode.Ready;
						GetChica.Stop ();
						GetChica.StopNavMesh ();
						// More than 2 tables searched also ends the move, whatever the end type.
						if (GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.EndOfAction || m_tablesChecked > 2)
							PlayNextAction ();
					}
					else
					{
						GetChica.MoveSpeed = GetChica.WalkSpeed * moveSpeedMultiplier;
						GetChica.MoveTowardsPosition (m_targetPosition);
					}
					break;
				}
				
				case ZALRIVAN.AI.AIActions.RoomRoaming: case ZALRIVAN.AI.AIActions.RoomRoamingBlind:
				{
					// A roam stands still until its deferred target sets TargetRoom; a
					// GoToTargetRoom arrival leaves TargetRoom empty until then.
					if (TargetRoom != string.Empty)
					{
						m_targetPosition.y = GetChica.Position.y;
						if (Vector3.Distance (GetChica.Position, m_targetPosition) <= 0.05f)
						{
							m_currentStateMode = ZALRIVAN.AIStateMode.Ready;
							GetChica.Stop ();
							GetChica.StopNavMesh ();
							if (GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.EndOfAction)
								PlayNextAction ();
						}
						else
						{
							GetChica.MoveSpeed = GetChica.WalkSpeed * moveSpeedMultiplier;
							GetChica.MoveTowardsPosition (m_targetPosition);
						}
					}
					break;
				}
				case ZALRIVAN.AI.AIActions.IsWalkingToDoorknob:
				{
					m_targetPosition.y = GetChica.Position.y;
					if (Vector3.Distance (GetChica.Position, m_targetPosition) <= 0.05f)
					{
						m_currentStateMode = ZALRIVAN.AIStateMode.Ready;
						GetChica.Stop ();
						GetChica.StopNavMesh ();
						if (GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.EndOfAction)
							PlayNextAction ();
					}
					else
					{
						GetChica.MoveSpeed = GetChica.WalkSpeed * moveSpeedMultiplier;
						GetChica.MoveTowardsPosition (m_targetPosition);
					}
					break;
				}

				case ZALRIVAN.AI.AIActions.TryingToUseDoor :
				{
					m_targetPosition.y = GetChica.Position.y;
					float v = Vector3.Distance (GetChica.Position, m_targetPosition);
					// The walk-through ends within 0.75; the 0.7 step set in
					// InitializeCurrentAction already lies within this range for E, W and N doors
					// once y is flattened.
					if (v <= 0.75f)
					{
						m_currentStateMode = ZALRIVAN.AIStateMode.Ready;
						GetChica.Stop ();
						GetChica.StopNavMesh ();
						if (GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.EndOfAction)
						{
							PlayNextAction ();
						}
					}
					else
					{
						Debug.Log ("CHICA DISTANCE: " + v);
						GetChica.MoveSpeed = GetChica.WalkSpeed * moveSpeedMultiplier;

						// At frame 10 or later of the vertical door walk, listeners are told the
						// sprite has entered an N door.
						if (GetChica.GetCustomAnimator.Action == "openingdoor_walkvertical" && GetChica.GetCustomAnimator.Frame >= 10)
						{
							OnChicaSpriteEnteredNDoor?.Invoke (true);
						}

						// Frame >= 0 holds for any non-negative frame, so entering the vertical
						// walk opens a door that has no external animation and advances to
						// UseDoor.
						if (GetChica.GetCustomAnimator.Action == "openingdoor_walkvertical" && GetChica.GetCustomAnimator.Frame >= 0)
						{
							//open door if door doesn't have an animator
							if (!currentDoor.hasExternalAnimation)
								currentDoor.doorUsed?.OpenDoor ();

							PlayNextAction ();
						}
					}

					break;
				}
				case ZALRIVAN.AI.AIActions.UseDoor :
				{
					// Hands the crossing to the off-mesh branch at the top of Update: m_useDoor is
					// set, the sprite hidden, and the agent radius raised to 5 until that branch
					// restores it.
					if (GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.EndOfAction)
					{
						m_useDoor = true;
						GetChica.GetSpriteRenderer.enabled = false;
						GetChica.NavigationAgent.radius = 5;
						PlayNextAction ();
						if (!currentDoor.hasExternalAnimation)
							currentDoor.doorUsed?.CloseDoor ();
						OnChicaSpriteEnteredNDoor?.Invoke (false);
					}
					break;
				}

				case ZALRIVAN.AI.AIActions.GrabLureItem :
				{
					GetChica.StopAnimName = GetChica.IdleSearchAnimName;
					m_targetPosition.y = GetChica.Position.y;
					if (Vector3.Distance (GetChica.Position, m_targetPosition) <= 0.05f)
					{
						m_currentStateMode = ZALRIVAN.AIStateMode.Ready;
						GetChica.Stop ();
						GetChica.StopNavMesh ();
						// Clearing the lure here makes later lure actions fall back to Chica's own
						// position.
						LuredPosition = null;
						if (GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.EndOfAction)
							PlayNextAction ();
					}
					else
					{
						GetChica.MoveSpeed = GetChica.WalkSpeed * moveSpeedMultiplier;
						GetChica.MoveTowardsPosition (m_targetPosition);
					}
					break;
				}

				default:
				{
					// Any other EndOfAction action finishes on its first frame.
					if (GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.EndOfAction)
						PlayNextAction ();
					break;
				}
			}
		}
		
		if (HasQueuedAction && GetCurrentActionInfo.endType == ZALRIVAN.AIActionEndType.Duration)
		{
			if (!m_actionTimer.Run ())
			{
				PlayNextAction ();
			}
		}

		// The entrance door is marked unusable while Chica is at it and usable again once m_atDoor
		// clears.
		GetCurrentRoomEntranceDoor()?.SetUnusable (m_atDoor);
		if (showDebugOverlay) {
			DebugTextOverlay.ShowTextL (new string [] {
				"======= CHICA =======",
				string.Format ("GameObject Enabled: {0}", GetChica.gameObject.activeInHierarchy),
				string.Format ("AI Enabled: {0}", m_aiEnabled),
				"AI State: " + m_currentState,
				"Current Action: " + (m_queuedActions != null && m_queuedActions.Count > 0 ? m_queuedActions [0].actions.ToString () : "None"),
				"Current Room: " + m_currentRoom,
				"Target Room: " + TargetRoom,
				string.Format ("Target Position: {0}", m_targetPosition),
				string.Format ("Remaining Distance: {0}", GetChica.NavigationAgent.hasPath && GetChica.NavigationAgent.isActiveAndEnabled ? NavMeshAgentHelper.GetRemainingDistance (GetChica.NavigationAgent) : 0.0f)
			}, Color.yellow);
		}
	}
	//==============================================

	IEnumerator FadeOutThroughDoor (float length)
	{
		// Fades the sprite's alpha linearly from 1 to 0 over length: with a length of 2, half a
		// second in gives alpha 0.75. Becoming lured restores full opacity and ends the fade
		// early.
		SpriteRenderer spriteRenderer = GetChica.GetCustomAnimator.GetSpriteRenderer;
		float startTime = Time.time;
		float endTime = startTime + length;
		while (Time.time <= endTime)
		{
			if (IsLuredMode)
			{
				spriteRenderer.color = new Color (1f, 1f, 1f, 1f);
				yield break;
			}
			else
			{
				float delta = Time.time - startTime;
				float camTime = Mathf.Clamp01 (1f - delta / length);
				spriteRenderer.color = new Color (1f, 1f, 1f, camTime);
				yield return null;
			}
		}
		spriteRenderer.color = new Color (1f, 1f, 1f, 0f);
		_fadeout = null;
	}

	public void DoorTeleportReset ()
	{
		// Removes door actions from the head until a different action leads or the queue is empty,
		// then clears m_atDoor so FixedUpdate can start a new crossing.
		while (IsCurrentAction (ZALRIVAN.AI.AIActions.IsWalkingToDoorknob) || IsCurrentAction (ZALRIVAN.AI.AIActions.IsTurningKnob) ||
		       IsCurrentAction (ZALRIVAN.AI.AIActions.TryingToUseDoor) || IsCurrentAction (ZALRIVAN.AI.AIActions.UseDoor))
		{
			RemoveFirstAction ();
		}
		m_atDoor = false;
	}

	public InteractableDoor GetCurrentRoomEntranceDoor ()
	{
		// Searches the doors of the room the player sees. A door matches when Chica is in Oswald's
		// room and its name contains the next room, or when the next room is Oswald's and its name
		// contains Chica's room; the first match wins and no match gives null.
		foreach (InteractableDoor door in SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors)
		{
			if (global::Chica.CurrentRoom == Oswald.CurrentRoom && door.name.Contains (m_nextRoom))
			{
				return door;
			}

			if (m_nextRoom == Oswald.CurrentRoom && door.name.Contains (global::Chica.CurrentRoom))
			{
				return door;
			}
		}

		return null;
	}

	private Vector3 GetDirectionFromEnterAnimFacing (InteractableDoor.EnterAnimFacing enterAnimFacing) 
	{
		// Unit steps for the walk-through target; N also lowers y by 0.2, which Update flattens
		// before measuring, and SE or any other facing gives zero.
		switch (enterAnimFacing)
		{
			case InteractableDoor.EnterAnimFacing.N :
			{
				return new Vector3 (0f, -0.2f, 1f);
			}
			case InteractableDoor.EnterAnimFacing.E :
			{
				return new Vector3 (1f, 0f, 0f);
			}
			case InteractableDoor.EnterAnimFacing.W :
			{
				return new Vector3 (-1f, 0f, 0f);
			}
			case InteractableDoor.EnterAnimFacing.SW :
			{
				return new Vector3 (0f, 0f, -1f);
			}
			default :
			{
				return Vector3.zero;
			}
		}
	}
	

	IEnumerator OpenDoorWithKnobDelay ()
	{
		// An N door with a visible Chica opens without the knob delay.
		if (GetCurrentRoomEntranceDoor()?.enterAnimFacing == InteractableDoor.EnterAnimFacing.N && m_isVisible)
		{
			yield return new WaitForSeconds (0f);
		}
		else
		{
			yield return new WaitForSeconds (knobDelay);
		}
		
		// A scream, a dialogue pause or DoorTeleportReset may have removed the knob turn during
		// the wait, in which case nothing opens.
		if (!IsCurrentAction (ZALRIVAN.AI.AIActions.IsTurningKnob))
			yield break;

		float facingDirDuration = GetDoorUsageDuration (GetCurrentRoomEntranceDoor());
		_fadeout = StartCoroutine (FadeOutThroughDoor (facingDirDuration));
		GetCurrentRoomEntranceDoor()?.OpenDoorChica ();

		var activeScene =  SceneManager.GetActiveScene ();

		// Door sounds are skipped in any scene whose name contains Future; the clip is drawn at
		// random by weight.
		if (!activeScene.name.Contains ("Future") && SoundDatabaseDataScript.TryGetAudioByType (AudioDatabaseType.Environment, "Door Squeek", out AudioClip at, PlayMode.SingleFromMultipleRandomByWeight) && GetCurrentRoomEntranceDoor () != null)
			DirectionalAudioSystem.TryCreateSound (GetCurrentRoomEntranceDoor().transform.position, at);
	}

	public void CloseDoor ()
	{
		// Restores opacity and closes both the door recorded in currentDoor and the entrance door
		// found now, then plays a slam at the entrance door.
		GetChica.GetCustomAnimator.GetSpriteRenderer.color = new Color (1f, 1f, 1f, 1f);
		currentDoor.doorUsed?.CloseDoor ();
		GetCurrentRoomEntranceDoor()?.CloseDoor ();

		var activeScene = SceneManager.GetActiveScene ();
		if (!activeScene.name.Contains ("Future") && SoundDatabaseDataScript.TryGetAudioByType (AudioDatabaseType.Environment, "Door Slam", out AudioClip at, PlayMode.SingleFromMultipleRandomByWeight) && GetCurrentRoomEntranceDoor () != null)
			DirectionalAudioSystem.TryCreateSound (GetCurrentRoomEntranceDoor().transform.position, at);
	}

	private void OnDrawGizmos ()
	{
		// In lured mode, draws the noise position and a line from it to Chica in the Scene view.
		if (IsLuredMode)
		{
			Gizmos.color = Color.green;
			Gizmos.DrawSphere (NoiseSystem.NoisePosition, 0.02f);
			Gizmos.color = Color.blue;
			Gizmos.DrawLine (NoiseSystem.NoisePosition, GetChica.Position);
		}
	}

	/// <summary>
	/// These wrappers forward to SetState(ChicaState) and pass strict through.
	/// </summary>
	[Obsolete ("Use SetState(ChicaState) instead")]
	public void SetStateIdle (bool strict = true)
	{
		SetState (ChicaState.Idling, strict);
	}

	[Obsolete ("Use SetState(ChicaState) instead")]
	public void SetStatePatrolling (bool strict = true)
	{
		SetState (ChicaState.Patrolling, strict);
	}

	[Obsolete ("Use SetState(ChicaState) instead")]
	public void SetStateScreaming (bool strict = true)
	{
		SetState (ChicaState.Screaming, strict);
	}


	[Obsolete ("Use SetState(ChicaState) instead")]
	public void SetStateLuring (bool strict = true)
	{
		SetState (ChicaState.Lured, strict);
	}
}
