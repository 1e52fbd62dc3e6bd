/*
 * Controls a general NPC whose movement runs through its own serialized NavMeshAgent. Update
 * chooses the move or stop animation and the facing from whether the agent holds a path. State
 * changes go to the assigned NPCController: talk and roam requests set a flag and a state,
 * animation ends listed in m_pairedActions report their AI actions, and touching an object tagged
 * "Oswald" idles the NPC unless the controller is at a door. Unlike Chica, MoveSpeed keeps the
 * base value rather than the agent's speed.
 */
using LazyMagic.LazyClasses;
using System;
using UnityEngine;
using UnityEngine.AI;

public class NPC : AdventureNPC
{
    [SerializeField]
    [Range(0f, 100f)]
    float voFrequencyPercentage = 50f;
    public string CurrentRoom;

    [SerializeField]
    float walkSpeed;

    [SerializeField]
    bool isTalking;

    [SerializeField]
    string animIdle;

    [SerializeField]
    string animTalk;

    [SerializeField]
    string animWalk;

    [SerializeField]
    string animOpenDoorVertical;

    [SerializeField]
    string animOpenDoorWalkVertical;

    [SerializeField]
    string animOpenDoorHorizontal;

    [SerializeField]
    string animOpenDoorWalkHorizontal;

    /// <summary>
    /// Maps an animation name to the AI actions that OnAnimationEnd reports to the controller.
    /// </summary>
    [SerializeField]
    SerializableDictionary<string, AIActionsContainer> m_pairedActions;

    [Serializable]
    public class AIActionsContainer
    {
        public ZALRIVAN.AI.AIActions[] actions;
    }
    [SerializeField]
    NavMeshAgent navigationAgent;

    /// <summary>
    /// Required: OnAnimationEnd, TryToTalk, TryToRoam and OnCollisionEnter use it without a null
    /// check.
    /// </summary>
    [SerializeField]
    NPCController nPCController;

    public AudioClipRandomizer OpenDoorSFX;
    public AudioClipRandomizer CloseDoorSFX;

    public override string StopAnimName
    {
        get => animStop;
        set => animStop = value;
    }

    public override string MoveAnimName
    {
        get => animMoving;
        set
        {
            // Logs every assignment of the moving animation.
            Log.Message($"Setting Anim to {value}");
            animMoving = value;
        }
    }

    public float WalkSpeed => walkSpeed;

    public bool IsTalking => isTalking;

    public string IdleAnimName => animIdle;

    public string TalkAnimName => animTalk;

    public string WalkAnimName => animWalk;

    public string OpenDoorVerticalAnimName => animOpenDoorVertical;

    public string OpenDoorWalkVerticalAnimName => animOpenDoorWalkVertical;

    public string OpenDoorHorizontalAnimName => animOpenDoorHorizontal;

    public string OpenDoorWalkHorizontalAnimName => animOpenDoorWalkHorizontal;

    public NavMeshAgent NavigationAgent => navigationAgent;

    [Tooltip("A component that helps navigate through nav mesh.")]
    [SerializeField]
    ProximityTrigger m_proximityTrigger;
    public ProximityTrigger ProximityTrigger => m_proximityTrigger;

 

    public void StopNavMesh()
    {
        navigationAgent.enabled = false;
    }

    protected override void Start()
    {
        base.Start();
        // The agent will not cross off-mesh links by itself.
        navigationAgent.autoTraverseOffMeshLink = false;
    }

    /// <summary>
    /// TargetPosition is always stored. The destination is set only when the agent and its
    /// GameObject are active, and the agent is re-enabled after StopNavMesh.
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
    /// Ignores the nav mesh and moves at 80% of the base moveSpeed, not the agent's speed; a
    /// moveSpeed of 2 gives 1.6 units per second.
    /// </summary>
    public void MoveTowardsPositionUsingTransform(Vector3 targetPos)
    {
        TargetPosition = targetPos;
        
        var dir = (targetPos - transform.position).normalized;
        transform.position += dir * moveSpeed * Time.deltaTime * 0.8f;
    }

    protected override void FixedUpdate()
    {
        if (navigationAgent.isActiveAndEnabled && IsMoving)
        {
            // Scales only the x part of the desired velocity by SPEED_SCALE_X.
            navigationAgent.velocity = new Vector3(navigationAgent.desiredVelocity.x * SPEED_SCALE_X, navigationAgent.desiredVelocity.y, navigationAgent.desiredVelocity.z);
        }
    }

    public override float MoveSpeed
    {
        get => base.MoveSpeed;
        set => base.MoveSpeed = value;
    }

    /// <summary>
    /// Writes are ignored. Reads return the agent's velocity, or zero without an agent.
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

        // Off the nav mesh, animation and facing are left as they were.
        if (navigationAgent.isOnNavMesh)
        {
            if (IsMoving)
            {
                
                SafeSetAction(animMoving);
                // Facing follows only nonzero horizontal velocity.
                if (navigationAgent.velocity.x != 0)
                {
                    SetFacingDirection(new AbsoluteDirection(navigationAgent.velocity.x, 0));
                }
            }
            else
            {
                GetCustomAnimator.Speed = 1;
                SafeSetAction(animStop);
            }
        }
    }

    /// <summary>
    /// Empty maps and unlisted names are ignored; a listed name passes its actions to
    /// NPCActionEnded.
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
            nPCController.NPCActionEnded(container.actions);
        }
    }

    /// <summary>
    /// Up to samples random points within range of center are snapped to the nav mesh within 1
    /// unit. The first hit wins; otherwise result is the current position.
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

    /// <summary>
    /// TryToTalk and TryToRoam keep the serialized isTalking flag in step with the controller state
    /// they request.
    /// </summary>
    public void TryToTalk()
    {
        isTalking = true;
        nPCController.SetState(NPCState.Talking);
    }

    public void TryToRoam()
    {
        isTalking = false;
        nPCController.SetState(NPCState.Roaming);
    }

    /// <summary>
    /// Collisions are ignored while the controller reports being at a door. Otherwise, contact with
    /// an object tagged Oswald calls SetStateIdle(true).
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        if (nPCController.IsAtDoor)
        {
            return;
        }

        if (collision.gameObject.CompareTag("Oswald"))
        { 
            nPCController.SetStateIdle(true); 
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(Position, 0.05f);
    }
}
