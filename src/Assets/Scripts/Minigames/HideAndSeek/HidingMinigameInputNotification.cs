/*
 * Plays a pulse animation whenever MechanicHidingMinigame raises its static OnInputInAutoMode
 * event, unsubscribing in OnDestroy.
 */
using UnityEngine;

public class HidingMinigameInputNotification : MonoBehaviour
{
    [SerializeField]
    private Animator animator;

    private void Start()
    {
        MechanicHidingMinigame.OnInputInAutoMode += Display;
    }

    private void OnDestroy()
    {
        MechanicHidingMinigame.OnInputInAutoMode -= Display;
    }

    private void Display()
    {
        animator.Play("AutoHidingMinigameNotifPulse");
    }
}
