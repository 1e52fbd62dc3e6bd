/*
 * Runs a hiding minigame in which hearts spawn at a left or right border, slide toward a target,
 * and are popped with left or right inputs; the band a heart sits in when popped changes a running
 * score. Static BeginMinigame and ForceStartMiniGame instantiate a minigame prefab into the shared
 * ActiveMinigame slot. After a one-second delay in Start, Update spawns and moves hearts each
 * frame, picks a heartbeat sound tier from the score as a fraction of successScore, and ends the
 * game at successScore or, through a safety-net Timer, at or below failScore. Success and failure
 * both write the event identifier to the save.
 */
using LazyMagic.LazyClasses;
using LazyMagic.LazyHelpers;
using MoreLinq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static HidingMinigame;

public class HidingMinigame : BaseMinigame
{
    private enum HeartBeatingState
    {
        FAST = 0,
        NORMAL = 1,
        CALM = 2
    }
    public enum SpawningOrigin
    {
        Left = 0,
        Right = 1,
        Both = 2,
        Count = 3
    }
    public enum SpawningType
    {
        Single = 0,
        Double = 1,
        Big = 2,
        Count = 3
    }

    private const float DEFAULT_START_SCORE = 10;

    [SerializeField]
    private float scale = 50;

	[SerializeField]
	private float failSafetyNetDuration = 5;

	/// <summary>
	/// Bands are tested in array order, so a heart takes the first band whose range covers its
	/// absolute horizontal distance from the target. For example, a distance of 20 fails 14 and
	/// matches 40, "Outer Goal", which is worth +1 when popped. Each index must equal the entry's
	/// array position because it is used to index back into goals. goals[3] is also the penalty for
	/// a heart that passes the target.
	/// </summary>
	[Min(0)]
    private GoalInfo[] goals = new GoalInfo[] { new GoalInfo("Inner Goal", 14, 4, 0), new GoalInfo("Outer Goal", 40, 1, 1), new GoalInfo("Bad Goal", 90, -3f, 2), new GoalInfo("Invalid Input", 4000, -6, 3) };

    private const int DEFAULT_START_BPM = 45;

    /// <summary>
    /// These are fractions of successScore. Update takes the first entry in enumeration order whose
    /// fraction times successScore is above currentScore. With successScore 40, a score of 15 is
    /// not below 0.25*40=10 but is below 0.5*40=20, giving NORMAL.
    /// </summary>
    private static readonly Dictionary<HeartBeatingState, float> HeartBeatStateThreshold = new Dictionary<HeartBeatingState, float>()
    {
        {HeartBeatingState.FAST, 0.25f},
        {HeartBeatingState.NORMAL, 0.5f},
        {HeartBeatingState.CALM, 1f}
    };

    public override int Priority => 900000;
    public override bool DefaultInputConsumption => true;

	public UnityEvent OnHeartPop;
	public MixedAudioPlayer HeartPopper;
    public static GameObject LoadedHidingMinigame;

    [SerializeField]
    private Transform target;

	public UnityEvent OnSuccess;
	public UnityEvent OnFailure;

	private int bpm;
    private float bpm_curSeconds;
    private float bpm_seconds;

    /// <summary>
    /// Update changes the sound only when the computed tier differs from this value. A starting
    /// score that maps to NORMAL therefore sets no heartbeat sound until the tier changes.
    /// </summary>
    private HeartBeatingState oswaldState = HeartBeatingState.NORMAL;
    private bool isSpawning = true;
    private float currentScore;

    /// <summary>
    /// This gives a grace period while the score is at or below failScore, built in Awake from
    /// failSafetyNetDuration.
    /// </summary>
    private Timer safetyNet;

	[SerializeField]
    private float failScore;
    [SerializeField]
    private float successScore;

    [SerializeField, Min(0)]
    private Transform container;

    [SerializeField, Min(0)]
    private GameObject heartLeft;
    [SerializeField, Min(0)]
    private GameObject heartRight;
    [SerializeField, Min(0)]
    private Transform borderLeft;
    [SerializeField, Min(0)]
    private Transform borderRight;

    [SerializeField, Min(0)]
    private AutoSpawner passiveHeart;
    [SerializeField, Min(0)]
    private AutoSpawner activeHeart;

