/*
 * Static helpers that forward calls to the player's controller and character. Most of them do
 * nothing when the current PlayerController is not an OswaldController or the singletons are
 * missing. Stop and OswaldIsHidden access GameManager.Instance.Oswald directly, with no such
 * checks.
 */
using UnityEngine;

public class OswaldControllerUtility : MonoBehaviour
{
    public static void SetInputProcessing(bool flag)
    {
        (PlayerController.Instance as OswaldController)?.SetProcess(flag);
    }

    public static void QueueAction(string action)
    {
        (AdventurePC.Instance as Oswald)?.GetCustomAnimator.Enqueue(action);
    }

    public static void ApplyFallback()
    {
        OswaldController controller = PlayerController.Instance as OswaldController;
        if (controller != null && GameManager.Instance && GameManager.Instance.Oswald)
        {
            // With no fallback instance present, the character stops running and the move input
            // becomes zero.
            GameManager.Instance.Oswald.IsRunning = OswaldControllerFallback.Instance?.PlayerRun ?? false;
            controller.MoveInput = new AbsoluteDirection(OswaldControllerFallback.Instance?.MoveInput ?? UnityEngine.Vector2.zero, AbsoluteDirectionType.Any);
        }
    }

    public static void ToggleInputBlocker(bool flag)
    {
        (PlayerController.Instance as OswaldController)?.ToggleCharacterInputBlockerEnabled(flag);
    }

    public static void ToggleForceCantMove(bool flag)
    {
        (PlayerController.Instance as OswaldController)?.ToggleForceCantMove(flag);
    }

    public static void ToggleInputConsumptionState(bool flag)
    {
        (PlayerController.Instance as OswaldController)?.ToggleDefaultConsumption(flag);
    }

    public static void Stop()
    {
        GameManager.Instance.Oswald.Stop();
    }

    public static void FreezeInPlace(bool isFreeze)
    {
        // True maps to a duration of 5 and false to 0, passed on to the float overload.
        FreezeInPlace(isFreeze ? 5 : 0);
    }

    public static void FreezeInPlace(float duration)
    {
        // The duration is set before the recover timer is reset, so the reset uses the new value.
        GameManager.Instance?.Oswald?.SetTripDuration(duration);
        GameManager.Instance?.Oswald?.TripRecoverTimer.ResetAndSimulateRun();
    }

    public static void SetRunBlock(bool flag)
    {
        GameManager.Instance?.Oswald?.SetRunBlock(flag);
    }

    public static void SetRunForced(bool flag)
    {
        GameManager.Instance?.Oswald?.SetRunForced(flag);
    }

    public static void OswaldIsHidden(bool flag)
    {
        if (flag) GameManager.Instance.Oswald.SetHidden();
        else GameManager.Instance.Oswald.SetVisible();
    }
}
