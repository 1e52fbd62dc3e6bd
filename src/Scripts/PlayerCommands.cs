/*
 * Static helpers that control the adventure player character. Most of them defer their work
 * through EasySingleton until AdventurePC.Instance exists, so they can be called before the player
 * has spawned.
 */
using UnityEngine;

public class PlayerCommands : MonoBehaviour
{
    public static void Stop() => AdventurePC.Instance?.Stop();

    public static void StopWhenActive()
    {
        EasyUnityInternals.EasySingleton.GetInstance.InvokeDelayed(new WaitUntil(() => AdventurePC.Instance), () =>
        {
            AdventurePC.Instance?.Stop();
        });
    }

    public static void FaceTowards(Transform target)
    {
        EasyUnityInternals.EasySingleton.GetInstance.InvokeDelayed(new WaitUntil(() => AdventurePC.Instance), () =>
        {
            // A player left of the target faces Right; an equal or greater x faces Left. Example:
            // player at x 2 and target at x 5 gives Right.
            AdventurePC.Instance.FacingDirection = AdventurePC.Instance.Position.x < target.position.x ? AbsoluteDirectionEnum.Right : AbsoluteDirectionEnum.Left;
        });
    }

    public static void FaceTowards(string targetDirection)
    {
        EasyUnityInternals.EasySingleton.GetInstance.InvokeDelayed(new WaitUntil(() => AdventurePC.Instance), () =>
        {
            AdventurePC.Instance?.SetFacingDirection(targetDirection);
        });
    }

    public static void FaceTowardsByFlip(string targetDirection)
    {
        EasyUnityInternals.EasySingleton.GetInstance.InvokeDelayed(new WaitUntil(() => AdventurePC.Instance), () =>
        {
            AdventurePC.Instance?.SetFacingDirection(new AbsoluteDirection(targetDirection));
        });
    }

    public static void ToggleFlashlight()
    {
        // Unlike the deferred helpers, this runs immediately and goes through GameManager's Oswald
        // instead of AdventurePC.
        SingletonMB<GameManager>.Instance.Oswald.ToggleFlashlight();
    }
}