    private bool isEnding = false;
    private bool isReady = false;

    /// <summary>
    /// MovingHearts holds every live heart. NearbyHearts holds the subset that has entered a goal
    /// band (rangeIndex not -1), and only those can be popped.
    /// </summary>
    private List<MovingHeart> MovingHearts;
    private List<MovingHeart> NearbyHearts;

    public bool isDeterminedJumpscareOnMinigameStart = false;

    protected override void Awake()
    {
        base.Awake();

        currentScore = DEFAULT_START_SCORE;

        MovingHearts = new List<MovingHeart>();
        NearbyHearts = new List<MovingHeart>();

        safetyNet = new Timer(failSafetyNetDuration, 1f, false);

        bpm_curSeconds = 0;
        // SetBPM(45) sets bpm_seconds to 60/45, about 1.33.
        SetBPM(DEFAULT_START_BPM);

        isEnding = false;
        isReady = false;
    }

    // Use this for initialization
    IEnumerator Start()
    {
        if (SingletonMB<LocationManager>.Instance)
        {
            // Without a LocationManager, EVENT_IDENTIFIER keeps the value set by the base class.
            EVENT_IDENTIFIER = LocationManager.Instance.LocationPrefix.Combine("Event_HidingMinigame", '_');
        }

        GameManager.Instance?.DisableHUD();

        // isReady stays false for this second, so Update spawns, moves and scores nothing until it
        // ends.
        yield return new WaitForSeconds(1);

        isReady = true;
        isSpawning = true;
    }

    public void SetBPM(int bpm)
    {
        // A bpm of 0 stops spawning. The float division below still runs and yields infinity
        // rather than throwing.
        if (bpm == 0)
            isSpawning = false;

        this.bpm = bpm;
        bpm_seconds = 60f / bpm;
    }

    public static void BeginMinigame()
    {
        BeginMinigame((Transform)null);
	}

	public static void BeginMinigame(float yOffset)
    {
        BeginMinigame();
        // The offset is applied only if ActiveMinigame already holds a HidingMinigame when
        // BeginMinigame returns.
        if (ActiveMinigame != null && ActiveMinigame.GetComponent<HidingMinigame>() is HidingMinigame hm)
        {
            hm.container.localPosition += Vector3.up * yOffset;
        }
    }

    /// <summary>
    /// Deactivates the visible room's global volume and 2D light GameObjects before a minigame
    /// prefab is instantiated.
    /// </summary>
    public static void DisableGlobalVolumeAndLight()
    {
        if (LocationManager.Instance)
        {
            var currentRoom = LocationManager.Instance.VisibleRoom;
            if (currentRoom != null && (object)currentRoom != null)
            {
                if (currentRoom.GlobalVolumeLight is Volume volume)
                {
                    volume.gameObject.SetActive(false);
                }
                if (currentRoom.GlobalLight is Light2D light2D)
                {
                    light2D.gameObject.SetActive(false);
                }
            }
        }
	}
	/// <summary>
	/// Prefab priority is a preloaded LoadedHidingMinigame first, then the prefab of Oswald's
	/// current hiding spot, then the "Hiding Minigame" entry from the prefab collection.
	/// </summary>
	public static void BeginMinigame(Transform targetParent)
	{
		LoadAsync();
		async void LoadAsync()
		{
			var minigamePrefab = await PrefabCollectionScript.Instance.TryGetPrefabAsync("Hiding Minigame");

			// This check comes after the await, so a minigame that started during the load wins
			// and this call does nothing. In that case LoadedHidingMinigame is also left set.
			if (ActiveMinigame != null)
				return;

			if (LoadedHidingMinigame != null)
			{
				DisableGlobalVolumeAndLight();
				ActiveMinigame = UnityEngine.Object.Instantiate(LoadedHidingMinigame, Vector3.zero, Quaternion.identity, targetParent);
			}
			else
			{
				var oswald = GameManager.Instance.Oswald;
				if (oswald != null && oswald.HidingSpot is InteractableHidingSpot spot && spot.HidingSpotPrefab != null)
				{
					DisableGlobalVolumeAndLight();
					// The minigame is placed at the main camera's z depth, or at 0 when there is
					// no camera.
					ActiveMinigame = UnityEngine.Object.Instantiate(spot.HidingSpotPrefab, Vector3.zero with { z = Camera.main?.transform?.position.z ?? default }, Quaternion.identity, targetParent);
					spot.OnMinigameStarted?.Invoke();
				}
				else if (SingletonSO<PrefabCollectionScript>.Instance && minigamePrefab != null)
				{
					DisableGlobalVolumeAndLight();
					ActiveMinigame = UnityEngine.Object.Instantiate(minigamePrefab, Vector3.zero with { z = Camera.main?.transform?.position.z ?? default }, Quaternion.identity, targetParent);
				}
			}

			if (ActiveMinigame != null)
			{
				MenuController.Instance?.CloseMenu();
				TextBox.Instance?.Hide();
			}

			// Clearing the preloaded prefab means it is used for at most one start.
			LoadedHidingMinigame = null;
		}

	}

