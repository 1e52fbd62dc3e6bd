/*
 * Controls Chica as a nav-mesh driven NPC. Destinations go to the NavMeshAgent, FixedUpdate
 * rescales the agent's horizontal velocity, and Update picks the move or stop animation and the
 * facing from whether the agent holds a path. Ends of animations listed in m_pairedActions are
 * reported to ChicaController with their AI actions. Proximity voice lines are gated by a
 * one-second cooldown, a distance check, a random chance and an isVoPlaying flag that must be
 * reset through hasPlayedVO.
 */
using System;
using System.Collections;
using ZALRIVAN.AI;
using LazyMagic.LazyClasses;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class Chica : AnimatronicNPC
{
    /// <summary>
    /// This variable is intended to be used as a temporary variable that contains information about the current room.<br/>
    /// When searching the room, it should be set to named location
    /// </summary>
    public static string CurrentRoom = null;

    

    [SerializeField]
    [Range(0f, 100f)]
    float voFrequencyPercentage = 50f;
    [SerializeField]
    float patrolSpeed;
    [SerializeField]
    float runSpeed;

    [SerializeField]
    float walkSpeed;

    [SerializeField]
    string animIdleWithCupcake;

    [SerializeField]
    string animIdleSearching;

    [SerializeField]
    string animIdle;

    [SerializeField]
    string animDancing;

    [SerializeField]
    string animGlitching;

    [SerializeField]
    string animGrabLunch;

    [SerializeField]
    string animPatrol;

    [SerializeField]
    string animRun;

    [SerializeField]
    string animWalk;

    [SerializeField]
    string animWalkWithLunch;

    [SerializeField]
    string animWalkWithCupcake;

    [SerializeField]
    string animOpenDoorVertical;

    [SerializeField]
    string animOpenDoorWalkVertical;

    [SerializeField]
    string animOpenDoorHorizontal;

    [SerializeField]
    string animOpenDoorWalkHorizontal;

    /// <summary>
    /// Maps an animation name to AI actions; OnAnimationEnd looks names up here.
    /// </summary>
    [SerializeField]
    SerializableDictionary<string, AIActionsContainer> m_pairedActions;

    [Serializable]
    public class AIActionsContainer
    {
        public AIActions[] actions;
    }

    public MixedAudioPlayer doorLeverSFX;
    public AudioClipRandomizer doorSqueakSFX;
    public MixedAudioPlayer passiveIdleSFX;
    public MixedAudioPlayer passiveMoveSFX;
    public MixedAudioPlayer passiveLuredSFX;
    public AudioClipRandomizer laughSFX;
    public AudioClipRandomizer screamSFX;
    public AudioClipRandomizer searchSFX;
    public AudioClipRandomizer unlockSFX;
    public AudioClipRandomizer shutDoorSFX;
    public AutoTimingEvent climbSFXtiming;
    public MixedAudioPlayer chicaGlitchSFX;
    public AudioClipRandomizer chicaNearOswaldVO;

    private bool scatter = true;
    private Vector3 searchPosition;
    private LazyMagic.LazyClasses.Timer busySearchingTimer = new LazyMagic.LazyClasses.Timer(2, 1, false);

    /// <summary>
    /// Used by Update while moving: each time Run returns false, the timer is reset and a test
    /// one-shot is spawned at Chica's position.
    /// </summary>
    private LazyMagic.LazyClasses.Timer soundTesting = new LazyMagic.LazyClasses.Timer(2, 1, false);
    public override string StopAnimName
    {
        get => animStop;
        set => animStop = value;
    }

    public override string MoveAnimName
    {
        get => animMoving;
        set => animMoving = value;
    }

    public float WalkSpeed => walkSpeed;

    public float RunSpeed => runSpeed;

    public float PatrolSpeed => patrolSpeed;

    public string IdleWithCupcakeAnimName => animIdleWithCupcake;

    public string IdleSearchAnimName => animIdleSearching;

    public string IdleAnimName => animIdle;

    public string DancingAnimName => animDancing;

    public string GlitchingAnimName => animGlitching;

    public string GrabLunchAnimName => animGrabLunch;

    public string PatrolAnimName => animPatrol;

    public string RunAnimName => animRun;

    public string WalkAnimName => animWalk;

    public string WalkWithLunchAnimName => animWalkWithLunch;

    public string WalkWithCupcakeAnimName => animWalkWithCupcake;

    public string OpenDoorVerticalAnimName => animOpenDoorVertical;

    public string OpenDoorWalkVerticalAnimName => animOpenDoorWalkVertical;

    public string OpenDoorHorizontalAnimName => animOpenDoorHorizontal;

    public string OpenDoorWalkHorizontalAnimName => animOpenDoorWalkHorizontal;

    private Collider m_collider;
    /// <summary>
    /// Fetches and caches the collider on first use; Unity's bool check fetches it again if the
    /// cached one was destroyed.
    /// </summary>
    public Collider GetCollider => m_collider ? m_collider : m_collider = GetComponent<Collider>();

    private bool isVoPlaying;

    private bool canPlayVO = true;

    public class ChicaSoundEvent 
    {
        [SerializeField]
        private UnityEvent OnEvent;
        public void Invoke()
        {
            OnEvent?.Invoke();
        }

    }
    public struct ChicaSoundEventIdentifier
    {
        public string Identifier;
        public ChicaSoundEvent Event;
    }

    public bool IsVOPlaying => isVoPlaying;

    public float VOFrequencyPercentage => voFrequencyPercentage;
    /// <summary>
    /// MoveTowardsPosition re-enables the agent, so this pause lasts only until the next
    /// destination.
    /// </summary>
    public void StopNavMesh()
    {
        navigationAgent.enabled = false;
    }

    protected override void Start()
    {
        base.Start();
        // With automatic traversal off, the agent halts at off-mesh links, and crossing them must
        // be driven by code instead of the agent.
        navigationAgent.autoTraverseOffMeshLink = false;
    }

    /// <summary>
    /// TargetPosition is always recorded, but SetDestination runs only when the agent and its
    /// GameObject are both active.
    /// </summary>
    public override void MoveTowardsPosition(Vector3 targetPos)
    {
        TargetPosition = targetPos;
        if (!navigationAgent.enabled)
        {
            navigationAgent.enabled = true;
        }

        if (navigationAgent.isActiveAndEnabled)
        {
            navigationAgent.SetDestination(targetPos);
        }
    }
    /// <summary>
    /// Moves straight toward the target at 80% of MoveSpeed, ignoring the nav mesh; a speed of 3
    /// gives 2.4 units per second.
    /// </summary>
    public void MoveTowardsPositionUsingTransform(Vector3 targetPos)
    {
        TargetPosition = targetPos;
        
        var dir = (targetPos - transform.position).normalized;
        transform.position += dir * MoveSpeed * Time.deltaTime * 0.8f;
    }

    protected override void FixedUpdate()
    {
        if (navigationAgent.isActiveAndEnabled && IsMoving)
        {
            // Only the x part of the desired velocity is multiplied by SPEED_SCALE_X; y and z pass
            // through unchanged.
            navigationAgent.velocity = new Vector3(navigationAgent.desiredVelocity.x * SPEED_SCALE_X, navigationAgent.desiredVelocity.y, navigationAgent.desiredVelocity.z);
        }
    }

    public override float MoveSpeed
    {
        // Backed by the agent's speed, so changing it changes navigation speed directly.
        get => navigationAgent.speed;
        set => navigationAgent.speed = value;
    }

    /// <summary>
    /// Writes are ignored. Reads return the agent's velocity, or zero when no agent is assigned.
    /// </summary>
    public override Vector3 Velocity
    {
        get
        {
            if (!navigationAgent)
            {
                return Vector3.zero;
            }
            else
            {
                return navigationAgent.velocity;
            }
        }
        set
        {
            return;
        }
    }

    public override bool IsMoving => navigationAgent.hasPath;

    private void Update()
    {

        // Off the nav mesh nothing changes, so the last animation and facing stay.
        if (navigationAgent.isOnNavMesh)
        {
            if (IsMoving)
            {
                if (!soundTesting.Run())
                {
                    soundTesting.Reset();
                    SingletonMB<DirectionalAudioSystem>.Instance.TEST_SpawnAudioOneshot(this.Position);
                }
                SafeSetAction(animMoving);
                // Facing only updates on horizontal motion, so movement along y or z alone keeps
                // the previous direction.
                if (navigationAgent.velocity.x != 0)
                {
                    SetFacingDirection(new AbsoluteDirection(navigationAgent.velocity.x, 0));
                }
            }
            else
            {
                GetCustomAnimator.Speed = 1;
                soundTesting.Reset();
                SafeSetAction(animStop);
            }
        }
    }

    /// <summary>
    /// Does nothing for an empty map or for an animation name not in it. A match forwards its
    /// actions to ChicaController when an instance exists.
    /// </summary>
    public void OnAnimationEnd(string anim)
    {
        if (m_pairedActions == null || m_pairedActions.Count < 1)
        {
            return;
        }

        if (m_pairedActions.TryGetValue(anim, out AIActionsContainer container))
        {
            Log.Error($"Action ended for {anim}");
            SingletonMB<ChicaController>.Instance?.ChicaActionEnded(container.actions);
        }
    }

    /// <summary>
    /// Tries up to samples random points inside a sphere of radius range around center, taking the
    /// first that snaps to the nav mesh within 1 unit in area mask 1. Because the loop compares
    /// against a float, samples 2.5 gives 3 tries. On failure, result falls back to Chica's
    /// position.
    /// </summary>
    public bool TryGetRandomPosition(Vector3 center, float range, out Vector3 result, float samples = 30f)
    {
        for (int i = 0; i < samples; i++)
        {
            if (NavMesh.SamplePosition(center + UnityEngine.Random.insideUnitSphere * range, out NavMeshHit hit, 1f, 1))
            {
                result = hit.position;
                return true;
            }
        }
        result = Position;
        return false;
        
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(Position, 0.05f);
    }

    /// <summary>
    /// Sets isVoPlaying and returns the value just set, so passing false lets PlayVO run again.
    /// </summary>
    public bool hasPlayedVO(bool val)
    {
        return isVoPlaying = val;
    }

    /// <summary>
    /// While the cooldown runs, every call returns at once. Otherwise a new one-second cooldown
    /// starts even when Chica is out of range. In range with no VO flagged, the chance is rolled
    /// and isVoPlaying becomes true whether or not the clip played.
    /// </summary>
    public void PlayVO(float _distance, float _distancetoTrigger = 2.5f)
    {
        if (!canPlayVO)
        {
            return;
        }
        StartCoroutine(VOCooldown());
        if (_distance <= _distancetoTrigger && IsVOPlaying == false)
        {
            
            bool needToPlayVO = UnityEngine.Random.value <= VOFrequencyPercentage / 100;
            Debug.LogWarning("VO Can Play? : " + needToPlayVO);
            if (needToPlayVO)
            {
                chicaNearOswaldVO?.PlayDelayed();
            }

            isVoPlaying = true;
        }
        else
        {
            return;
        }
    }
    IEnumerator VOCooldown()
    {
        canPlayVO = false;
        yield return new WaitForSeconds(1);
        canPlayVO = true;
    }
}
