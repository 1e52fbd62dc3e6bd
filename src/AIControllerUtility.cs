using System;
using ZALRIVAN;
using ZALRIVAN.AI;
using ZALRIVAN.AI.Animatronics;
using FNAF.Minigames;
using Logic;
using UnityEngine;
using UnityEngine.AI;
using InteractableObject;

public class AIControllerUtility : MonoBehaviour
{
    private static bool disabledBonnie;
    private static bool disabledChica;
    private static bool disabledPurple;

    public static string NextCinematicRoom
    {
        get => GameSave.Current?.NextCinematicRoom;
        set => GameSave.Current.NextCinematicRoom = value;
    }

    /// <summary>
    /// Sets the room where the next cinematic will happen.
    /// </summary>
    [Tooltip("Sets the room where the next cinematic will happen.")]
    public void SetNextCinematicRoom(string room)
    {
        NextCinematicRoom = room;
    }

    /// <summary>
    /// Teleports animatronics out of the cinematic area.
    /// </summary>
    /// <param name="loadedRoom">The room string of the room that has been loaded.</param>
    public static void TeleportAnimatronicsOutIfNextCinematicRoom(string loadedRoom)
    {
        if (!SingletonMB<GameManager>.Instance || String.IsNullOrEmpty(NextCinematicRoom) || NextCinematicRoom != loadedRoom) return;

        if (SingletonMB<GameManager>.Instance.SpringBonnie && SpringBonnie.CurrentRoom == NextCinematicRoom &&
            SingletonMB<GameManager>.Instance.BonnieController && SingletonMB<GameManager>.Instance.BonnieController.CurrentRoom == NextCinematicRoom)
        {
            SingletonMB<GameManager>.Instance.BonnieController.TeleportToAdjacentRoom();
            SingletonMB<GameManager>.Instance.BonnieController.SetState(AnimatronicState.Patrolling);
        }

        if (SingletonMB<GameManager>.Instance.Chica && Chica.CurrentRoom == NextCinematicRoom)
        {
            SingletonMB<GameManager>.Instance.ChicaController.TeleportToAdjacentRoom();
            SingletonMB<GameManager>.Instance.ChicaController.SetState(AnimatronicState.Patrolling);
        }
    }

    public void TryUseDoor()
    {
        SingletonMB<BonnieController>.Instance?.ForceUseDoor();
    }

    public void PauseBonnie(float duration)
    {
        SingletonMB<BonnieController>.Instance?.SetPauseDuration(duration);
    }

    public void SetReadyForNextPath()
    {
        SingletonMB<BonnieController>.Instance?.SetReadyForNextPath();
    }

    public void SetNextPath()
    {
        this.InvokeDelayed(new WaitUntil(()=>SingletonMB<BonnieController>.Instance && SingletonMB<BonnieController>.Instance.AIEnabled && !SingletonMB<BonnieController>.Instance.Uninitialized), ()=>SingletonMB<BonnieController>.Instance?.NextPatrolPath());
    }

    public void SetNextPathAndTeleport()
    {
        this.InvokeDelayed(new WaitUntil(()=>SingletonMB<BonnieController>.Instance && SingletonMB<BonnieController>.Instance.AIEnabled && !SingletonMB<BonnieController>.Instance.Uninitialized), ()=>SingletonMB<BonnieController>.Instance?.NextPatrolPath(true));
    }

    public void SetTargetPath(string targetPath)
    {
        this.InvokeDelayed(new WaitUntil(()=>SingletonMB<BonnieController>.Instance && SingletonMB<BonnieController>.Instance.AIEnabled && !SingletonMB<BonnieController>.Instance.Uninitialized), ()=>SingletonMB<BonnieController>.Instance?.TrySetPatrolPath(targetPath));
    }

    public void SetTargetPathAndTeleport(string targetPath)
    {
        this.InvokeDelayed(new WaitUntil(()=>SingletonMB<BonnieController>.Instance && SingletonMB<BonnieController>.Instance.AIEnabled && !SingletonMB<BonnieController>.Instance.Uninitialized), ()=>SingletonMB<BonnieController>.Instance?.TrySetPatrolPath(targetPath, true));
    }

    public void SetBonnieLuredRoom(string roomName)
    {
        if (NavMeshLocations.TryGetPositionOfRoom(roomName, out Vector3 position))
        {
            SingletonMB<BonnieController>.Instance.SetState(BonnieState.Lured);
            NoiseSystem.NoisePosition = position;
        }
    }
    public void StopChase()
    {
        SingletonMB<BonnieController>.Instance?.QueueStopChase();
    }
    public void ForceStopChase()
    {
        SingletonMB<BonnieController>.Instance?.ForceStopChase();
    }
    public void SetIdleDetectRange(float range)
    {
        SingletonMB<BonnieController>.Instance?.SetIdleDetectRange(range);
    }
    public void SetPatrolDetectRange(float range)
    {
        SingletonMB<BonnieController>.Instance?.SetPatrolDetectRange(range);
    }
    public void SetCurrentFrameDetectRange(float range)
    {
        SingletonMB<BonnieController>.Instance?.SetCurrentFrameDetectRange(range);
    }

