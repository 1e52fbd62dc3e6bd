/*
 * When enabled, raises StartTutorial only if the save has not recorded the cabinet hiding event
 * and no jumpscare has been flagged through the static JumpscareDetermined setter.
 */
using UnityEngine;
using UnityEngine.Events;

public class HidingMinigameTutorialChecker : MonoBehaviour
{
    public UnityEvent StartTutorial;

    private string EVENT_IDENTIFIER;

    /// <summary>
    /// Static, so one flag is shared by every instance and keeps its value until
    /// JumpscareDetermined sets it again.
    /// </summary>
    public static bool isJumpscareDetermined = false;

    private void OnEnable()
    {
        EVENT_IDENTIFIER = "Hiding/Cabinet";

        if (!GameSave.Current.EventsCompleted.Contains(EVENT_IDENTIFIER) && !isJumpscareDetermined)
        {
            StartTutorial.Invoke();
            Debug.Log($"Lem: {!BonnieController.IsJumpscareDetermined}");
        }
    }

    public static void JumpscareDetermined(bool flag)
    {
        isJumpscareDetermined = flag;
    }
}
