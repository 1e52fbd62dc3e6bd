/*
 * Plays a two-way icon transition on an animator. Each public Start call records the new state and
 * starts a coroutine that holds the matching Seen/Unseen bools for the transition time. Only for
 * Seen does it then wait a further buffer and raise an inspector event; Unseen transitions end
 * silently. The timer is one field shared by every transition, so starting a new transition resets
 * the timing of any transition still running.
 */
using System.Collections;
using LazyMagic.LazyClasses;
using UnityEngine;
using UnityEngine.UI;
using Timer = LazyMagic.LazyClasses.Timer;

public class BreathingBonnieIndicator : MonoBehaviour
{
    [SerializeField] private Animator indicatorAnim;
    [SerializeField] private Image indicatorImg;
    const float TRANSITION_TIME = 0.25f;
    const float BUFFER_TIME = 0.5f;
    const float COLOR_RESTORE_TIME = 1.5f;
    [SerializeField] private HidingGameHousekeeping Manager;

    /// <summary>
    /// Runs for TRANSITION_TIME. DoTransition resets it on entry and calls Run once per loop pass,
    /// so its expiry ends the animation phase.
    /// </summary>
    Timer transitionTimer = new(TRANSITION_TIME, 1, false);

    [SerializeField] private UnityEngine.Events.UnityEvent OnFinishBuffer;

    public enum IndicatorState
    {
        None,
        Seen,
        Unseen
    }

    /// <summary>
    /// Set to Unseen in Start, and changed afterwards only by the two Start...Transition methods.
    /// </summary>
    IndicatorState state;

    void Start()
    {
        state = IndicatorState.Unseen;
    }

    public void StartSeenTransition()
    {
        state = IndicatorState.Seen;
        StartCoroutine(DoTransition(state));
    }

    public void StartUnseenTransition()
    {
        state = IndicatorState.Unseen;
        StartCoroutine(DoTransition(state));
    }

    public void UpdateIndicatorColor(float intensity)
    {
    }

    public void RestoreIndicatorColor()
    {
    }

    IEnumerator LerpColorBack(Color targetColor, float duration)
    {
        float time = 0;
        Color startColor = indicatorImg.color;
        while (time < duration)
        {
            indicatorImg.color = Color.Lerp(startColor, targetColor, time / duration);
            time += Time.deltaTime;
            yield return null;
        }

        indicatorImg.color = targetColor;
    }

    /// <summary>
    /// The parameter keeps the state passed at call time, so a later change to the field does not
    /// redirect a transition that is already running.
    /// </summary>
    IEnumerator DoTransition(IndicatorState state)
    {
        transitionTimer.Reset();
        var iconSwitched = false;

        while (!transitionTimer.isExpired)
        {
            transitionTimer.Run();
            if (iconSwitched)
            {
                yield return null;
            }

            switch (state)
            {
                case IndicatorState.Seen:
                    indicatorAnim.SetBool("Seen", true);
                    indicatorAnim.SetBool("Unseen", false);
                    iconSwitched = true;
                    break;
                case IndicatorState.Unseen:
                    indicatorAnim.SetBool("Seen", false);
                    indicatorAnim.SetBool("Unseen", true);
                    iconSwitched = true;
                    break;
            }

            yield return null;
        }

        // The buffer uses WaitForSeconds, which runs on scaled time, so a zero time scale holds
        // back OnFinishBuffer.
        switch (state)
        {
            case IndicatorState.Seen:
                yield return new WaitForSeconds(BUFFER_TIME);
                OnFinishBuffer?.Invoke();
                break;
            case IndicatorState.Unseen:
                break;
        }
    }
}
