/*
 * Moves an NPC along a Unity NavMeshAgent and keeps its animation, facing and a test sound in step
 * with that movement. MoveTowardsPosition sets the destination and turns the agent back on after
 * StopNavMesh has switched it off. Each frame, Update uses whether the agent holds a path to
 * choose the moving or the stop animation, and FixedUpdate rewrites the agent's velocity. When an
 * animation finishes, OnAnimationEnd looks its name up in the paired-actions table and hands the
 * matching actions to the ChicaController singleton.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

public class PurpleBonnie : AdventureNPC
{
    [Serializable]
    public class AIActionsContainer
    {
        public ZALRIVAN.AI.AIActions[] actions;
    }

    public static string CurrentRoom;

    [SerializeField] private string animIdle;
    [SerializeField] private string animTyingChild;
    [SerializeField] private string animOswaldGrab;
    [SerializeField] private string animOswaldGrabLoop;

    [SerializeField] private SerializableDictionary<string, AIActionsContainer> m_pairedActions;

    [Tooltip(("A component that helps navigate through nav mesh."))]
    [SerializeField] NavMeshAgent navigationAgent;

    // sound
    public MixedAudioPlayer passiveIdleSFX;
    public MixedAudioPlayer passiveMoveSFX;
    public MixedAudioPlayer passiveChaseSFX;

    public AudioClipRandomizer laughSFX;
    public AudioClipRandomizer screamSFX;

    public AudioClipRandomizer searchSFX;

    public AudioClipRandomizer unlockSFX;

    public AutoTimingEvent climbSFXtiming;
    public AutoQuickTimeEventSpawner[] captureEffect;
    public ProximityTrigger[] m_jumpscareProximityTrigger;
    public GameObject[] m_hidingSprite;
    public GameObject[] m_sprite;
   public GameObject m_QTEController, m_QTEControllerPrefab;


    private bool scatter = true;
    private Vector3 searchPosition;
    private LazyMagic.LazyClasses.Timer busySearchingTimer = new(2f, 1f, false);
    /// <summary>
    /// Paces the test one-shot in Update: while moving, each time Run reports false the timer is
    /// reset and a sound is spawned at Position. Stopping also resets it, so the count starts over
    /// on the next move.
    /// </summary>
    private LazyMagic.LazyClasses.Timer soundTesting = new(2f, 1f, false);


    private Collider m_collider;

    public override string StopAnimName { get => animStop; set => animStop = value; }
    public override string MoveAnimName { get => animMoving; set { Log.Message($"Setting Anim to {value}"); animMoving = value; } }
    public string IdleAnimName => animIdle;
    public string TyingChildAnimName => animTyingChild;
    public string OswaldGrabAnimName => animOswaldGrab;
    public string OswaldGrabAnimNameLoop => animOswaldGrabLoop;
    public NavMeshAgent NavigationAgent => navigationAgent;
    /// <summary>
    /// The collider is looked up on first use and cached. If there is none, the cache stays null
    /// and the lookup repeats on every call.
    /// </summary>
    public Collider GetCollider => m_collider == null ? m_collider = GetComponent<Collider>() : m_collider;

    public void StopNavMesh()
    {
        navigationAgent.enabled = false;
    }
    protected override void Start()
    {
        base.Start();
        // With automatic traversal off, the agent will not cross off-mesh links by itself.
        navigationAgent.autoTraverseOffMeshLink = false;
    }



    public override void MoveTowardsPosition(Vector3 targetPos)
    {
        TargetPosition = targetPos;
        if (!navigationAgent.enabled)
        {
            navigationAgent.enabled = true;
        }
        // Enabling does not guarantee an active agent, for example when the GameObject is
        // inactive, so SetDestination waits for a truly active agent.
        if (navigationAgent.isActiveAndEnabled)
        {
            navigationAgent.SetDestination(targetPos);
        }
    }
    protected override void FixedUpdate()
    {
        if (navigationAgent.isActiveAndEnabled && IsMoving)
        {
            // Only the horizontal part of the desired velocity is scaled by SPEED_SCALE_X; y and z
            // pass through unchanged.
            navigationAgent.velocity = new Vector3(navigationAgent.desiredVelocity.x * SPEED_SCALE_X, navigationAgent.desiredVelocity.y, navigationAgent.desiredVelocity.z);
        }

    }

    public override float MoveSpeed { get => base.MoveSpeed; set => base.MoveSpeed = value; }
    public override Vector3 Velocity { get => !navigationAgent ? new Vector3() : navigationAgent.velocity; set { } }
    /// <summary>
    /// Moving means the agent holds a path, so this stays true even when the agent's speed is zero.
    /// </summary>
    public override bool IsMoving => navigationAgent.hasPath;

    void Update()
    {
        if (navigationAgent.isOnNavMesh)
        {
            if (IsMoving)
            {
                if (!soundTesting.Run())
                {
                    soundTesting.Reset();
                    SingletonMB<DirectionalAudioSystem>.Instance.TEST_SpawnAudioOneshot(Position);
                }
                SafeSetAction(animMoving);
                // Facing is derived from horizontal velocity only; with x at zero, the previous
                // facing is kept.
                if (navigationAgent.velocity.x != 0)
                    SetFacingDirection(new AbsoluteDirection(navigationAgent.velocity.x, 0, AbsoluteDirectionType.Any));
            }
            else
            {
                GetCustomAnimator.Speed = 1f;
                soundTesting.Reset();
                SafeSetAction(animStop);
            }
        }
    }

    public void OnAnimationEnd(string anim)
    {
        if (m_pairedActions == null || m_pairedActions.Count < 1)
            return;
        if (m_pairedActions.TryGetValue(anim, out AIActionsContainer container))
        {
            SingletonMB<ChicaController>.Instance?.ChicaActionEnded(container.actions);
        }
    }
    /// <summary>
    /// Tries up to samples random points within range of center, snapping each to NavMesh area mask
    /// 1 within 1 unit. The first hit wins. Because the counter is compared to a float, samples 2.5
    /// gives three tries (i = 0, 1, 2). With no hit, result is the current Position and the method
    /// returns false.
    /// </summary>
    public bool TryGetRandomPosition(Vector3 center, float range, out Vector3 result, float samples = 30f)
    {
        for (int i = 0; i < samples; i++)
        {
            Vector3 randomPoint = center + UnityEngine.Random.insideUnitSphere * range;
            if (NavMesh.SamplePosition(randomPoint, out NavMeshHit hit, 1.0f, 1))
            {
                result = hit.position;
                return true;
            }
        }
        result = Position;
        return false;
    }


    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(Position, 0.05f);
    }
}
