using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Events;
using System.Collections;
using LazyMagic;

/// <summary>
/// Facilitates the splash window before going into the frontend
/// </summary>
public class SplashScreen : SingletonInputListener<SplashScreen>
{
    public float initialDelay = 0.5f;
    public float delay = 1;
    public Animator Animator;
    public UnityEvent OnEnd;
    [SerializeField] private MixedAudioPlayer BRANELORLogoReveal;
    [SerializeField] private MixedAudioPlayer BallpitSceneAudio;

    public List<string> Animations;

    #region CURRENT

    public string CurrentAnimation;
    LazyMagic.LazyClasses.Timer DelayInput;
    bool IsEnding;

    /// <summary>
    /// High priority, and every input is consumed while the splash is active.
    /// </summary>
    public override int Priority => 500000;
    public override bool DefaultInputConsumption => true;

    protected override void Awake()
    {
        base.Awake();
        RichPresenceManager.Set_MainMenu();
        Debug.Log("RICH PRESENCE: MAIN MENU");

        DelayInput = new LazyMagic.LazyClasses.Timer(initialDelay, 1f, false);
        DelayInput.ResetAndSimulateRun();

        if (Animator)
            Animator.enabled = true;

        if (Animations != null && Animations.Count > 0)
        {
            CurrentAnimation = Animations[0];
        }
        else
            IsEnding = true;
    }

    /// <summary>
    /// Waits until a skip past the last animation, or Ending(), sets IsEnding, then invokes OnEnd
    /// once.
    /// </summary>
    IEnumerator Start()
    {
        IsEnding = false;
        yield return new WaitUntil(() => IsEnding);

        OnEnd?.Invoke();
    }

    void Update()
    {
        DelayInput.Run();
    }

    #endregion

    #region INPUT

    public override bool OnMinigameJumpInput(InputAction.CallbackContext ctx)
    {
        SkipSplashScreen(ctx);

        // Skipping is a side effect. The base class still decides consumption.
        return base.OnMinigameJumpInput(ctx);
    }

    public override bool OnCancelInput(InputAction.CallbackContext ctx)
    {
        SkipSplashScreen(ctx);

        return base.OnCancelInput(ctx);
    }

    public override bool OnSelectInput(InputAction.CallbackContext ctx)
    {
        SkipSplashScreen(ctx);

        return base.OnSelectInput(ctx);
    }

    void SkipSplashScreen(InputAction.CallbackContext ctx)
    {
        // Only started presses count, and only while DelayInput is not running and the splash is
        // not ending.
        if (ctx.started && !DelayInput.isRunning && !IsEnding)
        {
            // Restarts the delay after every accepted skip.
            DelayInput.Reset();
            // IndexOf returns -1 if CurrentAnimation is not in the list, so the first animation
            // plays next.
            int index = Animations.IndexOf(CurrentAnimation);
            if (index + 1 < Animations.Count)
            {
                CurrentAnimation = Animations[index + 1];
                Animator.Play(CurrentAnimation);
                return;
            }
            IsEnding = true;
        }
    }

    public void Ending()
    {
        IsEnding = true;
    }

    public void PlayBRANELORLogoAudio()
    {
        BRANELORLogoReveal.PlayAudio();
    }

    public void PlayBallpitAudio()
    {
        BallpitSceneAudio.PlayAudio();
    }

    #endregion
}