	/// <summary>
	/// This is the synchronous variant. It has no parent, and it falls back to the given prefab
	/// rather than the hiding spot or the collection.
	/// </summary>
	public static void ForceStartMiniGame(GameObject hidingMiniGame)
    {
        if (ActiveMinigame != null)
        {
            return;
        }

        if (LoadedHidingMinigame)
        {
            DisableGlobalVolumeAndLight();
            ActiveMinigame = GameObject.Instantiate(LoadedHidingMinigame, Vector3.zero, Quaternion.identity);
        }
        else
        {
            DisableGlobalVolumeAndLight();
            ActiveMinigame = GameObject.Instantiate(hidingMiniGame, Vector3.zero with
            { z = Camera.main?.transform?.position.z ?? default }, Quaternion.identity);
        }

        MenuController.Instance?.CloseMenu();
        
        TextBox.Instance?.Hide();

        LoadedHidingMinigame = null;
    }

    protected virtual void Update()
    {
        if (!isReady)
            return;

        // Spawning and moving continue while ending, so passed hearts still get destroyed. This
        // lets MinigameSuccess's wait for MovingHearts to empty complete; SpawnHearts adds nothing
        // once isSpawning is false.
        SpawnHearts();
        MoveHearts();

        if (isEnding)
            return;

        foreach (var entry in HeartBeatStateThreshold)
        {
            var goal = entry.Value * successScore;
            if (currentScore < goal)
            {
                if (oswaldState == entry.Key)
                    break;

                float additionalFactor = 12;

                oswaldState = entry.Key;
                string heartBeatSound = string.Empty;
                switch (oswaldState)
                {
                    case HeartBeatingState.FAST:
                        heartBeatSound = "Heartbeat (Fast)";
                        additionalFactor = 13;
                        break;
                    case HeartBeatingState.NORMAL:
                    default:
                        heartBeatSound = "Heartbeat (Normal)";
                        additionalFactor = 13;
                        break;
                    case HeartBeatingState.CALM:
                        heartBeatSound = "Heartbeat (Calm)";
                        additionalFactor = 13f;
                        break;
                }

                if (SoundDatabaseDataScript.TryGetAudioByType(AudioDatabaseType.HidingMinigame, heartBeatSound, out var clip, PlayMode.SingleFromMultipleRandomByWeight))
                {
                    SingletonMB<AudioManager>.Instance?.SetChaseMusic(clip.name);

                    // The passive heart's spawn interval follows the clip length. For example, a
                    // 6.5 s clip divided by 13 gives 0.5 s.
                    passiveHeart.interval = clip.length / additionalFactor;
                    passiveHeart.elapsed = passiveHeart.interval;

                    if (!passiveHeart.enabled)
                    {
                        passiveHeart.enabled = true;
                    }
                }

                // Only the first tier below its threshold is considered. At or above successScore
                // no tier matches and the sound stays as it is.
                break;
            }
        }

        if (currentScore >= successScore)
        {
            EndMinigame();
        }
        else if (currentScore <= failScore)
        {
            // Failure is deferred to the safetyNet Timer. The game fails only on a frame where Run
            // returns false while the score is still at or below failScore.
            if (safetyNet.Run() == false)
            {
                EndMinigame(false);
            }
        }
        else
        {
            // Recovering above failScore puts the timer back through Expire, Run and Reset, so the
            // next drop gets a fresh grace period.
            if (safetyNet.isRunning)
            {
                safetyNet.Expire();
                safetyNet.Run();
                safetyNet.Reset();
            }
        }
    }

