/*
 * Runs a hold-breath state machine as a singleton. It is driven by HoldBreath and ReleaseBreath
 * calls and reports through static UnityEvents that UI, audio and animation listeners use. A hold
 * runs an inhale delay, then counts hold time until release or until the hold limit forces a gasp.
 * A release runs an exhale delay, and a gasp counts down before the sequence ends. The coroutines
 * share the bool flags: clearing isProcessingHoldBreath ends the hold loop, and
 * isInBreathingSequence blocks new holds until the exhale or gasp completes.
 */
using System.Collections;
using System.Collections.Generic;
using LazyMagic.LazyClasses;
using UnityEngine;
using UnityEngine.Events;

public class BreathingSystem : SingletonMB<BreathingSystem>
{
    #region Fields

    public static UnityEvent OnHoldBreath = new();
    public static UnityEvent OnReleaseBreath = new();

    [SerializeField]
    [System.Obsolete("No good reason to disable the system now")]
    public bool isBreathingAllowed = true;

    private float currentGaspTime;

    public bool isGasping, isHoldingBreath;
    [SerializeField] private bool isProcessingHoldBreath = false, isInExhaleSequence, isInBreathingSequence;

    /// <summary>
    /// The inhale and exhale delays run on unscaled real time, while the gasp countdown uses scaled
    /// Time.deltaTime.
    /// </summary>
    public const float MAX_HOLD_THRESHOLD = 5.5f, GASP_DURATION = 2f, INHALE_SEQUENCE_DURATION = 0.5f, EXHALE_SEQUENCE_DURATION = 0.5f;
    private LazyMagic.LazyClasses.Timer holdBreathTimer = new(MAX_HOLD_THRESHOLD, 1, false);
    /// <summary>
    /// Seconds elapsed on the hold timer. The icon gauge divides this by MAX_HOLD_THRESHOLD to get
    /// its fill.
    /// </summary>
    public float HoldTime => holdBreathTimer.elapsedSeconds;

    [field: SerializeField] public bool isInInhaleSequence { get; private set; }
    public bool IsInInhaleSequence => isInInhaleSequence;
    public bool IsInExhaleleSequence => isInExhaleSequence;


    public static UnityEvent OnGasp = new();
    public static UnityEvent OnActivateDebug = new();
    public static UnityEvent OnDeactivateDebug = new();

    public static bool showDebug = false;

    public static bool showBreathingIcon = true;

    #endregion

    private void OnEnable()
    {
        // The subscription is deferred until the PauseMenu singleton exists, so enabling this
        // component before the menu loads still hooks unpause.
        UnityEngineExtensions.InvokeDelayed(this, new WaitUntil(() => SingletonMB<PauseMenu>.Instance != null), () =>
        {
            SingletonMB<PauseMenu>.Instance.OnUnPause += OnUnpauseGame;
        });
    }

    private void OnDisable()
    {
        if (SingletonMB<PauseMenu>.Instance != null) SingletonMB<PauseMenu>.Instance.OnUnPause -= OnUnpauseGame;
    }

    protected override void OnDestroy()
    {
        // These events are static and outlive the instance, so clearing them drops every
        // subscriber, including components that stay alive. OnGasp and the debug events are not
        // cleared.
        OnHoldBreath.RemoveAllListeners();
        OnReleaseBreath.RemoveAllListeners();

        base.OnDestroy();
    }

    private void Update()
    {
        if (showDebug)
        {
            DebugTextOverlay.ShowTextL(new string[]
            {
                string.Format("Is Gasping:  {0}", isGasping), string.Format("Is Holding Breath:  {0}", isHoldingBreath),
               string.Format("Current Gasp Time :  {0}", currentGaspTime),
               string.Format("Current Hold Time : {0}", HoldTime)
            }, Color.green);
        }
    }
    #region Public Functions

    public void Initialize()
    {
        holdBreathTimer.Reset();
        currentGaspTime = 0;
        isGasping = false;
        isHoldingBreath = false;
        isProcessingHoldBreath = false;
        isBreathingAllowed = true;

        isInInhaleSequence = false;
        isInExhaleSequence = false;
        isInBreathingSequence = false;
    }


    public void OnUnpauseGame()
    {
        // Unpausing while Oswald is hidden ends any hold in progress. ReleaseBreath itself ignores
        // the call during a gasp.
        if (SingletonMB<GameManager>.Instance != null && SingletonMB<GameManager>.Instance.Oswald.IsHidden)
        {
            if (isInBreathingSequence || isProcessingHoldBreath)
            {
                Debug.Log($"Pause: OnUnpauseGame");
                ReleaseBreath();
            }
        }
    }

