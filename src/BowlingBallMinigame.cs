/*
 * Runs a one-shot bowling minigame. After a start prompt, a slider and a goal move for up to five
 * seconds, and a press stops both. The slider's offset from the goal decides between a strike and
 * a randomly picked left or right miss. A game-over screen and EndMinigame then report the
 * outcome. startGamePromptActive, startGame and ReadyForInput gate input so that the first
 * accepted press starts the game and a later one stops the throw.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using NoxLibrary;
using TMPro;
using LazyMagic;
using LazyMagic.LazyClasses;
using UnityEngine.UI;
using UnityEngine.Audio;

public class BowlingBallMinigame : BaseMinigame
{
    [SerializeField] private HorizontalMover Slider;
    [SerializeField] private HorizontalMover Goal;

    [SerializeField]
    private FloatRange AcceptableRange = new FloatRange(0.0f, 0.0f);

    [SerializeField] Image ImageTimer;

    /// <summary>
    /// Set when the movers start and cleared by the first DoPrompts call, so the throw can be
    /// stopped only once.
    /// </summary>
    bool ReadyForInput;
    bool failed;
    bool startGame;
    bool startGamePromptActive;
    public UnityEvent OnPromptConsumed;

    [SerializeField] GameObject ThrowPerfect;
    [SerializeField] GameObject[] ThrowLeftFails;
    [SerializeField] GameObject[] ThrowRightFails;

    [SerializeField] private CanvasGroup gameOverScreenCG;
    [SerializeField] private TMP_Text gameOverTitle;
    [SerializeField] private TMP_Text gameOverDesc;

    [SerializeField, TextArea] private string StrStrikeTitle_text;
    [SerializeField, TextArea] private string StrLoserTitle_text;
    [SerializeField, TextArea] private string StrStrike_text;
    [SerializeField, TextArea] private string StrLoser_text;

    public override int Priority => 9000;
    public override bool DefaultInputConsumption => true;

    IEnumerator Start()
    {
        if (SingletonMB<LocationManager>.Instance)
        {
            BaseMinigame.EVENT_IDENTIFIER = "Arcade/Bowling Ball";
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

        yield return BeginMinigame();
    }

    /// <summary>
    /// Presses during the first second are ignored. After the accepted press, the coroutine waits
    /// three more seconds before play begins.
    /// </summary>
    IEnumerator WaitForStartPrompt()
    {
        yield return new WaitForSeconds(1);
        startGamePromptActive = true;
        yield return new WaitUntil(() => startGame);
        OnPromptConsumed?.Invoke();
        yield return new WaitForSeconds(3);
    }

    IEnumerator BeginMinigame()
    {
        yield return WaitForStartPrompt();

        // Five seconds. The loop also ends as soon as DoPrompts sets Slider.DoMove to false.
        Timer minigameDuration = new Timer(5, 1);

        Slider.DoMove = true;
        Goal.DoMove = true;

        ReadyForInput = true;
        do
        {
            yield return new WaitForSeconds(Time.deltaTime);

            minigameDuration.Run();
            ImageTimer.fillAmount = (minigameDuration.maxSeconds - minigameDuration.elapsedSeconds) / minigameDuration.maxSeconds;
        }
        while(minigameDuration.elapsedSeconds < minigameDuration.maxSeconds && Slider.DoMove);

       
        // The shot is judged on slider minus goal. For example, slider 0.3 and goal 0.25 give
        // 0.05, which must lie in AcceptableRange. On a miss, the slider's own x at or below Min
        // picks a right-side fail, otherwise a left-side fail. A timeout judges the positions
        // where the movers stand.
        if(RangeHelper.Contains(AcceptableRange, Slider.transform.localPosition.x - Goal.transform.localPosition.x))
        {
            ThrowPerfect.SetActive(true);
        }
        else
        {
            failed = true;

            if(Slider.transform.localPosition.x <= AcceptableRange.Min)
            {
                ThrowRightFails.Random(Random.value).SetActive(true);
            }
            else
            {
                ThrowLeftFails.Random(Random.value).SetActive(true);
            }
        }

        yield return new WaitForSeconds(2);

        yield return ShowGameOverScreen();
        EndMinigame();
    }

    /// <summary>
    /// Title and description are chosen from failed before the canvas fades in.
    /// </summary>
    IEnumerator ShowGameOverScreen()
    {
        if(failed)
        {
            gameOverTitle.text = StrLoserTitle_text;
            gameOverDesc.text = StrLoser_text;
        }
        else
        {
            gameOverTitle.text = StrStrikeTitle_text;
            gameOverDesc.text = StrStrike_text;
        }

        LeanTween.alphaCanvas(gameOverScreenCG, 1, 0.77f);
        yield return new WaitForSeconds(0.77f);

        yield return MoveTextAlphaTo(gameOverDesc, 1, 0.77f);
        yield return new WaitForSeconds(0.77f);
        yield return new WaitForSeconds(2.0f);
    }

    IEnumerator MoveTextAlphaTo(TMP_Text text, float target, float duration)
    {
        do
        {
            text.alpha = Mathf.MoveTowards(text.alpha, target, Time.deltaTime / duration);
            yield return new WaitForSeconds(Time.deltaTime / duration);
        }
        while(text.alpha != target);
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

    protected virtual void MinigameFailure()
    {
    }

    public override void EndMinigame()
    {
        if(failed)
            MinigameFailure();
        else
            MinigameSuccess();

        // Just test the minigame.
        if(!SingletonMB<GameManager>.Instance)
        {
            SceneFader.LoadSceneMode = LoadSceneMode.Single;
            BaseMinigame.QueuedCinematics = this.gameObject.scene.name;
        }

        base.EndMinigame();
    }

    /// <summary>
    /// Stops both movers on the first call after ReadyForInput is set. Later calls change nothing
    /// but still return DefaultInputConsumption.
    /// </summary>
    bool DoPrompts()
    {
        if(ReadyForInput)
        {
            Slider.DoMove = false;
            Goal.DoMove = false;
        
            ReadyForInput = false;
        }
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
    /// Only the started phase counts. Presses are ignored before the prompt opens. The first press
    /// after it sets startGame and returns false, and every later press goes to DoPrompts.
    /// </summary>
    public override bool OnSelectInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started)
        {
            if(startGame)
                return DoPrompts();

            if(startGamePromptActive)
                startGame = true;

        }

        return false;
    }
}
