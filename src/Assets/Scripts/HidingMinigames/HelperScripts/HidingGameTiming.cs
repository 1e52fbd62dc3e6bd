/*
 * Times the passes of Bonnie's walk animation in a hiding minigame and decides when it ends.
 * BeginGame picks an iteration count and start direction, then delayAndPlay waits, checks EndGame,
 * shows the optional eye indicator and plays the animation at a weighted random speed.
 * OnAnimationEnd is the hook that repeats this loop. EndGame ends by failure if the mechanic has
 * failed. Otherwise it ends by success once enough passes have run or the mechanic has won,
 * depending on WinningEndsGame. Failure calls MinigameFailure after a delay; OnJumpscareAppear
 * leads to game over.
 */
using System.Collections;
using UnityEngine;
public class HidingGameTiming : MonoBehaviour
{
    [System.Serializable]
    public class PossibleSpeeds
    {
        [System.Serializable]
        public struct SpeedChance
        {
            public float Speed;
            public float Weight;
        }

        [SerializeField]
        private SpeedChance[] Options;

        [SerializeField]
        private float totalWeights;

        public void Init()
        {
            // Sums the weights used by getSpeed. It is called only from OnValidate, so the stored,
            // serialized sum is what runtime picks rely on.
            totalWeights = 0f; 
            foreach (SpeedChance chance in Options)
            {
                totalWeights += chance.Weight;
            }
        }

        public float getSpeed()
        {
            // Cumulative weighted pick. With weights 1 and 3, the total is 4. A roll of 2.5 is not
            // below 1 but is below 4, so the second speed is returned.
            float randomValue = Random.Range(0f, totalWeights);
            float cumulativeWeight = 0f;

            foreach (var option in Options)
            {
                cumulativeWeight += option.Weight;
                if (randomValue < cumulativeWeight)
                {
                    return option.Speed;
                }
            }

            return -1f; // Fallback
        }
    }

    /// <summary>
    /// Both ends are inclusive because chooseIterations adds 1 to Max. The default 1 to 1 always
    /// yields one pass.
    /// </summary>
    [SerializeField]
    public IntRange Iterations = new IntRange(1, 1);

    [SerializeField]
    [Tooltip("Set at runtime")]
    protected int chosenIterations;

    [SerializeField]
    private float JumpscareDuration = 1.5f;

    [SerializeField]
    private FloatRange JumpscareDelay = new FloatRange(.1f, .5f);

    [SerializeField]
    [Tooltip("When to kill?")]
    private JumpscareJuncture JumpscareTiming = JumpscareJuncture.FAILURE_IMMEDIATE;

    public enum JumpscareJuncture
    {
        FAILURE_IMMEDIATE,
        BONNIE_OFFSCREEN
    }

    //Immediately determine the test as passed. 
    [SerializeField]
    private bool immediateWinning = false;

    [SerializeField]
    private float ShakeMagnitude = 0.1f;

    [SerializeField]
    private PossibleSpeeds Speeds;
    [SerializeField]
    private float indicatorWarningSeconds = .14f;

    [SerializeField]
    private bool useIndicator;

    public enum StartDirectionType
    {
        RANDOM,
        LEFT,
        RIGHT,
        BONNIE
    }

    [SerializeField]
    protected StartDirectionType StartDirection;

    [SerializeField]
    private FloatRange secondsBetweenPasses = new FloatRange(2f, 2f);

    [SerializeField]
    private FloatRange secondsAtEnd = new FloatRange(.5f, 1f);

    [SerializeField]
    private int executions;

    [SerializeField]
    private bool isBonnieOnscreen;

    [SerializeField]
    private bool hasGameEnded;

    [SerializeField]
    protected AlternatingAnimation Animations;

    [SerializeField]
    private HidingGameHousekeeping GameController;

    [SerializeField]
    private BreathingBonnieIndicator EyeIndicator;

    [SerializeField]
    protected MechanicHidingMinigame GameMechanic;

