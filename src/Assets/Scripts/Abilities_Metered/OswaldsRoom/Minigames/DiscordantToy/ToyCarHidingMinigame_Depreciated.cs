/*
 * Runs a fixed number of toy-car skillcheck rounds and declares a win once all of them succeed.
 * Initialize either disables the object, when the hiding manager reports Bonnie nearby, or starts
 * the first round with PlayNew. Each round waits a random delay and rolls the car. It then waits a
 * headstart and starts Skillcheck with a speed factor taken from timeFactors. The public OnBegun,
 * OnFail and OnSuccess callbacks drive the car graphics. A success starts the next round until
 * chosenFrequency is reached. Every input override forwards its context to Skillcheck.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

public class ToyCarHidingMinigame_Depreciated : MechanicHidingMinigame
{
    [SerializeField]
    private SkillcheckQTE Skillcheck;

    /// <summary>
    /// With the default range 2 to 3, and Random.Range's exclusive int maximum, chosenFrequency is
    /// always 2, so two successful skillchecks are needed to win.
    /// </summary>
    [SerializeField]
    [Tooltip("Min inclusive, Max exclusive")]
    private IntRange frequencyChance = new IntRange(2, 3);

    [SerializeField]
    private FloatRange RandomDelay = new FloatRange(0.75f, 2f);

    /// <summary>
    /// Counts skillchecks started. It indexes timeFactors and is compared against chosenFrequency
    /// to detect the last round.
    /// </summary>
    [SerializeField]
    private int timesExecutedTotal;

    //States

    [SerializeField]
    private int chosenFrequency;

    private int currentPass = -1;

    [SerializeField]
    private bool isChallengeActive = false;

    [SerializeField]
    private AlternatingAnimation BonnieAnimationManager;

    [SerializeField]
    private VFXPlayer BonnieLeftAnimation;

    [SerializeField]
    private VFXPlayer BonnieRightAnimation;

    [SerializeField]
    private ToyCarGraphics_Depreciated ToyGraphicsController;

    [SerializeField]
    private UnityEvent onCarEnter;

    [SerializeField]
    private UnityEvent onQTEFail;

    [SerializeField]
    private UnityEvent onQTESuccess;

    [SerializeField]
    private UnityEvent OnQTEBegin;

    /// <summary>
    /// Round n uses timeFactors[n], clamped to the last entry. By default that is 1.0, 1.5 and
    /// 2.25, then 2.25 for every later round. The same factor scales the car graphics, the
    /// headstart and the skillcheck.
    /// </summary>
    [SerializeField]
    private float[] timeFactors = new float[3] { 1.0f, 1.5f, 2.25f };

    [SerializeField]
    private float headstartSeconds = 1.0f;

    protected override void Awake()
    {
        base.Awake();
        // Chosen only once, in Awake. Initialize resets the counters but not this value, so a
        // re-initialized game keeps the same round count.
        chosenFrequency = UnityEngine.Random.Range(frequencyChance.Min, frequencyChance.Max);
    }

    protected override void Initialize()
    {
        // A missing manager does not block the game; only a present manager reporting Bonnie
        // nearby disables this object before any round starts.
        if (SingletonMB<HidingLocationManager>.Instance != null && SingletonMB<HidingLocationManager>.Instance.IsBonnieNearby())
        {
            gameObject.SetActive(false);
            return;
        }
        this.currentPass = 0;
        this.timesExecutedTotal = 0;
        StartCoroutine(PlayNew());
    }

    private IEnumerator PlayNew()
    {
        // The failure flag is checked only before the random delay, not again after it.
        if (HasFailed)
        {
            yield break;
        }

        float delay = UnityEngine.Random.Range(RandomDelay.Min, RandomDelay.Max);

        yield return new WaitForSeconds(delay);

        onCarEnter?.Invoke();
        ToyGraphicsController.Initialize(
            timeFactors[Mathf.Clamp(timesExecutedTotal, 0, timeFactors.Length - 1)]
            );

        ToyGraphicsController.CarRoll();
        // The car gets a head start before the skillcheck opens; faster rounds shorten it.
        yield return new WaitForSeconds(getHeadstartDuration());
        ExecuteSkillcheck();
    }

    private float getHeadstartDuration()
    {
        // Headstart is divided by the round's factor. For example, in the second round 1.0 / 1.5
        // gives about 0.67 s.
        return headstartSeconds / timeFactors[Mathf.Clamp(timesExecutedTotal, 0, timeFactors.Length - 1)];
    }

    private void ExecuteSkillcheck()
    {
        float modifier = timeFactors[Mathf.Clamp(timesExecutedTotal, 0, timeFactors.Length - 1)];
        Skillcheck.Begin(modifier);
        OnQTEBegin?.Invoke();
        // The counter is incremented after Begin, so this round's factor uses the old index. The
        // IsLastSkillcheck check after a success then counts this round as done.
        timesExecutedTotal++;
    }

    public void OnBegun()
    {
        ToyGraphicsController.Reach();
    }

    public void OnFail()
    {
        Fail();
        onQTEFail?.Invoke();
        ToyGraphicsController.Fail();
    }

    public void OnSuccess()
    {
        ToyGraphicsController.Succeed();
        onQTESuccess?.Invoke();

        // With chosenFrequency 2, the first success leaves the count at 1 and starts another
        // round. The second success reaches 2, sets m_HasWon and starts nothing further.
        if (IsLastSkillcheck())
        {
            //EVERYTHING SUCCEEDED, RUN SUCCESS TRIGGER
            this.m_HasWon = true;
            return;
        }

        //AN INDIVIDUAL CHECK SUCCEEDED, KEEP GOING
        StartCoroutine(PlayNew());
    }

    private bool IsLastSkillcheck()
    {
        return timesExecutedTotal >= chosenFrequency;
    }

    public override bool OnFlashlightInput(InputAction.CallbackContext ctx)
    {
        // Which button was pressed is not distinguished here; all seven input overrides pass the
        // context straight to the skillcheck.
        Skillcheck.OnInput(ctx);
        return DefaultInputConsumption;
    }

    public override bool OnRunInput(InputAction.CallbackContext ctx)
    {
        Skillcheck.OnInput(ctx);
        return DefaultInputConsumption;
    }

    public override bool OnInteractInput(InputAction.CallbackContext ctx)
    {
        Skillcheck.OnInput(ctx);
        return DefaultInputConsumption;
    }

    public override bool OnMinigameLSouthInput(InputAction.CallbackContext ctx)
    {
        Skillcheck.OnInput(ctx);
        return DefaultInputConsumption;
    }

    public override bool OnMinigameLNorthInput(InputAction.CallbackContext ctx)
    {
        Skillcheck.OnInput(ctx);
        return DefaultInputConsumption;
    }

    public override bool OnMinigameLEastInput(InputAction.CallbackContext ctx)
    {
        Skillcheck.OnInput(ctx);
        return DefaultInputConsumption;
    }

    public override bool OnMinigameLWestInput(InputAction.CallbackContext ctx)
    {
        Skillcheck.OnInput(ctx);
        return DefaultInputConsumption;
    }

    public override void Clear()
    {
        
    }

    public override void OnApplicationFocus(bool hasFocus)
    {
        
    }

    protected override void DifficultyLevel1()
    {
    }

    protected override void DifficultyLevel2()
    {
    }

    protected override void DifficultyLevel3()
    {
    }
}
