// The game's own missing type: walks a Save Them unit (a picked-up child, or the enemy) along the grid toward its target, finding the way again every so often; followers stop a step behind.
using System.Collections.Generic;
using UnityEngine;

public class GridPathfindingMovement : MonoBehaviour
{
    [SerializeField] private float m_moveSpeed = 3f;
    [SerializeField] private float m_repathInterval = 0.25f;
    [SerializeField] private float m_followDistance = 0.75f;

    private Grid_Pathfinding pathfinding;
    private Transform target;
    private SaveThem_MiniGame manager;
    private bool isFollower;
    private List<Vector3> path;
    private int pathIndex;
    private float repathTimer;

    public bool SetupComplete { get; private set; }

    /// <summary>Starts walking toward the target; a follower (a child) keeps its distance, the enemy walks right up to it.</summary>
    public void SetUpPathfinder(Grid_Pathfinding pathfinding, Transform target, SaveThem_MiniGame manager, bool isFollower)
    {
        this.pathfinding = pathfinding;
        this.target = target;
        this.manager = manager;
        this.isFollower = isFollower;
        path = null;
        repathTimer = 0f;
        SetupComplete = pathfinding != null && target != null;
    }

    private void Update()
    {
        if (!SetupComplete || !target)
            return;

        repathTimer -= Time.deltaTime;
        if (repathTimer <= 0f)
        {
            repathTimer = m_repathInterval;
            path = pathfinding.FindPath(transform.position, target.position);
            pathIndex = 0;
        }

        if (isFollower && Vector2.Distance(transform.position, target.position) <= m_followDistance)
            return;

        Vector3 destination = path != null && pathIndex < path.Count ? path[pathIndex] : target.position;
        destination.z = transform.position.z;
        transform.position = Vector3.MoveTowards(transform.position, destination, m_moveSpeed * Time.deltaTime);
        if (path != null && pathIndex < path.Count && (transform.position - destination).sqrMagnitude < 0.0001f)
            pathIndex++;
    }
}