    [SerializeField]
    public CameraShake ScreenShake;

    [SerializeField]
    private CameraSway ScreenSway;

    [SerializeField]
    private HidingGameTutorialManager Tutorial;

    public System.Action OnBonnieEnter;
    public System.Action OnBonnieExit;

    /// <summary>
    /// These two flags are complements. Without a mechanic, or when winning doesn't end the game,
    /// only the pass count can end it in success.
    /// </summary>
    private bool EndViaIterations => GameMechanic == null || GameMechanic.WinningEndsGame == false;
    private bool EndViaGameplay => GameMechanic != null && GameMechanic.WinningEndsGame;

    public bool HasGameEnded => hasGameEnded;
    public int Executions => executions;
    public bool IsBonnieOnScreen => isBonnieOnscreen;
    public bool IsWarningNeeded => GameMechanic == null;

    public bool HideIndicator => !useIndicator;

    public void OnValidate()
    {
        Speeds.Init();
    }

    public virtual void Awake()
    {
        if (GameMechanic)
        {
            // These subscriptions are removed in OnDestroy.
            GameMechanic.OnMinigameDefeat += ListenForFailure;
            GameMechanic.OnMinigameInstantWin += ListenForSuccess;
        }
    }

    protected virtual void chooseIterations()
    {
        // Random.Range's int maximum is exclusive, hence +1. For example, a range of 2 to 4 gives
        // 2, 3 or 4.
        chosenIterations = Random.Range(Iterations.Min, Iterations.Max + 1);
        StartDirectionType ChosenDirection;

        if (StartDirection == StartDirectionType.BONNIE)
        {
            // A BONNIE start direction resolves to LEFT or RIGHT here, or to RANDOM when no
            // GameManager exists.
            ChosenDirection = GetBonnieDirection();
        }
        else
        {
            ChosenDirection = StartDirection;
        }

        //Not bonnie
        if (ChosenDirection == StartDirectionType.RANDOM)
        {
            Animations.InitRandom();
            return;
        }

        //Not Random
        Animations.InitDirection(ChosenDirection == StartDirectionType.LEFT);
    }


    protected StartDirectionType GetBonnieDirection()
    {
        if (SingletonMB<GameManager>.Instance == null)
        {
            return StartDirectionType.RANDOM;
        }

        // Oswald at or left of Spring Bonnie's x, including equal positions, gives LEFT.
        if (SingletonMB<GameManager>.Instance.Oswald.Position.x <= SingletonMB<GameManager>.Instance.SpringBonnie.Position.x)
        {
            return StartDirectionType.LEFT;
        }

        return StartDirectionType.RIGHT;
    }

    private void OnDestroy()
    {
        if (GameMechanic)
        {
            GameMechanic.OnMinigameDefeat -= ListenForFailure;
            GameMechanic.OnMinigameInstantWin -= ListenForSuccess;
        }
    }

    public virtual void BeginGame()
    {
        // The mechanic is begun before the passes start, and the iteration count must be chosen
        // before the first delayAndPlay reads it.
        Tutorial?.TriggerIfFirstTime();
        GameMechanic?.Begin();

        chooseIterations();
        StartCoroutine(delayAndPlay());
    }

    public virtual void NoGame()
    {
        EyeIndicator.gameObject.SetActive(false);
        GameMechanic?.Clear();
        GameController.ClearSearchFeedback();
    }

    //Hook for when bonnie animation ends
    public virtual void OnAnimationEnd()
    {
        // Each pass end clears the onscreen flag and notifies listeners even when the game has
        // already ended.
        isBonnieOnscreen = false;
        OnBonnieExit?.Invoke();

        if (hasGameEnded)
        {
            return;
        }

        if (useIndicator)
        {
            EyeIndicator.StartUnseenTransition();
        }

        // When EndGame starts an ending, the loop stops. Otherwise another delayed pass is
        // scheduled.
        if (EndGame())
        {
            return;
        }

        StartCoroutine(delayAndPlay());
    }

