/*
 * Runs the flashlight reaction game under the table: Bonnie peeks from one side, and the player
 * must press the flashlight button within reactionThresholdSeconds of the peek to blind her.
 * TableGameTiming decides when to peek through GuarunteedPeek or PeekChance, and both start
 * ProcessPeeking; input arrives through OnFlashlightInput. A flash with battery during the window
 * wins through ProcessSuccess, while flashing before the peek, flashing without battery or letting
 * the window run out leads to Defeat. If the game was won after a peek, destroying this object
 * raises PlayerMustEscape for the table escape.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;

public class TableReactionHidingMinigame : MechanicHidingMinigame
{
    [SerializeField] private Animator PeekAnimator;
    [SerializeField] private GameObject AnimationsToFlip;
    [SerializeField] private Animator FlashlightAnimator;
    [SerializeField] private TableGameTiming TimingControl;

    [SerializeField] private MixedAudioPlayer KillSfx;
    [SerializeField] private MixedAudioPlayer PeekSFX;
    [SerializeField] private MixedAudioPlayer FlashlightSFX;
    [SerializeField] private MixedAudioPlayer SuccessSFX;
    [SerializeField] private MixedAudioPlayer ReloadSfx;
    [SerializeField] private GameObject MinigamePressIcon;
    [SerializeField] private HidingTutorialEffect TutorialEffect;
    [SerializeField] private Animator NoBatteryUI;
    [SerializeField] private MinigameFlashlightReload FlashlightReload;

    [SerializeField] private float PeekProbability = 0.3f;


    [SerializeField] private float reactionThresholdSeconds = 0.3f;
    [SerializeField] private float flashlightNoChargeTimingDelay = 0.23f;
    [SerializeField] private float instantJumpscareReaction = 0.5f;

    [SerializeField] private bool isActivated = true;
    [SerializeField] private float peekTime = float.PositiveInfinity;

    [Header("Debug")]
    [SerializeField] private bool hasPeeked;
    [SerializeField] private bool isOutOfTime;
    [SerializeField] private bool hasFlashed;
    [SerializeField] private bool disregardBettery;
    [SerializeField] private bool guarunteedPeek;
    [SerializeField] private bool isSideLeft;
    [SerializeField] private bool hasFlashlight;
    [SerializeField] private bool blindTimeInTutorial;
    [SerializeField] private bool wereSpecialCasesSet;
    [SerializeField] private bool flashedOnTimeNoBattery;
    [field: SerializeField] public bool isTutorial { get; private set; }
    [SerializeField] private bool m_hasBlinded;
    [SerializeField] private bool isKillInitiated;

    [SerializeField] private float L1_PeekProbability = 0.14f;
    [SerializeField] private float L3_PeekProbability = 0.18f;

    [SerializeField] private float L1_ReactionSeconds = 1.1f;
    [SerializeField] private float L3_ReactionSeconds = 0.3f;


    [SerializeField] private float L1_instantJumpscareReaction = 0.7f;
    [SerializeField] private float L2_instantJumpscareReaction = 0.5f;
    [SerializeField] private float L3_instantJumpscareReaction = 0.2f;

    [SerializeField] private IntRange L3_BonniePasses = new IntRange(1, 3);
    [Header("Difficulty Settings")]
    [SerializeField] private CleverRandom Level3Difficulty_EndAnimationDelay;

    public static System.Action<bool> PlayerMustEscape;
    bool didGoldBonniePeek;

    public bool HasSuccessfullyBlinded { get { return m_hasBlinded; } }

    public override void OnApplicationFocus(bool hasFocus)
    { }

    protected override void Initialize()
    {

    }

    public void SetSpecialCases(bool flashlight, bool tutorial)
    {
        // ProcessPeeking warns when this flag was never set, so callers set both cases before any
        // peek.
        wereSpecialCasesSet = true;
        hasFlashlight = flashlight;
        isTutorial = tutorial;
    }

    public void GuarunteedPeek(bool isLeft)
    {
        // Once a kill has started, no further peek is scheduled.
        if (isKillInitiated)
            return;

        isSideLeft = isLeft;
        ApplyDifficulty();
        float peekDelay;
        // Outside the tutorial the reaction window shrinks to the instant-jumpscare value and the
        // peek comes after a random 0.01 to 0.8 seconds; the tutorial gives a full second and
        // peeks at once.
        if (!isTutorial)
        {
            reactionThresholdSeconds = instantJumpscareReaction;
            peekDelay = Random.Range(0.01f, 0.8f);
        }
        else
        {
            reactionThresholdSeconds = 1f;
            peekDelay = 0;
        }

        StartCoroutine(ProcessPeeking(peekDelay, isLeft));
    }

    public bool PeekChance(float peekDelay, bool isLeft)
    {
        // Without a flashlight no peek happens and the timing carries on; after a kill has started
        // it reports true so that the caller stops its own flow.
        if (!hasFlashlight)
            return false;

        if (isKillInitiated)
            return true;

        isSideLeft = isLeft;

        if (rollPeekProbability())
        {
            StartCoroutine(ProcessPeeking(peekDelay, isLeft));
            return true;
        }

        return false;
    }

    public bool PlayerMadeMistake => hasFlashed;

    private IEnumerator ProcessPeeking(float peekDelay, bool isLeft)
    {
        if (!wereSpecialCasesSet)
            Debug.LogWarning("Table peeking should not occur without setting flashlight and tutorial flags.");

        animationFlipping(isLeft);
        yield return new WaitForSeconds(peekDelay);
        // An earlier flash has already decided the outcome, so the peek is abandoned.
        if (PlayerMadeMistake)
            yield break;

        // In the tutorial the prompt is held back until time is frozen.
        if (hasFlashlight && !isTutorial)
            MinigamePressIcon.SetActive(true);

        PeekAnimator.Play("Peek");
        PeekSFX.PlayAudio();
        hasPeeked = true;
        didGoldBonniePeek = true;
        peekTime = Time.time;

        // For example, a window of 0.3 gives Min(0.3, 0.25) = 0.25 before the automatic flash or
        // the freeze and 0.05 after it; a window of 1.1 gives 0.3 and 0.8.
        float preFlashDelay = Mathf.Min(0.3f, reactionThresholdSeconds - 0.05f);
        if (hasFlashlight && PlayAutomatic)
        {
            yield return new WaitForSeconds(preFlashDelay);
            flashOnTime();
            yield return new WaitForSeconds(reactionThresholdSeconds - preFlashDelay);
        }
        else if (hasFlashlight && isTutorial)
        {
            TutorialEffect.Appear();
            yield return new WaitForSeconds(preFlashDelay);
            MinigamePressIcon.SetActive(true);
            // With timeScale at 0, the scaled WaitForSeconds below does not advance until
            // flashOnTime unfreezes time.
            freezeForTutorial();
            blindTimeInTutorial = true;
            yield return new WaitForSeconds(reactionThresholdSeconds - preFlashDelay);
        }
        else
        {
            yield return new WaitForSeconds(reactionThresholdSeconds);
        }

        // A flash on time without battery does not stop this coroutine, so the taunt plays before
        // the kill.
        if (flashedOnTimeNoBattery)
        {
            PeekAnimator.Play("NoChargeTaunt");
            yield return new WaitForSeconds(flashlightNoChargeTimingDelay);
        }

        isOutOfTime = true;
        StartCoroutine(Defeat(0));
    }

    private void animationFlipping(bool entranceSide)
    {
        // A left entrance mirrors the animations with an x scale of -1; a right entrance keeps 1.
        int offset = 1;
        if (entranceSide)
            offset = -1;

        AnimationsToFlip.transform.localScale = new Vector3(offset, 1f, 1f);
    }

    private bool rollPeekProbability()
    {
        if (guarunteedPeek)
            return true;

        // With the default PeekProbability of 0.3, about three rolls in ten lead to a peek.
        return Random.Range(0f, 1f) < PeekProbability;
    }

    public override bool OnFlashlightInput(InputAction.CallbackContext ctx)
    {
        // The guards run in order: no flashlight, automatic play, an earlier flash and an expired
        // window each return DefaultInputConsumption without acting, though OnGameInput still
        // receives the input once a flashlight is owned.
        if (!hasFlashlight)
            return DefaultInputConsumption;

        OnGameInput(ctx);

        if (PlayAutomatic)
            return DefaultInputConsumption;

        if (hasFlashed)
            return DefaultInputConsumption;

        if (ctx.started)
        {
            // Before any peek peekTime is positive infinity, so the logged reaction time is
            // negative infinity.
            Log.Message($"Reaction time: {Time.time - peekTime}. Qualifying: {reactionThresholdSeconds}");
        }

        if (isOutOfTime)
            return DefaultInputConsumption;

        if (ctx.started && !FlashlightReload.IsReloading)
        {
            FlashlightSFX.PlayAudio();
            if (hasPeeked)
            {
                flashOnTime();
            }
            else
            {
                // A press before the peek counts as an early flash when StartInput returns true
                // and the tutorial prompt is hidden; otherwise only the reload sound plays.
                bool reloaded = FlashlightReload.StartInput();
                if (reloaded)
                {
                    if (!TutorialEffect.isVisible)
                        flashEarly();
                }
                else
                {
                    reloadEfects();
                }
            }

            MinigamePressIcon.SetActive(false);
            TutorialEffect.Disappear();
        }
        else if (ctx.canceled && FlashlightReload.ReleaseInput())
        {
            // A release that ReleaseInput accepts also counts as an early flash.
            if (!TutorialEffect.isVisible)
                flashEarly();
        }

        return DefaultInputConsumption;
    }

    private void reloadEfects()
    {
        ReloadSfx.PlayAudio();
    }

    private void flashEarly()
    {
        // Setting hasFlashed makes later input and any peek still waiting on its delay give up;
        // the loss follows after 2 seconds.
        hasFlashed = true;
        if (HasBattery())
            FlashlightAnimator.Play("PowerOn");
        else
        {
            FlashlightAnimator.Play("NoPower");
            NoBatteryUI.Play("NoBattery");
        }
        StartCoroutine(Defeat(2));
    }

    private void flashOnTime()
    {
        hasFlashed = true;
        if (isTutorial)
            unfreezeForTutorial();

        if (HasBattery())
        {
            PeekAnimator.Play("Blind");
            FlashlightAnimator.Play("PowerOn");
            SuccessSFX.PlayAudio();
            m_hasBlinded = true;

            // Stops ProcessPeeking before it reaches Defeat, then starts the win.
            StopAllCoroutines();
            StartCoroutine(ProcessSuccess());
        }
        else
        {
            // Without battery only flags are set, leaving ProcessPeeking to taunt and kill when
            // the window closes.
            flashedOnTimeNoBattery = true;
            FlashlightAnimator.Play("NoPower");
            NoBatteryUI.Play("NoBattery");
        }
    }

    private IEnumerator ProcessSuccess()
    {
        yield return new WaitForSeconds(0.5f);
        m_HasWon = true;
        FlashlightAnimator.Play("Away");
        OnMinigameInstantWin?.Invoke();
    }

    private bool HasBattery()
    {
        if (disregardBettery)
            return true;
        // A missing BatterySystem instance counts as having battery.
        return SingletonMB<BatterySystem>.Instance == null || SingletonMB<BatterySystem>.Instance.HasBattery;
    }

    private IEnumerator Defeat(float delay)
    {
        // Set before the delay so that GuarunteedPeek and PeekChance react to the coming kill
        // right away.
        isKillInitiated = true;
        yield return new WaitForSeconds(delay);
        PeekAnimator.Play("Kill");
        StartCoroutine(ProcessKill());
        GameLoader.PartialSaveEvent("RecentlyLostMinigame", "HidingFlashlightFailure");
        OnMinigameDefeat?.Invoke();
    }

    private IEnumerator ProcessKill()
    {
        // Waits one frame so that the state read below is the one Play started, then waits until
        // that state is a tenth of the way through before the shake, the jumpscare and the sound.
        yield return null;
        yield return new WaitUntil(() => PeekAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.1f);
        TimingControl.ScreenShake.Shake(0.1f);
        TimingControl.OnJumpscareAppear();
        KillSfx.PlayAudio();
    }

    private void freezeForTutorial()
    {
        Time.timeScale = 0f;
    }

    private void unfreezeForTutorial()
    {
        Time.timeScale = 1f;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Only a win that followed a real peek triggers the table escape, which is passed the peek
        // side.
        if (didGoldBonniePeek && HasWon)
        {
            PlayerMustEscape?.Invoke(isSideLeft);
        }
    }


    protected override void DifficultyLevel1()
    {
        PeekProbability = L1_PeekProbability;
        reactionThresholdSeconds = L1_ReactionSeconds;
        instantJumpscareReaction = L1_instantJumpscareReaction;
    }

    protected override void DifficultyLevel2()
    {
        // Level 2 changes only the instant-jumpscare window.
        instantJumpscareReaction = L2_instantJumpscareReaction;
    }

    protected override void DifficultyLevel3()
    {
        // Level 3 also replaces the timing component's delay sampler and its range of Bonnie
        // passes.
        TimingControl.EndAnimationDelay = Level3Difficulty_EndAnimationDelay;
        PeekProbability = L3_PeekProbability;
        reactionThresholdSeconds = L3_ReactionSeconds;
        TimingControl.Iterations = L3_BonniePasses;
        instantJumpscareReaction = L3_instantJumpscareReaction;
    }
}