    public void SetIdleAnimOverride(string anim)
    {
        SingletonMB<BonnieController>.Instance?.SetOverrideIdleAnim(anim);
    }

    public void SetStateChase()
    {
        SingletonMB<BonnieController>.Instance?.SetState(BonnieState.Chasing);
    }

    public void SetStateChaseByJumpscare()
    {
        SingletonMB<BonnieController>.Instance?.SetState(BonnieState.Chasing);
        SingletonMB<BonnieController>.Instance?.SetChaseByJumpscare();
    }

    public void SetStateSearching()
    {
        SingletonMB<BonnieController>.Instance?.SetState(BonnieState.Searching);
    }
    public void SetStatePatrolling()
    {
        SingletonMB<BonnieController>.Instance?.SetState(BonnieState.Patrolling);
    }

    public void SetDetectionState(bool tag)
    {
        SingletonMB<BonnieController>.Instance?.SetDetectionState(tag);
    }
    
    public void EnableAI()
    {
        SingletonMB<BonnieController>.Instance?.EnableAI();
    }
    public void DisableAI()
    {
        SingletonMB<BonnieController>.Instance?.DisableAI();
    }
    public void EnableAndInitializeAI()
    {
        SingletonMB<BonnieController>.Instance?.EnableAI();
        SingletonMB<BonnieController>.Instance?.TryRun();
    }

    public void RemoveFirstAction()
    {
        SingletonMB<BonnieController>.Instance?.RemoveFirstAction();
    }

    public void RemoveFirstIfIdle()
    {
        SingletonMB<BonnieController>.Instance?.RemoveFirstIfIdle();
    }
    
    public void InsertAlert(float duration)
    {
        SingletonMB<BonnieController>.Instance?.AddPriorityAction(new AIActionInfo(AIActions.IdleLaughChance, duration));
    }
    
    public void InsertPatrol(float duration)
    {
        SingletonMB<BonnieController>.Instance?.AddPriorityAction(new AIActionInfo(AIActions.RoomRoaming, duration));
    }
    
    public void InsertIdle(float duration)
    {
        SingletonMB<BonnieController>.Instance?.AddPriorityAction(new AIActionInfo(AIActions.Idle, duration));
    }
    public void InsertIdleLaugh(float duration)
    {
        SingletonMB<BonnieController>.Instance?.AddPriorityAction(new AIActionInfo(AIActions.IdleLaugh, duration));
    }
    public void InsertIdleLaughChance(float duration)
    {
        SingletonMB<BonnieController>.Instance?.AddPriorityAction(new AIActionInfo(AIActions.IdleLaughChance, duration));
    }
    public void InsertGoTowardsPlayerSlowly(float duration)
    {
        SingletonMB<BonnieController>.Instance?.AddPriorityAction(new AIActionInfo(AIActions.GoToPlayerSlow, duration));
    }

