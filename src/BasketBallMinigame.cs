/*
 * Runs a timed basketball minigame as a coroutine state machine stepped about once per frame.
 * Start hides the player characters and HUD when a GameManager exists. BeginMinigame then cycles
 * through Wait, StopHoops, StopGauge and Throw until twelve seconds of aiming time pass or six
 * hoops are scored. Presses reach DoPrompts through the select, interact and pause handlers, which
 * advance the mode, while Update reopens Wait once the release timer stops. The game-over screen
 * sets failed when fewer than six hoops were made, and EndMinigame reports the result.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using NoxLibrary;
using TMPro;
using LazyMagic;
using LazyMagic.LazyClasses;
using UnityEngine.UI;
using UnityEngine.Audio;

public class BasketBallMinigame : BaseMinigame
{
    /// <summary>
    /// These are the hoop local x positions that count as centred when Throw judges the shot.
    /// </summary>
    [SerializeField]
    private FloatRange AllowedForPerfectHoop = new FloatRange(-0.035f, 0.035f);

    [SerializeField]
    private FloatRange AllowedForPerfectGauge = new FloatRange(-0.035f, 0.035f);

    [SerializeField]
    Image ImageTimer;

    [SerializeField]
    Transform BasketBallHoop;

    [SerializeField] private Rigidbody2D BallRB2D;
    [SerializeField] private GameObject ActDribble;
    [SerializeField] private GameObject ActThrowLow;
    [SerializeField] private GameObject ActThrowPerfect;
    [SerializeField] private GameObject ActThrowPerfectFail;
    [SerializeField] private GameObject ActThrowTooHigh;

    [SerializeField] private HorizontalMover MovingHoops;
    [SerializeField] private HorizontalMover MovingGauge;

    [SerializeField] private TMP_Text PressKeyHint;
    [SerializeField] private TMP_Text HoopsCounter;

    /// <summary>
    /// Debounce flag: DoPrompts ignores presses while it is false. It stays false until
    /// BeginMinigame's opening one-second wait has passed.
    /// </summary>
    bool readyForPrompts;

    const int MAX_SCORE = 6;
    public int score;
    public bool allowedToStopWait;
    public BallMode currentMode;

    [SerializeField] private CanvasGroup gameOverScreenCG;
    [SerializeField] private TMP_Text gameOverDesc;
    [SerializeField] private TMP_Text lbl_counter;

    [SerializeField, TextArea] private string StrNotEnough_text;
    [SerializeField, TextArea] private string StrGotScore_text;
    [SerializeField, TextArea] private string StrStop_text;
    [SerializeField, TextArea] private string StrRelease_text;
    [SerializeField, TextArea] private string StrStart_text;

    /// <summary>
    /// This is the delay before Wait accepts a press again. BeginMinigame creates it already
    /// expired so the first Wait opens at once, and Throw resets it.
    /// </summary>
    private Timer ReleaseDuration;

    /// <summary>
    /// Set only by ShowGameOverScreen, so EndMinigame must run after that screen.
    /// </summary>
    bool failed;

    public override int Priority => 9000;
    public override bool DefaultInputConsumption => true;

    IEnumerator Start()
    {
        // The event id changes only inside the normal game flow. When the scene is played on its
        // own, the base default stays.
        if (SingletonMB<LocationManager>.Instance)
        {
            BaseMinigame.EVENT_IDENTIFIER = "Arcade/Basket Ball";
        }

        if (SingletonMB<GameManager>.Instance)
        {
            if (SingletonMB<BonnieController>.Instance)
            {
                SingletonMB<BonnieController>.Instance.enabled = false;
            }
            SingletonMB<GameManager>.Instance.Oswald.gameObject.SetActive(false);
            SingletonMB<GameManager>.Instance.SpringBonnie.gameObject.SetActive(false);
            SingletonMB<GameManager>.Instance.DisableHUD();
        }      

        ImageTimer.fillAmount = 1;
        score = 0;
        UpdateUICounter();

        yield return BeginMinigame();
    }

    /// <summary>
    /// Opens Wait immediately by expiring the release timer, skipping the rest of the delay and
    /// showing the start hint.
    /// </summary>
    public void DoAllowStopWait() {
        allowedToStopWait = true;
        ReleaseDuration.Expire();
        PressKeyHint.GetComponent<ConvertStringInputScript>()?.SetCachedText(StrStart_text);
        PressKeyHint.GetComponent<ConvertStringInputScript>()?.Parse();
    }

    protected override void Awake()
    {
        base.Awake();
    }

    IEnumerator BeginMinigame()
    {
        yield return new WaitForSeconds(1);

        // Aiming time: this timer only runs in StopHoops and StopGauge, so time spent waiting or
        // watching a throw does not count toward the twelve seconds.
        Timer minigameDuration = new Timer(12, 1);
        ReleaseDuration = new Timer(3, 1);
        ReleaseDuration.Expire();
        readyForPrompts = true;

        currentMode = BallMode.Wait;
        allowedToStopWait = false;

        do
        {
            switch(currentMode)
            {
                case BallMode.StopHoops:
                    // The hoops are randomised and started only when they are not already moving.
                    // DoMove stays true until DoPrompts stops it.
                    if(!MovingHoops.DoMove)
                    {
                        MovingHoops.RandomDirection();
                        MovingHoops.RandomPosition();
                        MovingHoops.DoMove = true;
                    }
                    PressKeyHint.GetComponent<ConvertStringInputScript>()?.SetCachedText(StrStop_text);
                    PressKeyHint.GetComponent<ConvertStringInputScript>()?.Parse();
                    minigameDuration.Run();
                    // With 12 max seconds and 3 elapsed, the timer image fills to (12 - 3) / 12 =
                    // 0.75.
                    ImageTimer.fillAmount = (minigameDuration.maxSeconds - minigameDuration.elapsedSeconds) / minigameDuration.maxSeconds;
                break;

                case BallMode.StopGauge:
                    if(!MovingGauge.DoMove)
                    {
                        MovingGauge.RandomDirection();
                        MovingGauge.RandomPosition();
                        MovingGauge.DoMove = true;
                    }
                    PressKeyHint.GetComponent<ConvertStringInputScript>()?.SetCachedText(StrRelease_text);
                    PressKeyHint.GetComponent<ConvertStringInputScript>()?.Parse();

                    minigameDuration.Run();
                break;

                case BallMode.Throw:
                    PressKeyHint.GetComponent<ConvertStringInputScript>()?.SetCachedText(string.Empty);
                    PressKeyHint.GetComponent<ConvertStringInputScript>()?.Parse();            

                    // Throw lasts a single pass. It clears the input flag, restarts the release
                    // timer and returns to Wait before judging. Wait then reopens only after
                    // ReleaseDuration runs out or DoAllowStopWait is called.
                    allowedToStopWait = false;
                    ReleaseDuration.Reset();
                    currentMode = BallMode.Wait;

                    // If the gauge is centred, the hoop position decides between perfect and
                    // perfect-but-missed. Otherwise, a gauge at or below Min plays the low throw
                    // and anything else the too-high throw. For example, gauge x -0.2 gives low
                    // and 0.1 gives too high.
                    if(RangeHelper.Contains(AllowedForPerfectGauge, MovingGauge.transform.localPosition.x))
                    {
                        if(RangeHelper.Contains(AllowedForPerfectHoop, MovingHoops.transform.localPosition.x))
                        {
                            ActThrowPerfect.SetActive(true);
                        }
                        else
                        {
                            ActThrowPerfectFail.SetActive(true);
                        }
                    }
                    else if(MovingGauge.transform.localPosition.x <= AllowedForPerfectGauge.Min)
                    {
                        ActThrowLow.SetActive(true);
                    }
                    else
                    {
                        ActThrowTooHigh.SetActive(true);
                    }
                break;
            }
          
            ImageTimer.fillAmount = (minigameDuration.maxSeconds - minigameDuration.elapsedSeconds) / minigameDuration.maxSeconds;
            // Waits roughly one frame between passes.
            yield return new WaitForSeconds(Time.deltaTime);
        }
        while(minigameDuration.elapsedSeconds < minigameDuration.maxSeconds && score < MAX_SCORE);

        yield return ShowGameOverScreen();
        EndMinigame();
    }

    private void Update()
    {
        // A false result from Run() is taken as the release timer having finished. The unlock
        // happens once, because allowedToStopWait blocks repeats.
        if(currentMode == BallMode.Wait && !ReleaseDuration.Run() && !allowedToStopWait)
        {
            allowedToStopWait = true;
            PressKeyHint.GetComponent<ConvertStringInputScript>()?.SetCachedText(StrStart_text);
            PressKeyHint.GetComponent<ConvertStringInputScript>()?.Parse();
        }
    }

    IEnumerator ShowGameOverScreen()
    {
        LeanTween.alphaCanvas(gameOverScreenCG, 1, 0.77f);
        yield return new WaitForSeconds(0.77f);

        // Reaching MAX_SCORE is what separates success from failure. Running out of time with
        // fewer hoops sets failed.
        if(score >= MAX_SCORE)
        {
            gameOverDesc.text = StrGotScore_text;
        }
        else
        {
            failed = true;
            gameOverDesc.text = StrNotEnough_text;
        }

        yield return MoveTextAlphaTo(gameOverDesc, 1, 0.77f);
        yield return new WaitForSeconds(0.77f);
        yield return new WaitForSeconds(2.0f);
    }

    /// <summary>
    /// Alpha moves by deltaTime/duration per step, and each wait also lasts deltaTime/duration
    /// seconds. At 60 fps with 0.77 seconds that is about 0.022 per step, roughly 46 steps from 0
    /// to 1. MoveTowards lands exactly on the target, which ends the loop.
    /// </summary>
    IEnumerator MoveTextAlphaTo(TMP_Text text, float target, float duration)
    {
        do
        {
            text.alpha = Mathf.MoveTowards(text.alpha, target, Time.deltaTime / duration);
            yield return new WaitForSeconds(Time.deltaTime / duration);
        }
        while(text.alpha != target);
    }

    public enum BallMode
    {
        StopHoops,
        StopGauge,
        Throw,
        Wait
    }

    public override void EndMinigame()
    {
        // The parameterless overloads declared in this class are the ones called here.
        if(failed)
            MinigameFailure();
        else
            MinigameSuccess();

        // Just test the minigame.
        if(!SingletonMB<GameManager>.Instance)
        {
            // A queued scene name outranks every other destination in the base EndMinigame, so
            // this scene reloads and can be played again.
            SceneFader.LoadSceneMode = LoadSceneMode.Single;
            BaseMinigame.QueuedCinematics = this.gameObject.scene.name;
        }

        base.EndMinigame();
    }

    /// <summary>
    /// Records the win through the base helper, then adds the event id to the task list and the
    /// exporter.
    /// </summary>
    protected virtual void MinigameSuccess()
    {
        base.MinigameSuccess();
        ActiveMinigameSuccess = true;

        GameSave.Current.TasksCompleted.Add(EVENT_IDENTIFIER);
        QuestObjectiveExporter.TryAddToList(JumpStateDebug.PopulateType.TasksCompleted, EVENT_IDENTIFIER);
    }

    /// <summary>
    /// EndMinigame's failure path calls this, and it does nothing further.
    /// </summary>
    protected virtual void MinigameFailure()
    {
    }

    /// <summary>
    /// An amount of MAX_SCORE or more in one call is ignored, while smaller amounts are added to
    /// the total. After the counters refresh, the remaining-hoops text is copied into lbl_counter's
    /// first child, which is then switched on.
    /// </summary>
    public void AddScore(int score)
    {
        if(score >= MAX_SCORE)
        {
            return;
        }

        this.score += score;
        UpdateUICounter();

        lbl_counter.transform.GetChild(0).GetComponent<TMP_Text>().text = lbl_counter.text;
        lbl_counter.transform.GetChild(0).gameObject.SetActive(true);
    }

    public void UpdateUICounter()
    {
        // lbl_counter shows hoops still needed and HoopsCounter shows hoops made, both clamped. A
        // score of 4 shows 2 and 4, and a score of 7 shows 0 and 6.
        lbl_counter.text = string.Format("{0}", Mathf.Max(MAX_SCORE - score, 0));
        HoopsCounter.text = string.Format("{0}", Mathf.Min(MAX_SCORE, score));
    }

    /// <summary>
    /// Each accepted press advances one step: Wait goes to StopHoops only once allowedToStopWait is
    /// set, zeroing the ball and starting the dribble. StopHoops goes to StopGauge and StopGauge
    /// goes to Throw. Further presses are ignored for 0.15 seconds. Always returns
    /// DefaultInputConsumption.
    /// </summary>
    bool DoPrompts()
    {
        if(!readyForPrompts)
            return DefaultInputConsumption;

        readyForPrompts = false;
        
        switch(currentMode)
        {
            case BallMode.StopHoops:
                currentMode = BallMode.StopGauge;
                MovingHoops.DoMove = false;
            break;
            
            case BallMode.StopGauge:
                 currentMode = BallMode.Throw;
                 MovingGauge.DoMove = false;
            break;
            
            case BallMode.Wait:
                if(allowedToStopWait)
                {
                    allowedToStopWait = false;
                    currentMode = BallMode.StopHoops;
                    BallRB2D.velocity = Vector3.zero;
                    ActDribble.SetActive(true);
                }
            break;
        }

        this.InvokeDelayed(0.15f, () =>
        {
            readyForPrompts = true;
        });
        return DefaultInputConsumption;
    }

    public override bool OnPauseInput(InputAction.CallbackContext ctx)
    {
        return OnSelectInput(ctx);
    }

    public override bool OnInteractInput(InputAction.CallbackContext ctx)
    {
        return OnSelectInput(ctx);
    }
    /// <summary>
    /// Only the started phase acts, and pause and interact are routed here, so any of those buttons
    /// advances the game.
    /// </summary>
    public override bool OnSelectInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started)
            return DoPrompts();

        return false;        
    }
}