    public void HoldBreath()
    {
        //4/15 - Not supposed to hold breath on pressing again
        if (isInBreathingSequence || isProcessingHoldBreath || isGasping || isInExhaleSequence) return;
        Debug.Log($"Breathe: HoldBreath");

        // Setting the flag before the coroutine starts closes the guard above at once, so a second
        // press in the same frame is ignored.
        isProcessingHoldBreath = true;
        StartCoroutine(ProcessHoldBreath());

    }

    /**
    * This method is primarily used by keyboard inputs in which we need to stop the holding breath
    */
    public void ReleaseBreath()
    {
        // Clearing isProcessingHoldBreath is what ends the hold loop in ProcessHoldBreath. During
        // a gasp that flag is already false, so nothing happens.
        if (isProcessingHoldBreath && !isGasping)
        {
            Debug.Log($"Breathe: ReleaseBreath");

            isProcessingHoldBreath = false;
            StartCoroutine(ProcessReleaseBreath());
        }
    }

    public void ForceStopAndReset()
    {
        Debug.Log($"Breathe: ForceStopAndReset");

        // Every coroutine on this component stops before the flags are cleared, so a pending
        // inhale, exhale or gasp cannot set a flag again afterwards.
        StopAllCoroutines();
        Initialize();
    }

    #endregion

    #region Coroutines

    private IEnumerator InhaleSequence()
    {
        //Starts inhaling animation, delay breathing for a while
        isInInhaleSequence = true;
        yield return new WaitForSecondsRealtime(INHALE_SEQUENCE_DURATION);
        isInInhaleSequence = false;
    }

    private IEnumerator ProcessHoldBreath()
    {
        Debug.Log($"Breathe: start ProcessHoldBreath");

        isInBreathingSequence = true;
        // Time scale is set to 1 so that scaled timing later in the sequence, such as the gasp
        // countdown, runs at normal speed.
        Time.timeScale = 1;
        OnHoldBreath?.Invoke();

        yield return InhaleSequence();
        isHoldingBreath = true;
        SingletonMB<AudioManager>.Instance?.BreathHeldSnapshot();


        // The timer is reset after the inhale so HoldTime counts only the held part. A press held
        // for 3 s, for example, shows about 2.5 s.
        holdBreathTimer.Reset();
        //wait until stop holding the breath
        while (isProcessingHoldBreath)
        {
            //because isProcessingHoldBreath may change depending on the keypress/button release
            holdBreathTimer.Run();
            // On expiry the hold ends itself: the flags switch to gasping, the release event
            // fires, and the loop exits on its next check, after which the gasp coroutine starts.
            if (holdBreathTimer.isExpired)
            {
                currentGaspTime = GASP_DURATION;
                isProcessingHoldBreath = false;
                isHoldingBreath = false;
                isGasping = true;
                OnReleaseBreath?.Invoke();
                SingletonMB<AudioManager>.Instance?.BreathingMinigameSnapshot();
            }

            yield return null;
        }

        Debug.Log($"Breathe: end ProcessHoldBreath");

        if (isGasping)
        {
            StartCoroutine(ProcessGasping());
        }


    }

    private IEnumerator ExhaleSequence()
    {
        // isInExhaleSequence is used for UI purpouses
        isInExhaleSequence = true;
        yield return new WaitForSecondsRealtime(EXHALE_SEQUENCE_DURATION);
        // HoldTime keeps its last value through the exhale and returns to zero here.
        holdBreathTimer.Reset();
        isInExhaleSequence = false;
    }

    private IEnumerator ProcessReleaseBreath()
    {
        // A release that arrives during the inhale waits here until the inhale ends, so
        // OnReleaseBreath never fires in the middle of the inhale.
        while (isProcessingHoldBreath || isInInhaleSequence)
        {
            yield return null;
        }
        Debug.Log($"Breathe: start ProcessReleaseBreath");

        isHoldingBreath = false;

        OnReleaseBreath?.Invoke();
        SingletonMB<AudioManager>.Instance?.BreathingMinigameSnapshot();

        yield return ExhaleSequence();

        isInBreathingSequence = false;

        Debug.Log($"Breathe: end ProcessReleaseBreath");
    }// end ProcessReleaseBreath

    private IEnumerator ProcessGasping()
    {
        // Waits while a hold is still marked as processing. After an expired hold that flag is
        // already false, so this loop normally passes at once.
        while (isProcessingHoldBreath)
        {
            yield return null;
        }
        Debug.Log($"Breathe: start ProcessGasping");

        OnGasp?.Invoke();

        while (isGasping)
        {
            // The countdown runs on scaled time, so a zero time scale stalls the gasp. About 2 s
            // of normal frames clears it.
            currentGaspTime -= Time.deltaTime;
            if (currentGaspTime <= 0f)
            {
                isGasping = false;
                currentGaspTime = 0f;
            }
            yield return null;
        }
        // Clearing this flag, either here or after an exhale, is what lets HoldBreath accept the
        // next press.
        isInBreathingSequence = false;
        Debug.Log($"Breathe: end ProcessGasping");
    }
    #endregion
}