    public void TeleportToTarget(Transform target)
    {
        TeleportToTarget(target.position);
    }
    public void TeleportToTarget(Vector3 position)
    {
        SingletonMB<BonnieController>.Instance?.ClearDoorActions();
        SingletonMB<GameManager>.Instance?.SpringBonnie?.NavigationAgent?.Warp(position);
    }
    public void TeleportToTargetAndFaceOswald(Transform target)
    {
        SingletonMB<BonnieController>.Instance?.ClearDoorActions();
        
        SingletonMB<GameManager>.Instance?.SpringBonnie?.NavigationAgent?.Warp(target.position);
        SingletonMB<GameManager>.Instance?.SpringBonnie?.SetFacingDirection(SingletonMB<GameManager>.Instance.Oswald.Position.x - target.position.x < 0 ? "W" : "E");
    }
    public void TeleportToRoom(string roomName)
    {
        Log.Error($"[AIControllerUtility] Teleport Bonnie to room {roomName}");
        if (NavMeshLocations.TryGetPositionOfRoom(roomName, out Vector3 position))
        {
            SingletonMB<BonnieController>.Instance?.ClearDoorActions();
            
            if (NavMesh.SamplePosition(position, out var hit, 10f, -1))
            {
                position = hit.position;
            }
            
            Log.Error($"[AIControllerUtility] Trying to teleport Bonnie to {roomName} on {position}");
            SingletonMB<GameManager>.Instance?.SpringBonnie?.NavigationAgent?.Warp(position);
            SingletonMB<BonnieController>.Instance?.ForceSetCurrentRoom(roomName);
        }
    }
    public void TeleportToPlayerRoom()
    {
        TeleportToRoom(SingletonMB<LocationManager>.Instance.CurrentRoomName);
    }
    public void TeleportPlayerToTarget(Transform target)
    {
        SingletonMB<GameManager>.Instance?.Oswald?.SetPosition(target.position);
    }
    public void TeleportTargetToPlayer(Transform target)
    {
        target.position = SingletonMB<GameManager>.Instance?.Oswald?.Position ?? target.position;
    }
    public void SetPlayerInactive()
    {
        SingletonMB<GameManager>.Instance?.DisablePlayerAndCacheDirection();
    }
    public void SetPlayerActive()
    {
        SingletonMB<GameManager>.Instance?.EnablePlayerAndUseCachedDirection();
    }
    public void SetBonnieInactive()
    {
        SingletonMB<GameManager>.Instance?.SpringBonnie?.gameObject?.SetActive(false);
    }
    public void SetBonnieActive()
    {
        SingletonMB<GameManager>.Instance?.SpringBonnie?.gameObject?.SetActive(true);
    }
    public void SetChicaInactive()
    {
        SingletonMB<GameManager>.Instance?.Chica?.gameObject?.SetActive(false);
    }
    public void SetChicaActive()
    {
        SingletonMB<GameManager>.Instance?.Chica?.gameObject?.SetActive(true);
    }
    public void SetPurpleBonnieInactive()
    {
        SingletonMB<GameManager>.Instance?.PurpleBonnie?.gameObject?.SetActive(false);
    }
    public void SetPurpleBonnieActive()
    {
        SingletonMB<GameManager>.Instance?.PurpleBonnie?.gameObject?.SetActive(true);
    }
    public void TeleportBonnieToPlayerAndPause()
    {
        var oswald = SingletonMB<GameManager>.Instance?.Oswald?.GetComponent<Transform>();
        if(oswald != null)
        {
            if(!GameManager.IsGodeMode) NoxCommandList.OswaldGodMode();
            TeleportToTarget(oswald);
            InsertIdle(float.MaxValue);
        }
    }
    public void UnpauseBonnieAndChase()
    {
        SetStateSearching();
        SetStateChase();
    }
    public void PauseBonnie()
    {
        InsertIdle(float.MaxValue);
    }
    public void UnpauseBonnie()
    {
        SingletonMB<BonnieController>.Instance?.RemoveFirstIfIdle();
    }
    public void ResetBonnie()
    {
        SingletonMB<BonnieController>.Instance?.ClearActions();
    }

    public void FinishEnteringDoor()
    {
        SingletonMB<BonnieController>.Instance?.DoorTeleportReset();
        SingletonMB<BonnieController>.Instance?.CloseDoor();
    }

    public void setPlayerAnimation(string animationName)
    {
        AdventurePC.Instance.GetCustomAnimator.Action = animationName;
    }

    /// <summary>
    /// Disable all animatronic AI's at the end of Bonnie's Scare.
    /// </summary>
    public void DisableAllAnimatronicsAI()
    {
        if (SingletonMB<BonnieController>.Instance && SingletonMB<BonnieController>.Instance.AIEnabled)
        {
            this.InvokeDelayed(new WaitUntil(() => !SingletonMB<BonnieController>.Instance.IsAtDoor), () =>
            {
                disabledBonnie = true;
                SingletonMB<BonnieController>.Instance.DisableAI();
            });
        }

        if (SingletonMB<ChicaController>.Instance && SingletonMB<ChicaController>.Instance.AIEnabled)
        {
            this.InvokeDelayed(new WaitUntil(() => !SingletonMB<ChicaController>.Instance.IsAtDoor), () =>
            {
                disabledChica = true;
                SingletonMB<ChicaController>.Instance.DisableAI();
            });
        }

        if (SingletonMB<PurpleBonnieController>.Instance && SingletonMB<PurpleBonnieController>.Instance.AIEnabled)
        {
            disabledPurple = true;
            SingletonMB<PurpleBonnieController>.Instance.DisableAI();
        }
    }

    /// <summary>
    /// Reenables the animatronic AI's that were disabled by DisableAllAnimatronicsAI.
    /// </summary>
    public void ReenableAnimatronicsAI()
    {
        if (disabledBonnie)
        {
            disabledBonnie = false;
            SingletonMB<BonnieController>.Instance.EnableAI();
        }

        if (disabledChica)
        {
            disabledChica = false;
            SingletonMB<ChicaController>.Instance.EnableAI();
        }

        if (disabledPurple)
        {
            disabledPurple = false;
            SingletonMB<PurpleBonnieController>.Instance.EnableAI();
        }
    }

    public void HideChaseEffect()
    {
        SingletonMB<NoiseSystem>.Instance.HideChaseEffect();
    }
}
