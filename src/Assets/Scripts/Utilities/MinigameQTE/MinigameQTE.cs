/*
 * Runs one timed button prompt. It moves through the INACTIVE, WAITING, WON and FAILED states.
 * Begin sets the key and duration, shows the prompt and starts Timer. Timer drains the radial
 * graphic each frame and calls Missed when time runs out. Evaluate and ForceSuccess lead to the
 * Success fade-out, and Misinput handles a wrong key. DelayAndFinish returns the state to INACTIVE
 * and hides the object once its feedback has finished. OnMissed is static, so every miss from any
 * instance reaches every subscriber.
 */
using MoreMountains.Feedbacks;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem.Utilities;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class MinigameQTE : MonoBehaviour
{
    [SerializeField]
    private ConvertUISpriteImageScript IconSetter;

    [SerializeField]
    private Image RadialGraphic;

    [SerializeField]
    private ButtonFailShake FailFeedback;

    [SerializeField]
    private UIButtonMashAnimation PressAnimation;

    [SerializeField]
    private CanvasGroup CanvasGroup;

    [SerializeField]
    private ParticleSystem SuccessParticles;

    [SerializeField]
    private bool canMisinput = false;

    [SerializeField]
    private UnityEvent OnSuccess;

    [SerializeField]
    private float DurationSeconds = 2f;

    [SerializeField]
    private float SuccessPauseSeconds = 0.25f;

    [SerializeField]
    private float FadeSeconds = 0.15f;

    [SerializeField]
    private bool hideOnFail = true;

    /// <summary>
    /// WAITING is the only state that accepts input. A prompt counts as active in every state
    /// except INACTIVE.
    /// </summary>
    public enum State
    {
        INACTIVE,
        WAITING,
        WON,
        FAILED
    }

    [SerializeField]
    private State m_currentState = State.INACTIVE;

    [SerializeField]
    private GameInput.KeyMap TargetInput;

    public State CurrentState => m_currentState;

    public void ForceFail()
    {
        m_currentState = State.FAILED;
    }

    public void Begin(GameInput.KeyMap Input, float seconds)
    {
        // Begin does not check the current state, so calling it again restarts the prompt with a
        // fresh timer.
        DurationSeconds = seconds;
        TargetInput = Input;
        IconSetter.Parse(TargetInput);
        Appear();
        StartCoroutine(Timer());
    }

    public bool Evaluate(string keyName)
    {
        if (m_currentState != State.WAITING)
        {
            return false;
        }

        // A match needs the action name to equal the enum member's name exactly.
        if (keyName == TargetInput.ToString())
        {
            StartCoroutine(Success());
            return true;
        }
        
        return false;
    }

    public void ForceSuccess()
    {
        if (m_currentState != State.WAITING)
        {
            return;
        }
        StartCoroutine(Success());
    }

    public static System.Action OnMissed;

    public bool isActive()
    {
        return m_currentState != State.INACTIVE;
    }

    private IEnumerator Timer()
    {
        m_currentState = State.WAITING;
        float secondsPassed = 0f;
        UpdateGraphic(0f);

        // The loop ends as soon as any path leaves WAITING. For example, with 2 s, after 1 s the
        // percent is 0.5 and the fill is 0.5. At 2 s or later the percent clamps to exactly 1 and
        // Missed sets FAILED.
        while (m_currentState == State.WAITING)
        {
            secondsPassed += Time.deltaTime;

            float percent = Mathf.Clamp01(secondsPassed / DurationSeconds);
            UpdateGraphic(percent);

            if (percent == 1f)
            {
                Missed();
            }

            yield return null;
        }
    }

    private void UpdateGraphic(float percent)
    {
        if (RadialGraphic == null)
        {
            return;
        }

        RadialGraphic.fillAmount = 1f - percent;
    }

    private void Missed()
    {
        m_currentState = State.FAILED;
        PlayFailEffect();

        // When hideOnFail is false the prompt stays visible in FAILED and never returns to
        // INACTIVE here.
        if (hideOnFail)
        {
            StartCoroutine(DelayAndFinish(() => FailFeedback.isDone));
        }

        OnMissed?.Invoke();
    }

    public void PlayFailEffect()
    {
        PressAnimation.stop();
        FailFeedback.ShakeIt();
    }

    private IEnumerator Success()
    {
        // Setting WON first stops the timer loop and blocks further Evaluate calls during the
        // pause and fade.
        m_currentState = State.WON;
        PressAnimation.stop();
        OnSuccess?.Invoke();

        if (SuccessParticles)
        {
            SuccessParticles.Play();
        }

        yield return new WaitForSeconds(SuccessPauseSeconds);
        LeanTween.alphaCanvas(CanvasGroup, 0f, FadeSeconds);
        // The object is hidden only after the fade reaches zero alpha, then the state resets to
        // INACTIVE.
        StartCoroutine(DelayAndFinish(() => CanvasGroup.alpha == 0f));
    }

    public void Misinput()
    {
        if (m_currentState != State.WAITING)
        {
            return;
        }

        PressAnimation.stop();

        // With canMisinput, a wrong key only shakes the prompt and it keeps waiting. Otherwise it
        // fails.
        if (!canMisinput)
        {
            m_currentState = State.FAILED;
        }

        FailFeedback.ShakeIt();

        if (hideOnFail && !canMisinput)
        {
            StartCoroutine(DelayAndFinish(() => FailFeedback.isDone));
        }
    }

    private IEnumerator DelayAndFinish(System.Func<bool> waitCondition)
    {
        yield return new WaitUntil(waitCondition);
        m_currentState = State.INACTIVE;
        Hide();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private void Appear()
    {
        gameObject.SetActive(true);
        CanvasGroup.alpha = 1f;
    }
}
