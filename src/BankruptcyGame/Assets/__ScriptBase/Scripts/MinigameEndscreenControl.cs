/*
 * Controls a mini-game's end screen as an input listener reporting priority 10000. Begin marks it
 * started, activates it, rebuilds its layouts and fades it in. After that, the interact input ends
 * the mini-game once and the run input takes a screenshot. Both handlers return false while the
 * screen has not begun, is not fully opaque or has already exited. Otherwise they return
 * DefaultInputConsumption, which is true.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;


public class MinigameEndscreenControl : SingletonInputListener<MinigameEndscreenControl>
{
    [SerializeField] public CanvasGroup MyCanvasGroup;
    [SerializeField] private CanvasGroup PanelToDisappear;
    [SerializeField] private ScreenshotTaker Screenshotter;
    [SerializeField] private GameObject ScreenshotNotification;
    [SerializeField] private BaseMinigame MinigameManager;

    [SerializeField] private bool singleScreenshotAllowed = true;

    [SerializeField] private bool wasScreenshotTaken = false;
    [SerializeField] private bool isTakingScreenshot = false;

    [SerializeField] private bool hasBegun = false;
    [SerializeField] private bool hasExited = false;

    [SerializeField] private GameObject[] disableOnScreenshot;
    [SerializeField] private GameObject[] activateOnScreenshot;



    [SerializeField] UnityEvent _OnEndMinigame;

    public override int Priority => 10000;

    /// <summary>
    /// This is an exact comparison, so input stays blocked until the fade-in tween has set alpha to
    /// 1.
    /// </summary>
    private bool hasFadedIn => MyCanvasGroup.alpha == 1;
    public override bool DefaultInputConsumption => true;

    public void Begin()
    {
        hasBegun = true;
        gameObject.SetActive(true);
        // Layouts are rebuilt right after activation so their sizes are correct before the
        // fade-in.
        foreach (LayoutGroup lg in MyCanvasGroup.GetComponentsInChildren<LayoutGroup>())
        {
            if (lg.GetRectTransform() != null)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(lg.GetRectTransform());
            }
        }
        StartCoroutine(TransitionIn());
    }

    public override bool OnInteractInput(InputAction.CallbackContext ctx)
    {
        if (!hasBegun)
        {
            return false;
        }
        if (!hasFadedIn)
        {
            return false;
        }
        if (hasExited)
        {
            return false;
        }

        // Exit waits until a screenshot has finished, so the objects hidden for it are restored
        // first.
        if (isTakingScreenshot)
        {
            return false;
        }

        if (ctx.started)
        {
            ExitMinigame();
        }

        return DefaultInputConsumption;
    }

    public override bool OnRunInput(InputAction.CallbackContext ctx)
    {
        if (!hasBegun)
        {
            return false;
        }
        if (!hasFadedIn)
        {
            return false;
        }
        // With singleScreenshotAllowed set, only the first run press takes a shot; later presses
        // return false.
        if (wasScreenshotTaken && singleScreenshotAllowed)
        {
            return false;
        }
        if (hasExited)
        {
            return false;
        }
        if (ctx.started)
        {
            StartCoroutine(ProcessScreenshot());
            // The flag is set as the coroutine starts rather than after the capture, so a later
            // press is refused even while the capture is running.
            wasScreenshotTaken = true;
        }
        return DefaultInputConsumption;
    }

    private IEnumerator ProcessScreenshot()
    {
        isTakingScreenshot = true;
        // Objects hidden here come back only if they are also listed in activateOnScreenshot.
        foreach (GameObject go in disableOnScreenshot)
        {
            go.SetActive(false);
        }
        ScreenshotFeedbackControl.ActivateFrame();

        Screenshotter.Capture();
        // Waits two frames after the capture call before the feedback and the restore.
        yield return null;
        yield return null;

        ScreenshotFeedbackControl.Feedback();
        foreach (GameObject go in activateOnScreenshot)
        {
            go.SetActive(true);
        }

        isTakingScreenshot = false;

    }

    private void screenshotFeedback()
    {
        ScreenshotNotification.SetActive(true);
    }

    private void ExitMinigame()
    {
        hasExited = true;
        // Without a GameManager, it sets single-scene loading and queues this scene's name in
        // BaseMinigame.QueuedCinematics before ending.
        if(!SingletonMB<GameManager>.Instance)
        {
            SceneFader.LoadSceneMode = LoadSceneMode.Single;
            BaseMinigame.QueuedCinematics = gameObject.scene.name;

        }
        _OnEndMinigame?.Invoke();
        MinigameManager.EndMinigame();
    }

    IEnumerator TransitionIn()
    {
        // Waits 1 s, then fades this group in and the optional panel out over 1 s each, so input
        // is accepted about 2 s after Begin.
        yield return new WaitForSeconds(1);
        LeanTween.alphaCanvas(MyCanvasGroup, 1, 1);
        if(PanelToDisappear != null)
        {
            LeanTween.alphaCanvas(PanelToDisappear, 0, 1);
        }

    }
}
