/*
 * Nav-mesh NPC that follows Oswald. Each frame, Update switches between Idle and Following using
 * two distance thresholds, steers through the NavMeshAgent while following, and picks the move or
 * stop animation from the resulting velocity. The agent only plans the path: MoveTowardsPosition
 * feeds its desired velocity into the base Move and then zeroes the agent's own velocity.
 * StopNavMesh disables the agent, and the next MoveTowardsPosition re-enables it.
 */
using UnityEngine;
using UnityEngine.AI;

public class EscortKid : AdventureNPC
{
    public enum KidState
    {
        Idle,
        Moving,
        Hidden,
        Hiding,
        Unhiding
    }

    public enum KidMode
    {
        Idle,
        Following,
        Hiding
    }

    public enum KidType
    {
        Night1,
        Night2,
        Night3,
        Night4,
        Night5
    }

    /// <summary>
    /// Starts in Following so the kid heads for Oswald on the first frame.
    /// </summary>
    private KidMode kidMode = KidMode.Following; 

    [SerializeField] private float walkSpeed;
    [SerializeField] private float runSpeed;
    [SerializeField] private string animIdle;
    [SerializeField] private string animMove;
    [SerializeField] private KidType kidType;
    [SerializeField] private NavMeshAgent navigationAgent; 

    private KidState kidState; 
    private Vector3 m_targetPosition;

    public void StopNavMesh()
    {
        navigationAgent.enabled = false;
    }

    protected override void Start()
    {
        base.Start();
        // With auto-traversal off, the agent does not cross off-mesh links by itself.
        navigationAgent.autoTraverseOffMeshLink = false;
    }

    public override void MoveTowardsPosition(Vector3 targetPos)
    {
        TargetPosition = targetPos;

        if (!navigationAgent.enabled)
        {
            navigationAgent.enabled = true;
        }

        navigationAgent.SetDestination(targetPos);
        Move(navigationAgent.desiredVelocity, moveSpeed);
        // Zeroing the agent's velocity stops it adding motion of its own, so movement comes from
        // Move.
        navigationAgent.velocity = Vector3.zero;
    }

    void Update()
    {
        switch (kidMode)
        {
            case KidMode.Idle:
                m_targetPosition = SingletonMB<GameManager>.Instance.Oswald.Position;
                // Idle turns into Following past 0.35 units, and Following turns into Idle under
                // 0.25. Between the two, the current mode is kept; for example, at 0.3 units an
                // idle kid stays idle and a following kid keeps walking.
                if (Vector3.Distance(transform.position, m_targetPosition) > 0.35f)
                {
                    kidMode = KidMode.Following;
                }
                else
                {
                    // While idle, the kid is stopped and its agent switched off every frame until
                    // Oswald moves away.
                    moveSpeed = 0f;
                    Stop();
                    StopNavMesh();
                }
                break;
            case KidMode.Following:
                m_targetPosition = SingletonMB<GameManager>.Instance.Oswald.Position;
                if (Vector3.Distance(transform.position, m_targetPosition) < 0.25f)
                {
                    kidMode = KidMode.Idle;
                }
                else
                {
                    moveSpeed = walkSpeed;
                    MoveTowardsPosition(m_targetPosition);
                }
                break;
        }

        if (navigationAgent.isOnNavMesh)
        {
            if (Velocity != Vector3.zero)
            {
                SafeSetAction(animMoving);

                // Facing changes only on horizontal movement, so purely vertical motion keeps the
                // last facing.
                if (Velocity.x != 0)
                {
                    SetFacingDirection(new AbsoluteDirection(Velocity.x, 0, AbsoluteDirectionType.Any));
                }
            }
            else
            {
                GetCustomAnimator.Speed = 1.0f;
                SafeSetAction(animStop);
            }
        }
    }
}