    protected virtual void SpawnHearts()
    {
        if (!isSpawning)
            return;

		bpm_curSeconds += Time.deltaTime;

        // The spawn interval comes from HeartSpawnChanceScript, not from bpm_seconds.
        if (bpm_curSeconds < HeartSpawnChanceScript.Instance.HeartSpawnInterval)
        {
			return;
		}

        // The counter resets to zero, so any time beyond the interval is dropped.
        bpm_curSeconds = 0;

        var spawnType = HeartSpawnChanceScript.Instance.GetRandomSpawnType();
        var spawnOrigin = HeartSpawnChanceScript.Instance.GetRandomSpawnOrigin();

        GameObject spawnedHeart = null;

        var targetPosition = target.position;

        switch (spawnType)
        {
            case SpawningType.Single:
            // Big spawns exactly like Single here.
            case SpawningType.Big:
                // Any origin other than Left, including Both, uses the right prefab and right
                // border. Passing false keeps the prefab's local position relative to the border.
                spawnedHeart = GameObject.Instantiate((spawnOrigin == SpawningOrigin.Left) ? heartLeft : heartRight, (spawnOrigin == SpawningOrigin.Left) ? borderLeft : borderRight, false);
                if (spawnedHeart)
                    MovingHearts.Add(new MovingHeart(spawnedHeart.transform, 1.75f, (spawnOrigin == SpawningOrigin.Left) ? Vector3.right : Vector3.left));
                break;
            case SpawningType.Double:
                spawnedHeart = GameObject.Instantiate((spawnOrigin == SpawningOrigin.Left) ? heartLeft : heartRight, (spawnOrigin == SpawningOrigin.Left) ? borderLeft : borderRight, false);
                if (spawnedHeart)
                    MovingHearts.Add(new MovingHeart(spawnedHeart.transform, 1.75f, (spawnOrigin == SpawningOrigin.Left) ? Vector3.right : Vector3.left));
                // The second heart is placed scale units further out behind the first, away from
                // the target, so it arrives later. This needs the first heart to exist, because
                // its transform gives the position.
                spawnedHeart = GameObject.Instantiate((spawnOrigin == SpawningOrigin.Left) ? heartLeft : heartRight, spawnedHeart.transform.position + ((spawnOrigin == SpawningOrigin.Left) ? Vector3.left : Vector3.right) * scale, Quaternion.identity, (spawnOrigin == SpawningOrigin.Left) ? borderLeft : borderRight);
                if (spawnedHeart)
                    MovingHearts.Add(new MovingHeart(spawnedHeart.transform, 1.75f, (spawnOrigin == SpawningOrigin.Left) ? Vector3.right : Vector3.left));
                break;
            default:
                break;
        }
    }

    #region Inputs
    /// <summary>
    /// Both west inputs pop left-origin hearts, and both east inputs pop right-origin hearts.
    /// </summary>
    public override bool OnMinigameLWestInput(InputAction.CallbackContext ctx) => this.DestroyLeftHeart(ctx);
    public override bool OnMinigameRWestInput(InputAction.CallbackContext ctx) => this.DestroyLeftHeart(ctx);

    public override bool OnMinigameLEastInput(InputAction.CallbackContext ctx) => this.DestroyRightHeart(ctx);
    public override bool OnMinigameREastInput(InputAction.CallbackContext ctx) => this.DestroyRightHeart(ctx);

    public bool DestroyLeftHeart(InputAction.CallbackContext ctx)
    {
        // Only the started phase acts. The method returns true on every phase, so the input is
        // always consumed.
        if (ctx.started)
        {
            // A positive x direction means the heart spawned at the left border. The first such
            // heart in NearbyHearts order is popped.
            var heart = NearbyHearts.Where(h => (h.direction.x > 0) && h.rangeIndex != -1).FirstOrDefault();
            if (heart != null)
            {
                OnHeartPop?.Invoke();
                HeartPopper.PlayAudio();

                // The score changes by the heart's current band. A "Bad Goal" pop is -3 and an
                // "Inner Goal" pop is +4.
                currentScore += goals[heart.rangeIndex].scoreDelta;

                if (goals[heart.rangeIndex].scoreDelta > 0)
                {
                    activeHeart.Spawn();
                }
                    

                MovingHearts.Remove(heart);
                NearbyHearts.Remove(heart);
                GameObject.Destroy(heart.transform.gameObject);
            }
        }

        return true;
    }

