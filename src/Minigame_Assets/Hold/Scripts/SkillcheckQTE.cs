/*
 * Runs a two-step skill check: the player holds a randomly chosen first button while a ring
 * shrinks, then taps a fixed second button while still holding. Begin resets the state and
 * graphics and enters HOLD_WAIT. Update drives the countdown fill in every active state and the
 * shrink while holding, and OnInput switches states from the started and canceled input phases. A
 * fully shrunk ring moves to TAP_WAIT, and a correct tap fires OnSuccess. Wrong input or a
 * time-out runs Fail, whose FailState freezes Update and OnInput until the next Begin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Events;
using UnityEngine.UI;


public class SkillcheckQTE : MonoBehaviour
{
    // Specifies why QTE failed
    public enum FailureType
    {
        NONE,
        TIME_OUT,
        EARLY_RELEASE,
        SHRUNK,
        MISINPUT_HOLD,
        MISINPUT_TAP
    };

    // What state the QTE is in
    public enum State
    {
        INACTIVE,
        HOLD_WAIT,
        HOLDING,
        TAP_WAIT,
        WON,
    };

    [Header("Input")]
    [SerializeField] private GameInput.KeyMap[] firstButtonOptions;
    [SerializeField] private GameInput.KeyMap secondButtonOption;

    // Events
    [Header("Events")]
    [SerializeField] private UnityEvent OnBeginHold;
    [SerializeField] private UnityEvent OnFail;
    [SerializeField] private UnityEvent OnSuccess;

    // Main attributes
    [Header("Duration")]
    [SerializeField]
    private float standardDuration = 8f;

    [Header("Graphics")]

    [SerializeField]
    private float shrinkSeconds = 4f;
    [SerializeField]
    private float smallestDiameter = 133;
    [SerializeField]
    private float targetDiameter = 220;
    [SerializeField]
    private float startingDiameter = 350;
    [SerializeField]
    private Color shrinkStartColor = Color.red;
    [SerializeField]
    private Color shrinkInRangeColor = Color.green;


    [SerializeField]
    private float buttonHoldAnimSpeed = 45f;

    [SerializeField]
    private float buttonTapAnimSpeed = 65f;

    // QTE variables
    [Header("Debug")]
    [SerializeField] private State CurrentState = State.INACTIVE;
    [SerializeField] private FailureType FailState = FailureType.NONE;
    /// <summary>
    /// RingTimer advances timerStopwatch in every active state. shrinkStopwatch advances only while
    /// holding and is not reset on release, so holding again resumes the shrink where it stopped.
    /// </summary>
    [SerializeField] private float timerStopwatch = 0f;
    [SerializeField] private float shrinkStopwatch = 0f;
    [SerializeField] private GameInput.KeyMap firstButtonInput;
    [SerializeField] private float currentDiameter = 0f;
    /// <summary>
    /// Divides both the time limit and the shrink time. With a factor of 2, the 8 s limit becomes 4
    /// s and the 4 s shrink becomes 2 s.
    /// </summary>
    [SerializeField] private float speedFactor = 0f;

    // Object References
    [SerializeField] private RectTransform RingTransform;
    [SerializeField] private Image RingImage;
    [SerializeField] private ConvertUISpriteImageScript FirstButton;
    [SerializeField] private ConvertUISpriteImageScript SecondButton;
    [SerializeField] private CanvasGroup entireGraphic;
    [SerializeField] private Image ShrinkZone;

    [SerializeField] private ButtonFailShake ButtonShake;
    [SerializeField] private ButtonFailShake TimingShake;
    [SerializeField] private ButtonFailShake CircleShake;
    [SerializeField] private ButtonFailShake SecondButtonShake;

    [SerializeField] private UIButtonMashAnimation ButtonPressAnimation;
    [SerializeField] private UIButtonMashAnimation SecondButtonPressAnimation;
    [SerializeField] private GameObject SecondQTE;

    [SerializeField] private HoldEffectQTE HoldEffect;

    /// <summary>
    /// Action names are compared with the KeyMap names. In TAP_WAIT the first button must still be
    /// held: releasing it fails as MISINPUT_HOLD, and any press other than the second button fails
    /// as MISINPUT_TAP.
    /// </summary>
    public void OnInput(InputAction.CallbackContext ctx)
    {
        // cannot provide input to a state that isn't happening
        if (CurrentState == State.INACTIVE)
            return;

        // cannot provide input for failed state
        if (FailState != FailureType.NONE)
            return;

        // Only the started and canceled phases matter, so the performed callback of a held button
        // is dropped.
        if (ctx.performed)
            return;

        // Holding State
        if (CurrentState == State.HOLD_WAIT)
        {
            // In HOLD_WAIT, any press other than the first button counts as a misinput.
            if (ctx.started && ctx.action.name == firstButtonInput.ToString())
                StartState(State.HOLDING);
            else if (ctx.started)
                StartCoroutine(Fail(FailureType.MISINPUT_HOLD));
        }

        // Shrink state and waiting for key hold
        // the gameplay ends after this whether its a yes or a no for circle timing
        else if (CurrentState == State.HOLDING)
        {
            // Releasing the first button only drops back to HOLD_WAIT. The countdown keeps running
            // and the ring keeps its current size.
            if (ctx.canceled && ctx.action.name == firstButtonInput.ToString())
                StartState(State.HOLD_WAIT);
            else if (ctx.started && ctx.action.name != firstButtonInput.ToString())
                StartCoroutine(Fail(FailureType.MISINPUT_HOLD));
        }

        // press state
        else if (CurrentState == State.TAP_WAIT)
        {
            // success or failure results in a instant end to the minigame
            if (ctx.started && ctx.action.name == secondButtonOption.ToString())
                StartState(State.WON);
            else if (ctx.canceled && ctx.action.name == firstButtonInput.ToString())
                StartCoroutine(Fail(FailureType.MISINPUT_HOLD));
            else if (ctx.started)
                StartCoroutine(Fail(FailureType.MISINPUT_TAP));
        }
    }

    /// <summary>
    /// Integer Random.Range excludes the upper bound, so any entry can be picked. The array must
    /// not be empty.
    /// </summary>
    void SetButtonsRandomly()
    {
        firstButtonInput = firstButtonOptions[Random.Range(0, firstButtonOptions.Length)];
    }

    /// <summary>
    /// Must run before each check. It clears the FailState and stopwatches that a previous failure
    /// left set, then shows the graphic.
    /// </summary>
    public void Begin(float factor)
    {
        speedFactor = factor;

        // Start in HOLD_WAIT state
        CurrentState = State.HOLD_WAIT;
        FailState = FailureType.NONE;
        timerStopwatch = shrinkStopwatch = 0f;

        SetButtonsRandomly();
        // set texts on buttons

        FirstButton.Parse(firstButtonInput);
        SecondButton.Parse(secondButtonOption);

        // set sizing
        
        RingTransform.SetWidth(startingDiameter);
        RingTransform.SetHeight(startingDiameter);

        // ring image
        entireGraphic.alpha = 1;

        ButtonPressAnimation.speed = buttonHoldAnimSpeed;
        ButtonPressAnimation.PlayHalf();
        // The tap prompt stays hidden until StartState enters TAP_WAIT.
        SecondQTE.SetActive(false);

        HoldEffect.Initialize();
    }

    void Update()
    {
        // After a failure Update stops, so the ring freezes while Fail's shake plays.
        if (FailState != FailureType.NONE)
            return;

        switch (CurrentState)
        {
            case State.INACTIVE:
                return;
            case State.HOLD_WAIT:
                Update_HoldWaitState();
                break;
            case State.HOLDING:
                Update_ShrinkingState();
                break;
            case State.TAP_WAIT:
                Update_TapState();
                break;
        }
    }

    public void StartState(State newState)
    {
        CurrentState = newState;
        
        // success!
        if(newState == State.WON)
        {
            entireGraphic.alpha = 0;
            // WON is passed through at once: the state becomes INACTIVE, so Update and OnInput
            // ignore everything after success.
            CurrentState = State.INACTIVE;
            OnSuccess?.Invoke();
            return;
        }

        // MOVE TO TAP_WAIT STATE
        if (newState == State.TAP_WAIT)
        {
            // start waiting for tap
            CurrentState = State.TAP_WAIT;

            SecondQTE.SetActive(true);
            // to show how much time they have
            SecondQTE.transform.localPosition = Vector3.zero;
            // The tap prompt slides from the center to 140 units below over 0.1 s.
            LeanTween.moveLocal(SecondQTE, new Vector3(0,-140,0), .1f);
        }
        else if (newState == State.HOLDING)
        {
            OnBeginHold?.Invoke();
            HoldEffect.hold();
        }
        else if(newState == State.HOLD_WAIT)
        {
            HoldEffect.release();
        }
    }

    /// <summary>
    /// Freezes the check, shakes an element chosen by failure type, waits for that shake's isDone,
    /// then hides the graphic. MISINPUT_HOLD shakes the first button, MISINPUT_TAP the second
    /// button, EARLY_RELEASE the ring, and every other type, TIME_OUT included, shakes the timing
    /// element.
    /// </summary>
    public IEnumerator Fail(FailureType type)
    {
        // fire events
        OnFail?.Invoke();

        // set states
        CurrentState = State.INACTIVE;
        FailState = type;

        // shake second button fill instead, unless it's in circle shrink mode
        ButtonFailShake ShakingObject;

        if (type == FailureType.MISINPUT_HOLD)
            ShakingObject = ButtonShake;
        else if (type == FailureType.MISINPUT_TAP)
        {
            // make second button stop booping
            SecondButtonPressAnimation.stop();
            ShakingObject = SecondButtonShake;
        }
        else if (type == FailureType.EARLY_RELEASE)
        {
            ShakingObject = CircleShake;
            HoldEffect.release();
        }
        else
            ShakingObject = TimingShake;
        ShakingObject.ShakeIt();

        // wait for failure animation to finish
        yield return new WaitUntil(() => { return ShakingObject.isDone; });

        // hide
        entireGraphic.alpha = 0;
    }

    void Update_HoldWaitState()
    {
        RingTimer();
    }

    void Update_ShrinkingState()
    {
        RingTimer();
        RingShrink();
    }

    void Update_TapState()
    {
        RingTimer();
    }

    void RingTimer()
    {
        // increment stopwatch
        timerStopwatch += Time.deltaTime;
        // For example, with standardDuration 8 and speedFactor 2 the fill empties after 4 s.
        float percentage = Mathf.Clamp01(timerStopwatch / (standardDuration / speedFactor));

        // ring image
        RingImage.fillAmount = 1 - percentage;

        // out of time!
        if (1 - percentage == 0)
        {
            // Clamp01 returns exactly 1 once time is up, so the equality test above is met. The
            // FailState set by Fail stops further ticks.
            StartCoroutine(Fail(FailureType.TIME_OUT));
            return;
        }
    }

    void RingShrink()
    {
        // Increment stopwatch
        shrinkStopwatch += Time.deltaTime;
        // The shrink lasts shrinkSeconds / speedFactor. Lerp at percentage 1 yields exactly
        // smallestDiameter, so the equality check below fires on the frame the shrink completes.
        // TAP_WAIT then runs only the timer.
        float percentage = Mathf.Clamp01(shrinkStopwatch / (shrinkSeconds / speedFactor));

        // diameter
        currentDiameter = Mathf.Lerp(startingDiameter, smallestDiameter, percentage);
        RingTransform.SetWidth(currentDiameter);
        RingTransform.SetHeight(currentDiameter);

        // progress to second state
        if(currentDiameter == smallestDiameter)
        {
            // move to tap state
            StartState(State.TAP_WAIT);
        }
    }

    /// <summary>
    /// Gives the same time limit RingTimer uses; for example, 8 / 1.6 = 5 s.
    /// </summary>
    public float getDuration(float factor)
    {
        return standardDuration / factor;
    }
}
