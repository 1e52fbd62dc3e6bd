/*
 * Runs a skeeball match. Start prepares the scene, sets RemainingBalls to Tries and, when
 * AutoGameLoop is on, starts the first turn after startingDelay. Each turn decrements the ball
 * count and tells the shooter to begin a throw. A target entry, gutter or lost ball ends the turn
 * through OnTurnEnd, which the scorekeeper turns into points, and then either the next turn is
 * scheduled or the game ends. Ending compares player 0 with player 1, reports success or failure,
 * records high scores outside the AI scene and shows the end screen.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class SkeeballMinigameRevised : BaseMinigame
{
    [SerializeField] private int Tries = 8;
    [SerializeField] private int RemainingBalls;

    [SerializeField] private int ScoreToBeat = 500;
    [SerializeField] private bool AutoGameLoop = true;
    [SerializeField] private MinigameEndscreenControl EndscreenControl;

    /// <summary>
    /// When false, hold-breath input is not forwarded to the shooter.
    /// </summary>
    public bool ListenForInput = true;

    [SerializeField] private SkeeballShooter Shooter;
    [SerializeField] private ShotSkeeball Ball;
    [SerializeField] private SkeeballTriesUI TriesUI;
    [SerializeField] private SkeeballScorekeeper Scorer;

    [Header("Timing")]
    [SerializeField] private float startingDelay = 2f;
    [SerializeField] private float newTurnDelay = 1f, gameEndDelay = 3f;

    public static Action OnTurnBegun;
    public static Action<int> OnTurnEnd;

    public UnityEvent OnGameStart;

    protected override void Awake()
    {
        base.Awake();
        Ball.OnEnteredTarget += OnTurnOver;
        SkeeballGutter.OnGutter += OnTurnOver;

        LostBallRecall.OnExpired += ListenLostBall;

        GameManager.Instance?.DisableHUD();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Ball.OnEnteredTarget -= OnTurnOver;
        SkeeballGutter.OnGutter -= OnTurnOver;

        LostBallRecall.OnExpired -= ListenLostBall;
    }

    private IEnumerator Start()
    {
        if (LocationManager.Instance)
        {
            EVENT_IDENTIFIER = "Arcade/SkeeBall";
        }
        
        if (GameManager.Instance)
        {
            if (BonnieController.Instance) BonnieController.Instance.DisableAI();
            GameManager.Instance.Oswald.gameObject.SetActive(false);
            GameManager.Instance.SpringBonnie.gameObject.SetActive(false);
            GameManager.Instance.DisableHUD();
        }
        if(BonnieController.Instance != null && BonnieController.Instance.GetSpringBonnie.sameRoomMusic.mixedAudio.PlayingSource != null) 
            Destroy(BonnieController.Instance.GetSpringBonnie.sameRoomMusic.mixedAudio.PlayingSource.gameObject);

        OnGameStart?.Invoke();

        Shooter.Hide();

        RemainingBalls = Tries;

        if (!AutoGameLoop) yield break;

        yield return new WaitForSeconds(startingDelay);

        allowEarlyExit = true;

        DisplayGraphics();

        StartCoroutine(BeginNewTurnDelayed(0, true));
    }

    public void DisplayGraphics()
    {
        Shooter.Show();
    }

    public void OnTurnOver(int points)
    {
        OnTurnEnd?.Invoke(points);

        // With AutoGameLoop off, the turn's points are still reported, but the next turn is left
        // to calls of BeginNewTurn.
        if (!AutoGameLoop) return;

        // The count drops when a turn begins, so with 8 tries the eighth turn leaves 0 and its end
        // calls GameCompleted instead of starting a ninth turn.
        if (RemainingBalls > 0)
        {
            StartCoroutine(BeginNewTurnDelayed(newTurnDelay, true));
        }
        else if (AutoGameLoop) GameCompleted(true);
    }

    private void ListenLostBall()
    {
        OnTurnEnd?.Invoke(0);

        if (!AutoGameLoop) return;

        // A lost ball never enters a target, so it is hidden here, and the next turn starts
        // without newTurnDelay.
        Ball.gameObject.SetActive(false);

        if (RemainingBalls > 0) StartCoroutine(BeginNewTurnDelayed(0, true));
        else GameCompleted(true);
    }


    public void BeginNewTurn(bool isPlayer)
    {
        StartCoroutine(BeginNewTurnDelayed(0, isPlayer));
    }

    public IEnumerator BeginNewTurnDelayed(float delay, bool isPlayer)
    {
        yield return new WaitForSeconds(delay);

        RemainingBalls -= 1;
        TriesUI.SetRemaining(RemainingBalls);

        OnTurnBegun?.Invoke();

        Shooter.BeginNewThrow(isPlayer);
    }


    public override bool OnHoldBreathInput(InputAction.CallbackContext ctx)
    {
        if (ListenForInput)
        {
            Shooter.OnPlayerInput(ctx);
        }

        // Returns DefaultInputConsumption whether or not the input was forwarded.
        return DefaultInputConsumption;
    }

    public void GameCompleted(bool setPoints = false) => StartCoroutine(EndGameWithDelay(setPoints));

    private IEnumerator EndGameWithDelay(bool setPoints)
    {
        yield return new WaitForSeconds(gameEndDelay);
        if (setPoints)
        {
            PointsGameEnd(Scorer.getScore(0));
        }

        if (!SceneManager.GetActiveScene().name.Equals("Minigame_SkeeBall AI"))
        {
            ArcadeHighscore.Instance?.TrySetHighScore(Scorer.getScore(0));
            registerWin();
        }
        
        // Without a GameManager only the load mode and queued scene are set. Otherwise player 0
        // must beat player 1, and because getScore(1) returns 0 when only one scoreboard exists,
        // any positive solo score is a success.
        if (!GameManager.Instance)
        {
            SceneFader.LoadSceneMode = LoadSceneMode.Single;
            QueuedCinematics = gameObject.scene.name;
        }
        else if (Scorer.getScore(0) > Scorer.getScore(1))
        {
            MinigameSuccess();
        }
        else
        {
            MinigameFailure();
        }

        // The AI scene skips the end screen and calls the base EndMinigame directly, so the
        // score-saving override below does not run there.
        if (SceneManager.GetActiveScene().name.Equals("Minigame_SkeeBall AI"))
        {
            ActiveMinigameName = null;
           
            base.EndMinigame();
        }
        else
        {
            EndscreenControl.Begin();
        }
    }

    public override void EndMinigame()
    {
        // The score is stored only when it beats the saved best. The unlock also requires the
        // saved best to equal exactly 800, the game not yet marked beaten, and a recorded win.
        if(Scorer.getScore(0) > GlobalSave.Current.GetInt("SkeeBallCurrentScore", 0))
        {
            GlobalSave.Current.SetInt("SkeeBallCurrentScore", Scorer.getScore(0));

            if(GlobalSave.Current.GetInt("SkeeBallCurrentScore", 0) == 800 && GlobalSave.Current.GetInt("isSkeeBallBeaten", 0) == 0 && BaseMinigame.getHasWon()) 
            {
                GlobalSave.Current.SetInt("isSkeeBallBeaten", 1);
                AudioManager.Instance?.SkeeBallAltMusic(true);
                AlternativeMusicManager.UnlockAlternativeMusic("Pizzaroller");
            }
        }

        base.EndMinigame();
    }

    public void setVersusWon(bool wasWon)
    {
        if(wasWon) MinigameSuccess();
        else MinigameFailure();
    }
}
