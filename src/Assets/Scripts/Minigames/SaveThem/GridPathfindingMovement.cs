// The game's own type: a Save Them unit that walks the grid after its target, a rescued child after the one before it or the enemy after the player.
using System.Collections.Generic;
using UnityEngine;

public class GridPathfindingMovement : MonoBehaviour
{
    [SerializeField] private float moveSpeed = 3f;
    [SerializeField] private float repathSeconds = 0.25f;
    [Tooltip("A follower stops this many cells behind its target")]
    [SerializeField] private int followCells = 1;

    private Grid_Pathfinding pathfinding;
    private Transform target;
    private SaveThem_MiniGame game;
    private bool isFollower;
    private List<Vector3> path;
    private float repathTimer;

    public bool SetupComplete { get; private set; }

    public void SetUpPathfinder(Grid_Pathfinding pathfinding, Transform target, SaveThem_MiniGame game, bool isFollower)
    {
        this.pathfinding = pathfinding;
        this.target = target;
        this.game = game;
        this.isFollower = isFollower;
        // Update does nothing until both a pathfinder and a target are given.
        SetupComplete = pathfinding != null && target != null;
        repathTimer = 0f;
    }

    private void Update()
    {
        if (!SetupComplete || target == null)
            return;
        // While the minigame is not active, the unit stands still and its repath timer is held.
        if (game != null && game.gameState != BaseMinigame.MiniGameState.Active)
            return;

        repathTimer -= Time.deltaTime;
        // The timer starts at zero, so the first active frame finds a path at once; after that the
        // path is rebuilt every repathSeconds, dropping the rest of the old one.
        if (repathTimer <= 0f)
        {
            repathTimer = repathSeconds;
            path = pathfinding.FindPath(transform.position, target.position);
        }

        // The path ends at the target's cell, so a follower with followCells 1 halts once the
        // target is one cell away, while a non-follower walks into the target's cell.
        if (path == null || path.Count == 0 || (isFollower && path.Count <= followCells))
            return;

        var next = path[0];
        next.z = transform.position.z;
        transform.position = Vector3.MoveTowards(transform.position, next, moveSpeed * Time.deltaTime);
        if ((transform.position - next).sqrMagnitude < 0.0001f)
            path.RemoveAt(0);
    }
}