    public void OnJumpscareAppear()
    {
        StartCoroutine(HandleJumpscare());
    }

    private IEnumerator delayAndPlay()
    {
        // EndGame is checked after the wait, so a failure or win during the gap ends the game
        // before Bonnie appears again.
        yield return new WaitForSeconds(GetWalkDelay());

        if (EndGame())
        {
            yield break;
        }

        if (useIndicator)
        {
            EyeIndicator.StartSeenTransition();
            yield return new WaitForSeconds(indicatorWarningSeconds);
        }

        // The pass is counted when it starts, so with one iteration the first OnAnimationEnd
        // already meets the count.
        executions++;
        isBonnieOnscreen = true;
        OnBonnieEnter?.Invoke();
        Animations.PlayAnimation(Speeds.getSpeed());
    }

    protected virtual float GetWalkDelay()
    {
        return Random.Range(secondsBetweenPasses.Min, secondsBetweenPasses.Max);
    }

    protected virtual float GetSecondsAtEnd()
    {
        return Random.Range(secondsAtEnd.Min, secondsAtEnd.Max);
    }

    private bool EndGame()
    {
        // It returns true only when this call starts an ending. A game already ended, or with
        // failure already under way, yields false.
        if (hasGameEnded || isFailureInitiated)
        {
            return false;
        }

        //FAILURE
        if (GameMechanic && GameMechanic.HasFailed)
        {
            StartCoroutine(Failure());
            hasGameEnded = true;
            return hasGameEnded;
        }

        if (EndViaIterations && executions >= chosenIterations)
        {
            StartCoroutine(Success());
            hasGameEnded = true;
            return hasGameEnded;
        }

        if (GameMechanic && EndViaGameplay && GameMechanic.HasWon)
        {
            StartCoroutine(Success());
            hasGameEnded = true;
            return hasGameEnded;
        }

        hasGameEnded = false;
        return hasGameEnded;
    }

    private bool isFailureInitiated = false;

    private IEnumerator Failure()
    {
        isFailureInitiated = true;

        // The random delay comes between the failure decision and reporting it to GameController.
        yield return new WaitForSeconds(Random.Range(JumpscareDelay.Min, JumpscareDelay.Max));

        GameController.MinigameFailure();
    }

    private IEnumerator HandleJumpscare()
    {
        // The sway is stopped and the shake started before the wait. Capture is set before
        // GameOver.
        ScreenSway.StopImmediately();

        if (ScreenShake != null)
        {
            ScreenShake.Shake(ShakeMagnitude);
        }

        GameMechanic?.Clear();
        GameController.ClearSearchFeedback();
        EyeIndicator.gameObject.SetActive(false);

        yield return new WaitForSeconds(JumpscareDuration);

        GameManagerCommands.SetOswaldCaptured();
        GameManagerCommands.GameOver();
    }

    private IEnumerator Success()
    {
        Tutorial?.MinigameWon();
        yield return new WaitForSeconds(GetSecondsAtEnd());

        // A failure during the end pause overrides the success, and MinigameSuccess is not called.
        if (GameMechanic != null && GameMechanic.HasFailed)
        {
            StartCoroutine(Failure());
            yield break;
        }

        GameController.MinigameSuccess();
    }

    private void ListenForFailure()
    {
        // With BONNIE_OFFSCREEN timing, nothing happens here, and the failure is instead picked up
        // by EndGame at the next pass end or walk delay.
        if (JumpscareTiming == JumpscareJuncture.FAILURE_IMMEDIATE)
        {
            //This begins failure, it doesn't alert successfully Bonnie missed
            StartCoroutine(Failure());
            hasGameEnded = true;
        }
    }

    protected virtual void ListenForSuccess()
    {
        //Immediately turn around if input was processed successfully
        if (immediateWinning)
        {
            StartCoroutine(Success());
            hasGameEnded = true;
        }
    }
}
