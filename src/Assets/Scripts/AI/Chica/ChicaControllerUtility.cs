using ZALRIVAN;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Utility script that helps controls Chica's AI behavior.
/// </summary>
public class ChicaControllerUtility : MonoBehaviour
{
    // AI ==========
    public static void EnableAI()
    {
        // Each call looks the controller up again and does nothing when no instance exists.
        SingletonMB<ChicaController>.Instance?.EnableAI();
    }

    public void DisableAI()
    {
        SingletonMB<ChicaController>.Instance?.DisableAI();
    }

    public static void EnableAIAndRun()
    {
        SingletonMB<ChicaController>.Instance?.EnableAI();
        // AI is enabled before TryRun is asked to start it.
        SingletonMB<ChicaController>.Instance?.TryRun();
    }

    // AI Patrolling ==========================
    public static void SetNextPath()
    {
        // Delay the action until Chica exists, is enabled and is initialized.
        EasyUnityInternals.EasySingleton.GetInstance.InvokeDelayed(new WaitUntil(() =>
        {
            // Checked every frame until true; Unity's bool conversion also treats a destroyed
            // controller as absent. The action runs once.
            return SingletonMB<ChicaController>.Instance && SingletonMB<ChicaController>.Instance.AIEnabled && !SingletonMB<ChicaController>.Instance.Uninitialized;
        }),
        () =>
        {
            SingletonMB<ChicaController>.Instance?.NextPatrolPath();
        });
    }

    public static void SetNextPathSatisfied()
    {
        // Delay the action until Chica exists, is enabled and is initialized.
        EasyUnityInternals.EasySingleton.GetInstance.InvokeDelayed(new WaitUntil(() =>
        {
            return SingletonMB<ChicaController>.Instance && SingletonMB<ChicaController>.Instance.AIEnabled && !SingletonMB<ChicaController>.Instance.Uninitialized;
        }),
        () =>
        {
            SingletonMB<ChicaController>.Instance?.NextPatrolPathButSatisfied();
        });
    }

    public static void TeleportToRoom(string roomName)
    {
        Vector3 position;
        if (NavMeshLocations.TryGetPositionOfRoom(roomName, out position))
        {
            // Pending door actions are dropped only when the room name resolves to a position.
            SingletonMB<ChicaController>.Instance?.ClearDoorActions();

            // Snap the room position onto the navmesh within 10 units; if no point is found, the
            // room position is used unchanged.
            if (NavMesh.SamplePosition(position, out NavMeshHit navMeshHit, 10.0f, NavMesh.AllAreas))
            {
                position = navMeshHit.position;
            }

            SingletonMB<GameManager>.Instance?.ChicaController?.GetChica?.NavigationAgent?.Warp(position);
        }
    }

    /// <summary>
    /// Teleports Chica agent toward the gameobject, ONLY IF they are within the range of the navmesh of this location.
    /// </summary>
    /// <param name="obj"></param>
    public static void TeleportToObject(GameObject obj)
    {
        SingletonMB<ChicaController>.Instance?.ClearDoorActions();

        Vector3 position = Vector3.zero;
        if (NavMesh.SamplePosition(obj.transform.position, out NavMeshHit navMeshHit, 10.0f, NavMesh.AllAreas))
        {
            position = navMeshHit.position;
        }

        SingletonMB<GameManager>.Instance?.ChicaController?.GetChica?.NavigationAgent?.Warp(position);
    }

    /// <summary>
    /// ONLY IF CHICA IS ENABLED.
    /// Lures Chica to perform an Idle action at the gameobject's position.
    /// </summary>
    /// <param name="obj"></param>
    public static void LureAtGameObject(GameObject obj)
    {
        // Unity's bool conversion skips both a missing and a destroyed controller.
        if (SingletonMB<ChicaController>.Instance)
        {
            SingletonMB<ChicaController>.Instance.SetLuredPosition(obj.transform.position);
        }
    }

    public void InsertIdle(float duration)
    {
        SingletonMB<ChicaController>.Instance?.AddPriorityAction(
            new AIActionInfo(ZALRIVAN.AI.AIActions.Idle, duration, 4.0f));
    }

    public void InsertPatrol(float duration)
    {
        SingletonMB<ChicaController>.Instance?.AddPriorityAction(
            new AIActionInfo(ZALRIVAN.AI.AIActions.GoPatrolling, duration, 4.0f));
    }

    public void PauseChica()
    {
        // A float.MaxValue duration keeps this idle in place until UnpauseChica removes it.
        InsertIdle(float.MaxValue);
    }

    public void UnpauseChica()
    {
        SingletonMB<ChicaController>.Instance?.RemoveFirstIfIdle();
    }

    /// <summary>
    /// Reset chica's actions but keep the current position.
    /// </summary>
    public void SoftResetChica()
    {
        // No null check here, so this requires a ChicaController instance.
        SingletonMB<ChicaController>.Instance.ClearActions();
        SingletonMB<ChicaController>.Instance.TryRun();
    }
}