    public bool DestroyRightHeart(InputAction.CallbackContext ctx)
    {
        if (ctx.started)
        {
            // A negative x direction means the heart spawned at the right border.
            var heart = NearbyHearts.Where(h => (h.direction.x < 0) && h.rangeIndex != -1).FirstOrDefault();
            if (heart != null)
            {
                OnHeartPop?.Invoke();
                HeartPopper.PlayAudio();

                currentScore += goals[heart.rangeIndex].scoreDelta;

                if (goals[heart.rangeIndex].scoreDelta > 0)
                {
                    activeHeart.Spawn();
                }
                    

                MovingHearts.Remove(heart);
                NearbyHearts.Remove(heart);
                GameObject.Destroy(heart.transform.gameObject);
            }
        }

        return true;
    }
    #endregion

    protected virtual void MinigameSuccess()
    {
        // isEnding makes success and failure one-shot, and blocks either from running after the
        // other.
        if (isEnding)
            return;
		
        ActiveMinigameSuccess = true;
        isEnding = true;
        isSpawning = false;

        // EndSearching waits until every remaining heart has left the screen.
        this.InvokeDelayed(new WaitUntil(() => { return MovingHearts.Count <= 0; }), () => {
            if (SingletonMB<BonnieController>.Instance)
            {
                SingletonMB<BonnieController>.Instance.EndSearching();
            }
        });

        // With a BonnieController, cleanup and self-destruction wait until it is no longer in the
        // same room. Otherwise they happen after 3 seconds.
        if (BonnieController.Instance)
        {
            this.InvokeDelayed(new WaitUntil(() => { return BonnieController.Instance.IsSameRoom == false; }), () => {
                AchievementHook.SetAchievementAcquired("Blood Pressure", 1);

                SingletonMB<AudioManager>.Instance?.ClearChaseMusic();
                SingletonMB<GameManager>.Instance?.EnableHUD();

                BonnieController.Instance?.ForceStopChase();

				Destroy(gameObject);
			});
        }
        else
        {
            this.InvokeDelayed(3, delegate {
				SingletonMB<AudioManager>.Instance?.ClearChaseMusic();
				SingletonMB<GameManager>.Instance?.EnableHUD();
				Destroy(gameObject);
			});
        }

        GameSave.Current.EventsCompleted.Add(EVENT_IDENTIFIER);
        QuestObjectiveExporter.TryAddToList(JumpStateDebug.PopulateType.EventsCompleted, EVENT_IDENTIFIER);

        // Success records both an event and a task, while failure records only the event.
        GameSave.Current.TasksCompleted.Add(EVENT_IDENTIFIER);
        QuestObjectiveExporter.TryAddToList(JumpStateDebug.PopulateType.TasksCompleted, EVENT_IDENTIFIER);

        QueuedCinematics = null;
        OverrideRoom = null;

        OnSuccess?.Invoke();
    }

    protected virtual void MinigameFailure()
    {
        if (isEnding)
            return;

        SingletonMB<AudioManager>.Instance?.ClearChaseMusic();

        isEnding = true;
        isSpawning = false;

        GameSave.Current.EventsCompleted.Add(EVENT_IDENTIFIER);
        QuestObjectiveExporter.TryAddToList(JumpStateDebug.PopulateType.EventsCompleted, EVENT_IDENTIFIER);

        QueuedCinematics = null;
        OverrideRoom = null;

        OnFailure?.Invoke();
    }

    public override void EndMinigame() => EndMinigame(true);

    protected virtual void EndMinigame(bool success)
    {
        if (success)
            MinigameSuccess();
        else
            MinigameFailure();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Clearing the static slot lets a new minigame start, because BeginMinigame and
        // ForceStartMiniGame refuse while it is set.
        BaseMinigame.ActiveMinigame = null;
    }

