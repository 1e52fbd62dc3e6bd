/*
 * Recomputes a navmesh path from this object to the player about once a second and draws it each
 * frame as red debug lines. The target is the nearest navmesh point within 10 units of the player,
 * or the player's raw position when none is found.
 */
using UnityEngine;
using UnityEngine.AI;

public class PrototypeEnemyFollow : MonoBehaviour
{
    public Transform Player;
    public NavMeshAgent Agent;
    private NavMeshPath Path;
    private float elapsed = 0.0f;
    private Vector3 Target;
    private Vector3 Velocity;

    void Start()
    {
        Path = new NavMeshPath();
    }

    void Update()
    {
        if (NavMesh.SamplePosition(Player.transform.position, out NavMeshHit hit, 10f, NavMesh.AllAreas))
        {
            Target = hit.position;
        }
        else
        {
            Target = Player.transform.position;
        }

        // Update the way to the goal every second.
        elapsed += Time.deltaTime;
        if (elapsed > 1.0f)
        {
            // Subtracting 1 instead of zeroing keeps the leftover time, so the one-second rhythm
            // doesn't drift.
            elapsed -= 1.0f;
            NavMesh.CalculatePath(transform.position, Target, NavMesh.AllAreas, Path);
        }

        for (int i = 0; i < Path.corners.Length - 1; i++)
            Debug.DrawLine(Path.corners[i], Path.corners[i + 1], Color.red);
    }
}
