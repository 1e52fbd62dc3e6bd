using System.Collections;
using UnityEngine;

/// <summary>
/// This script will enable/disbale the assigned Canvas based on whether the game is paused or not.
/// </summary>
public class CanvasUpdateOnPausedTag : MonoBehaviour
{
    /// <summary>
    /// The Canvas that will be enabled on the pause screen.
    /// </summary>
    public Canvas targetCanvas;

    /// <summary>
    /// The Coroutine that will handle the actions in realtime.
    /// </summary>
    private Coroutine toggleCoroutine;

    /// <summary>
    /// How long it should be before the <see cref="targetCanvas"/> should be enabled/disabled.
    /// </summary>
    public float showDelay = 0.5f;

    private void Start()
    {
        // These listeners are added in Start and removed in OnDestroy, so they keep firing while
        // this object is disabled. Opening the phone halts the loop and forces the canvas on.
        // Closing it starts a new loop.
        MechanicPhoneDialing.PhoneOpened.AddListener(StopToggleCoroutine);
        MechanicPhoneDialing.PhoneClosed.AddListener(ResetCoroutine);
    }

    private void OnDestroy()
    {
        MechanicPhoneDialing.PhoneOpened.RemoveListener(StopToggleCoroutine);
        MechanicPhoneDialing.PhoneClosed.RemoveListener(ResetCoroutine);
    }

    /// <summary>
    /// Each enable starts a new toggle loop. Each disable stops it and leaves the canvas enabled.
    /// </summary>
    private void OnEnable()
    {
        ResetCoroutine();
    }

    private void OnDisable()
    {
        StopToggleCoroutine();
    }

    /// <summary>
    /// A coroutine that handles the toggling of a target canvas during a game pause.
    /// Waits for the game to be unpaused, then shows the canvas after a delay.
    /// Waits for the game to be paused, then hides the canvas.
    /// </summary>
    public IEnumerator ToggleOnPause()
    {
        while (true)
        {
            // The existence of PausedTag.Instance is the pause flag. The canvas appears showDelay
            // seconds (scaled time) after it disappears and hides as soon as one exists again.
            yield return new WaitUntil(() => !PausedTag.Instance);
            yield return new WaitForSeconds(showDelay);
            targetCanvas.enabled = true;

            yield return new WaitUntil(() => PausedTag.Instance);
            targetCanvas.enabled = false;
        }
    }

    /// <summary>
    /// Stops the <see cref="toggleCoroutine"/> and sets the <see cref="targetCanvas"/> to be enabled.
    /// </summary>
    private void StopToggleCoroutine()
    {
        // The canvas is left enabled whatever the current pause state.
        StopCoroutine(toggleCoroutine);
        targetCanvas.enabled = true;
    }

    /// <summary>
    /// Starts the <see cref="toggleCoroutine"/>.
    /// </summary>
    private void ResetCoroutine()
    {
        toggleCoroutine = StartCoroutine(ToggleOnPause());
    }
}