    protected virtual void MoveHearts () 
    {
        // Moving hearts can be destroyed early by main game code.
        MovingHearts.RemoveAll((item) => item.transform == null);
        NearbyHearts.RemoveAll((item) => item.transform == null);

        var destroyPile = new List<MovingHeart>();

        for (int i = 0; i < MovingHearts.Count; i++)
        {
            var heart = MovingHearts[i];
            // At speed 1.75 and scale 50, a heart moves 87.5 units per second.
            heart.transform.position += (heart.direction * heart.speed * Time.deltaTime * scale);
			
            // The distance is signed: positive means the heart is right of the target.
            var distanceToGoal = heart.transform.position.x - target.position.x;
            var goal = goals.Where(goal_target => Mathf.Abs(distanceToGoal) <= goal_target.range).FirstOrDefault();
            if (goal != null)
            {
                // A heart more than 50 units past the target in its direction of travel is
                // removed. This check runs only while the heart lies inside some band.
                if ((heart.direction.x > 0 && distanceToGoal > 50) || (heart.direction.x < 0 && distanceToGoal < -50))
                {
                    destroyPile.Add(heart);
                    NearbyHearts.Remove(heart);
                }
                else
                {
                    // A heart joins NearbyHearts on first entering a band. Its rangeIndex then
                    // updates every frame as it crosses bands.
                    if (heart.rangeIndex == -1) 
                        NearbyHearts.Add(heart);
                    heart.rangeIndex = goal.index;
                }
            }
        }

        // Removal happens after the loop so MovingHearts is not changed mid-iteration. Each passed
        // heart costs goals[3].scoreDelta, which is -6.
        for (int i = 0; i < destroyPile.Count; i++)
        {
            currentScore += goals[3].scoreDelta;
            MovingHearts.Remove(destroyPile[i]);
            NearbyHearts.Remove(destroyPile[i]);
            GameObject.Destroy(destroyPile[i].transform.gameObject);
        }
    }

    protected virtual void OnDrawGizmos()
    {
        if (target == null)
            return;

        Gizmos.color = Color.green;
        // Lines are drawn at half of each band's range on either side of the target, for the first
        // three bands.
        float goalRange = goals[0].range * 0.5f;
        Gizmos.DrawLine(new Vector3(goalRange, 20, 0) + target.position, new Vector3(goalRange, -20, 0) + target.position);
        Gizmos.DrawLine(new Vector3(-goalRange, 20, 0) + target.position, new Vector3(-goalRange, -20, 0) + target.position);

        Gizmos.color = Color.cyan;
        goalRange = goals[1].range * 0.5f;
        Gizmos.DrawLine(new Vector3(goalRange, 20, 0) + target.position, new Vector3(goalRange, -20, 0) + target.position);
        Gizmos.DrawLine(new Vector3(-goalRange, 20, 0) + target.position, new Vector3(-goalRange, -20, 0) + target.position);

        Gizmos.color = Color.red;
        goalRange = goals[2].range * 0.5f;
        Gizmos.DrawLine(new Vector3(goalRange, 20, 0) + target.position, new Vector3(goalRange, -20, 0) + target.position);
        Gizmos.DrawLine(new Vector3(-goalRange, 20, 0) + target.position, new Vector3(-goalRange, -20, 0) + target.position);
    }

    /// <summary>
    /// Holds one scoring band: the maximum absolute distance, the score change on a pop, and the
    /// band's own position in goals.
    /// </summary>
    [Serializable]
    private class GoalInfo
    {
        public string name { get; private set; }
        public float range { get; private set; }
        public float scoreDelta { get; private set; }
        public int index { get; private set; }

        public GoalInfo(string n, float r, float s, int i)
        {
            name = n;
            range = r;
            scoreDelta = s;
            index = i;
        }
    }

    /// <summary>
    /// Holds a spawned heart's transform and motion. rangeIndex stays -1 until MoveHearts first
    /// finds the heart inside a band.
    /// </summary>
    [Serializable]
    private class MovingHeart
    {
        public Transform transform { get; private set; }
        public float speed { get; private set; }
        public Vector3 direction { get; private set; }
        public int rangeIndex { get; set; }
        public MovingHeart(Transform t, float s, Vector3 d)
        {
            transform = t;
            speed = s;
            direction = d;
            rangeIndex = -1;
        }
    }
}
