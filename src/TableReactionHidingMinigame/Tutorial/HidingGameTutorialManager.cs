/*
 * Shows a timed instruction screen for a minigame until its completion event is saved.
 * TriggerIfFirstTime fades the screen in, waits the set number of seconds, fades it out and raises
 * the static OnClosed. MinigameWon records the event so that later runs skip the tutorial. The
 * fades are LeanTween value tweens that drive a CanvasGroup's alpha.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;

public class HidingGameTutorialManager : MonoBehaviour
{
    [SerializeField] private float seconds = 7;
    [SerializeField] private bool showText = true;
    [SerializeField] private string CompletedEventIdentifier;

    [Header("Animation")]
    private static float entranceDuration = 1;
    private static float exitDuration = 1;

    [SerializeField]
    [TextArea]
    private string InstructionText;

    [SerializeField] private GameObject TutorialScreen;
    [SerializeField] private TMP_Text TextComponent;
    [SerializeField] private CanvasGroup CanvasGroup;

    private void setText() => TextComponent.text = InstructionText;

    public static System.Action OnClosed;

    public float Duration => seconds;

    /// <summary>
    /// Keeps the on-screen text matching InstructionText while it is edited in the Inspector.
    /// </summary>
    public void OnValidate()
    {
        setText();
    }

    public void TriggerIfFirstTime()
    {
        if (IsTutorialNeeded())
        {
            setText();
            if (showText)
            {
                TutorialScreen.SetActive(true);
                FadeIn(CanvasGroup);
            }
            StartCoroutine(deactivate());
        }
    }

    /// <summary>
    /// Having no save at all counts as needing the tutorial.
    /// </summary>
    public bool IsTutorialNeeded()
    {
        return GameSave.Current == null || !GameSave.Current.EventsCompleted.Contains(CompletedEventIdentifier);
    }

    private IEnumerator deactivate()
    {
        yield return new WaitForSeconds(seconds);
        if (showText)
        {
            FadeAway(CanvasGroup);
        }
        // Raised even when showText is off, so listeners still close on time.
        OnClosed?.Invoke();
    }

    public void MinigameWon()
    {
        GameSave.Current.EventsCompleted.Add(CompletedEventIdentifier);
    }

    public static void FadeAway(CanvasGroup cg)
    {
        LeanTween.value(1f, 0f, exitDuration).setOnUpdate((float f) => cg.alpha = f);
    }

    private static void FadeIn(CanvasGroup cg)
    {
        LeanTween.value(0f, 1f, entranceDuration).setOnUpdate((float f) => cg.alpha = f);
    }
}
