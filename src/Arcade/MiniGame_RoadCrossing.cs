/*
 * Runs a grid-stepping arcade minigame in which each move input shifts the player one step,
 * obstacles can carry the player by parenting it, and reaching a pizza goal scores points and
 * starts the next round. Start initializes the game, waits for the Active state, then waits for
 * death, failure or inactivity before EndState judges the result by score. Each round runs in the
 * InitializeRound coroutine held in LevelProcessing. NextRound stops that coroutine and restarts
 * it, spawning a new set of goals and raising the difficulty index whenever RoadCrossingGameData
 * reports that none remain. The spawned goals, filled tables and attachment flag are shared state
 * that the movement checks read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using MoreMountains.Feedbacks;

using LazyMagic.LazyClasses;

/// <summary>
/// Per-run state: pizzasActive counts the goals left in the current set, and respawnPizzas tells
/// InitializeRound to spawn a new set, after which InitializeRound clears it again.
/// </summary>
[System.Serializable]
public class RoadCrossingGameData : MinigameData
{
    public int pizzasActive = 0;
    [HideInInspector] public bool respawnPizzas = false;

    public RoadCrossingGameData()
    {
        pizzasActive = 0;
        currentScore = 0;
    }

    /// <summary>
    /// This only ever raises the flag. Because a new instance starts at zero, the first NextRound
    /// call always requests a spawn.
    /// </summary>
    public void CheckNextLevel()
    {
        if (pizzasActive <= 0)
            respawnPizzas = true;
    }
}

public class MiniGame_RoadCrossing : Minigame_PointsArcadeGame<RoadCrossingGameData>
{
    /// <summary>
    /// Vertical bounds use inclusive tests: an upward step that would reach MaxYLimit is refused,
    /// and so is a downward step that would reach MinYLimit. The X limits use strict tests instead.
    /// </summary>
    [SerializeField] private float MaxYLimit = 62.3f;
    [SerializeField] private float MinYLimit = 57f;

    /// <summary>
    /// Blocking box shared by both collision checks: a target position is inside a table when its x
    /// is within plus or minus TableXExtents of the table's x and its y is strictly above
    /// TableFrontY.
    /// </summary>
    [SerializeField] private float TableFrontY = 61.4f;
    [SerializeField] private float TableXExtents = 0.63f;

    [SerializeField] private Transform _Player;
    [SerializeField] private CapsuleCollider2D _PlayerColl;
    /// <summary>
    /// Every step moves the player by exactly this distance, and the grid math in MovePlayer and
    /// OnGrid divides positions by it, so it must be nonzero.
    /// </summary>
    [SerializeField] private float _PlayerMovementDistance;
    /// <summary>
    /// Net offset from the restart position, changed by each applied step and reset to zero at the
    /// start of every round.
    /// </summary>
    [SerializeField] Vector2 _CurrentPlayerMovePath;
    [SerializeField] private float MaxXLimit;
    [SerializeField] private float MinXLimit;
    [SerializeField] private Image _Timer;
    [SerializeField] private float _GameTimerLength;
    /// <summary>
    /// Index 0 is used at initialization. Later lookups clamp the difficulty level, so levels past
    /// the end keep the last speed.
    /// </summary>
    [SerializeField] private float[] _GameTimerSpeedsByLevel;
    /// <summary>
    /// Read by clamped difficulty index when goals respawn, and null entries are skipped.
    /// deactivateByLevel below follows the same rule.
    /// </summary>
    [SerializeField] private RoadCrossing_ObstacleSpawner[] spawnersToActivateByLevel;
    [SerializeField] private GameObject[] deactivateByLevel;
    [SerializeField] private UnityEngine.Events.UnityEvent _OnEndMiniGame;
    [SerializeField] private UnityEngine.Events.UnityEvent _OnPlayerHit;
    [SerializeField] private UnityEngine.Events.UnityEvent _OnPlayerMove;
    [SerializeField] private UnityEngine.Events.UnityEvent _OnPizzaAcquired;
    [SerializeField] private UnityEngine.Events.UnityEvent _OnPlayerAttach;
    [SerializeField] private UnityEngine.Events.UnityEvent _OnPlayerDetach;

    /// <summary>
    /// Candidate goals, from which InitializeRound activates a random distinct subset. It needs at
    /// least as many entries as the level's goal count, or the selection loop cannot finish.
    /// </summary>
    [SerializeField] public List<Transform> _Pizzas = new List<Transform>();
    [SerializeField] private List<RoadCrossing_Obstacle> _AllObstacles = new List<RoadCrossing_Obstacle>();
    [SerializeField] private List<RoadCrossing_Obstacle> _Tables = new List<RoadCrossing_Obstacle>();
    [SerializeField] private bool _PlayerAttached;
    [SerializeField] private Transform _PlayerDefaultParent;
    /// <summary>
    /// Tables that block upward steps. Entries are added without duplicates through
    /// AddBlockedTransform and cleared whenever a new goal set spawns.
    /// </summary>
    [SerializeField] public List<Transform> filledTables = new List<Transform>();
    /// <summary>
    /// Goals active in the current set. They block horizontal steps into their box.
    /// </summary>
    [SerializeField] public List<Transform> spawnedPizzaGoals = new List<Transform>();

    public bool isPlayerAttached { get { return _PlayerAttached; } }

    /// <summary>
    /// Captured once in InitializeMiniGame and restored at the start of every round.
    /// </summary>
    private Vector2 _PlayerRestartPos;
    private bool _AllowStart = false;

    /// <summary>
    /// Goals per spawn, indexed by difficulty level. Levels past the end reuse the last entry, 4.
    /// </summary>
    [SerializeField] private int[] numberTablesByLevel = new int[]{2, 2, 2, 3, 3, 3, 4};
    [SerializeField] private int currentDifficultyLevel = 0;
    [SerializeField] GameObject _StopMusic;
    public bool canMove = true;
    public Vector2 lastMoveDir = new Vector2();

    private LazyMagic.LazyClasses.Timer _MiniGameTimer = null;
    Coroutine LevelProcessing;
    /// <summary>
    /// Static handle to the most recently awakened instance, assigned before base.Awake runs.
    /// </summary>
    public static MiniGame_RoadCrossing instance = null;

    protected override void Awake()
    {
        instance = this;
        base.Awake();
    }

    protected override void InitializeMiniGame()
    {
        GetComponentInChildren<PauseResume>().PauseAudioSource();
        // The restart position is read before anything moves the player, so each round resets to
        // the scene's starting spot.
        _PlayerRestartPos = _Player.transform.position;
        // The fresh data starts with pizzasActive at 0, so the first CheckNextLevel call requests
        // a goal spawn.
        _GameData = new RoadCrossingGameData();
        _MiniGameTimer = new Timer(_GameTimerLength, 1f, false);
        _MiniGameTimer.SetSpeed(_GameTimerSpeedsByLevel[0]);
        _PlayerDefaultParent = _Player.parent;

        if(LocationManager.Instance)
        {
            EVENT_IDENTIFIER = "Arcade/RoadCrossing";
        }

        if(GameManager.Instance)
        {
            if(BonnieController.Instance)
            {
                BonnieController.Instance.DisableAI();
            }

            GameManager.Instance.Oswald.gameObject.SetActive(false);
            GameManager.Instance.SpringBonnie.gameObject.SetActive(false);
            GameManager.Instance.DisableHUD();
        }

        // Each obstacle gets a reference to this game before it is activated.
        foreach(var Obstacle in _AllObstacles)
        {
            Obstacle.InitialzeObject(this);
            Obstacle.ActivateObstacle();
        }
        // This first round runs with respawnPizzas still false, so no goals appear. Once the state
        // turns Active, Start's NextRound sets the flag and replaces this coroutine with one that
        // spawns goals.
        LevelProcessing = StartCoroutine(InitializeRound());
    }

    protected override IEnumerator Start()
    {
        if (BonnieController.Instance != null && BonnieController.Instance.GetSpringBonnie.sameRoomMusic.mixedAudio.PlayingSource != null)
        {
            Destroy(BonnieController.Instance.GetSpringBonnie.sameRoomMusic.mixedAudio.PlayingSource.gameObject);
        }

        allowEarlyExit = true;

        _AllowStart = true;
        InitializeMiniGame();
        // The round loop and input stay idle until the base class switches the state to Active.
        yield return new WaitUntil(() => gameState == MiniGameState.Active);
        NextRound();
        // Any PlayerDeath, Failure or NotActive state ends the run, so a timer expiry, an obstacle
        // hit or an exit all reach EndState from here.
        yield return new WaitUntil(()=> gameState == MiniGameState.PlayerDeath || gameState == MiniGameState.Failure || gameState == MiniGameState.NotActive);
        EndState();
    }

    /// <summary>
    /// Performs one step per call. The horizontal branches are tested first, so diagonal input only
    /// moves the player sideways. Every refused move exits early and skips the collider toggle and
    /// the lastMoveDir update at the end.
    /// </summary>
    IEnumerator MovePlayer(Vector2 Direction)
    {
        if(_AllowStart)
        {
            if(!canMove)
                yield break;

            // The flag is saved before DetachPlayer clears it, because the upward branch needs it
            // later to decide on the grid-alignment step.
            var WasAttached = _PlayerAttached;
            if(_PlayerAttached)
            {
                DetachPlayer();
                // The coroutine waits one frame after detaching before it reads the player's
                // position.
                yield return new WaitForEndOfFrame();
            }

            if(Direction.x > 0)
            {
                if(_Player.transform.position.x + _PlayerMovementDistance > MaxXLimit)
                {
                    yield break;
                }
                else if(CollidesWithPizzaGoal(new Vector2(_Player.transform.position.x + _PlayerMovementDistance, _Player.transform.position.y)))
                {
                    yield break;
                }
                else
                {
                    _OnPlayerMove?.Invoke();
                    //Account for any weird rounding errors
                    var newPosX = _Player.transform.position.x;
                    // Example: x = 3.14159 becomes 3.14, and a step of 0.5 then gives 3.64.
                    // Without the rounding, leftover fractions from riding obstacles would build
                    // up over repeated steps.
                    newPosX = System.Convert.ToSingle(System.Math.Round(newPosX, 2));
                    _Player.transform.position = new Vector2( newPosX + _PlayerMovementDistance , _Player.transform.position.y);
                    _CurrentPlayerMovePath.x += _PlayerMovementDistance;
                }
            }
            else if(Direction.x < 0)
            {
                if(_Player.transform.position.x - _PlayerMovementDistance < MinXLimit)
                {
                    yield break;
                }
                else if(CollidesWithPizzaGoal(new Vector2(_Player.transform.position.x - _PlayerMovementDistance, _Player.transform.position.y)))
                {
                    yield break;
                }
                else
                {
                    _OnPlayerMove?.Invoke();
                    //Account for any weird rounding errors
                    var newPosX = _Player.transform.position.x;
                    newPosX = System.Convert.ToSingle(System.Math.Round(newPosX, 2));
                    _Player.transform.position = new Vector2( newPosX - _PlayerMovementDistance , _Player.transform.position.y);
                    _CurrentPlayerMovePath.x -= _PlayerMovementDistance;
                }
            }
            else if(Direction.y > 0)
            {
                if(_Player.transform.position.y + _PlayerMovementDistance >= MaxYLimit)
                {
                    yield break;
                }
                else
                if(CollidesWithFilledTable(new Vector2(_Player.transform.position.x, _Player.transform.position.y + _PlayerMovementDistance)))
                {
                    yield break;
                }
                else
                {
                    _OnPlayerMove?.Invoke();
                    _Player.transform.position = new Vector2( _Player.transform.position.x , _Player.transform.position.y + _PlayerMovementDistance);
                    
                    _CurrentPlayerMovePath.y += _PlayerMovementDistance;
                    // After stepping up off a moving object, a second, separate MovePlayer
                    // coroutine takes a full horizontal step toward whichever grid line is nearer.
                    // With a step of 1 and x = 3.7, the left gap is 0.7 and the right gap is 0.3,
                    // so it steps right. At x = 3.3 it steps left. Ties also go left.
                    if(WasAttached)
                    {
                        //Get the current x position on the grid
                        var gridXFloat = (_Player.transform.position.x)/_PlayerMovementDistance;

                        //Get the left grid that we're checking against the unrounded gridX
                        var numerator = (_PlayerMovementDistance * Mathf.Floor(gridXFloat));
                        var roundedDownGridVal = _Player.transform.position.x - numerator;

                        //Get the right grid that we're checking against the unrounded gridX
                        var roundedUpGridVal = (numerator + _PlayerMovementDistance) - _Player.transform.position.x;

                        //Check closest table to the grid movement snapping
                        if(roundedDownGridVal > roundedUpGridVal)
                        {
                            StartCoroutine(MovePlayer(new Vector2(1,0)));
                        }
                        else
                        {
                            StartCoroutine(MovePlayer(new Vector2(-1,0)));

                        }
                    }
                }
            }
            else if(Direction.y < 0)
            {
                if(_Player.transform.position.y - _PlayerMovementDistance <= MinYLimit)
                {
                    yield break;
                }
                else
                {
                    _OnPlayerMove?.Invoke();

                    // The event fires first. The position and the path change only when the new y
                    // would stay non-negative.
                    if(_Player.transform.position.y - _PlayerMovementDistance >= 0)
                    {
                        _Player.transform.position = new Vector2( _Player.transform.position.x , _Player.transform.position.y - _PlayerMovementDistance);
                        _CurrentPlayerMovePath.y -= _PlayerMovementDistance;
                    }
                }
            }

            //Toggle collider to trigger overlap checks
            _PlayerColl.enabled = false;
            yield return new WaitForEndOfFrame();
            _PlayerColl.enabled = true;
            // Recorded only after a step was actually applied.
            lastMoveDir = Direction;
        }
    }

    /// <summary>
    /// True when x divided by the step size is approximately a whole number, meaning the player
    /// sits on a grid column.
    /// </summary>
    bool OnGrid()
    {
        var gridXFloat = (_Player.transform.position.x)/_PlayerMovementDistance;
        return Mathf.Approximately(gridXFloat, NoxLibrary.Mathn.RoundToInt(gridXFloat));
    }

    /// <summary>
    /// CheckNextLevel runs first so that the restarted round sees whether goals must respawn. The
    /// old coroutine is stopped so only one timer loop runs at a time.
    /// </summary>
    private void NextRound()
    {
        _GameData.CheckNextLevel();

        if(LevelProcessing != null)
        {
            StopCoroutine(LevelProcessing);
        }
        LevelProcessing = StartCoroutine(InitializeRound());
    }

    IEnumerator InitializeRound()
    {
        // Move input is refused while the round is being set up.
        canMove = false;
        yield return new WaitForEndOfFrame();

        if(_GameData.respawnPizzas)
        {
            yield return new WaitForSeconds(0.7f);

            foreach(var go in _Pizzas)
            {
                    go.gameObject.SetActive(false);
            }

            // The speed is chosen before the level is incremented below, so the first spawn uses
            // index 0.
            _MiniGameTimer.SetSpeed(_GameTimerSpeedsByLevel[Mathf.Clamp( currentDifficultyLevel, 0, _GameTimerSpeedsByLevel.Length-1)]);
            if(spawnersToActivateByLevel != null)
            {
                var spawner = spawnersToActivateByLevel[Mathf.Clamp( currentDifficultyLevel, 0, spawnersToActivateByLevel.Length-1)];
                if(spawner != null)
                {
                    spawner.Spawn();
                }
            }

            if(deactivateByLevel != null)
            {
                var go = deactivateByLevel[Mathf.Clamp( currentDifficultyLevel, 0, deactivateByLevel.Length-1)];
                if(go != null)
                {
                    go.SetActive(false);
                }
            }

            // The goal count is read for the current level, then the level advances. The third
            // spawn, for example, uses index 2 and leaves the level at 3.
            _GameData.pizzasActive = numberTablesByLevel[Mathf.Clamp( currentDifficultyLevel, 0, numberTablesByLevel.Length-1)];
            currentDifficultyLevel++;

            spawnedPizzaGoals.Clear();
            filledTables.Clear();
            // Draws distinct random indices. Because previosValue starts at 0, index 0 is rejected
            // on the first draw only. Example with 5 pizzas and 2 goals: draws of 0 then 3 keep 3,
            // and a later draw of 0 is accepted.
            var set = new List<int>();
            int previosValue = 0;
            for(int i = 0; i < _GameData.pizzasActive; ++i)
			{
				int newX = UnityEngine.Random.Range(0, _Pizzas.Count);
				while(newX == previosValue || set.Contains(newX))
                {
                    newX = UnityEngine.Random.Range(0, _Pizzas.Count);
                }
                previosValue = newX;
				set.Add(newX);
                Debug.Log("Pizza to add: "+newX);
			}

            for(int i = 0; i < set.Count; ++i)
            {
                Debug.Log("Activating:"+set[i]+"   total: "+set.Count);
                _Pizzas[set[i]].gameObject.SetActive(true);
                spawnedPizzaGoals.Add(_Pizzas[set[i]]);
            }
            _GameData.respawnPizzas = false;
        }
        // The player is re-parented, moved to the restart spot and re-enabled for every round,
        // including rounds with no respawn.
        _Player.transform.parent = _PlayerDefaultParent;
        _Player.transform.position = _PlayerRestartPos;
        _CurrentPlayerMovePath = Vector2.zero;
        _Player.SetActive(true);
        canMove = true;

        yield return new WaitUntil(() => gameState == MiniGameState.Active);

        // The timer is advanced and the fill image updated once per frame until the timer expires.
        do
        {
            _MiniGameTimer.Run();
            UpdateTimer();
            yield return null;
        }while(!_MiniGameTimer.isExpired);

        // Expiry counts as a death unless the player has already died. PlayerInstaDeath can still
        // ignore it based on the player's position.
        if(gameState != MiniGameState.PlayerDeath)
        {
            PlayerInstaDeath();
        }
    }

    /// <summary>
    /// The attach event fires on every call, but the player is parented and snapped to the object
    /// only when both y positions match approximately.
    /// </summary>
    public void AttachPlayerToObject(GameObject Object)
    {
        _OnPlayerAttach?.Invoke();
        if(Mathf.Approximately(Object.transform.position.y, _Player.transform.position.y))
        {
            _Player.transform.SetParent(Object.transform);
            _Player.transform.position = Object.transform.position;
            _PlayerAttached = true;
        }
    }

    public void DetachPlayer()
    {
        _Player.transform.SetParent(_PlayerDefaultParent);
        _PlayerAttached = false;
        _OnPlayerDetach?.Invoke();
    }

    public void UpdateScore(int Value)
    {
        AddScore(Value);
    }


    void UpdateTimer()
    {
        // The fill shows the remaining fraction: 10 seconds maximum with 2.5 elapsed gives 0.75.
        _Timer.fillAmount = (_MiniGameTimer.maxSeconds - _MiniGameTimer.elapsedSeconds) / _MiniGameTimer.maxSeconds;
    }

    /// <summary>
    /// The goal count is decremented before NextRound, so CheckNextLevel sees the new count. The
    /// player stays hidden until InitializeRound re-enables it.
    /// </summary>
    public void TargetReached()
    {
        _GameData.pizzasActive -= 1;
        _OnPizzaAcquired?.Invoke();
        _Player.SetActive(false);
        UpdateScore(100);
        _MiniGameTimer.Reset();
        NextRound();

    }

    public void PlayerHit(GameObject Object)
    {
        _OnPlayerHit?.Invoke();
        // Setting PlayerDeath releases Start's final wait, which leads to EndState.
        gameState = MiniGameState.PlayerDeath;
        _Player.gameObject.SetActive(false);
    }

    public void PlayerInstaDeath()
    {
        if(Mathf.Approximately(_Player.transform.localPosition.y, -1.75f)) //Ignore if we're on the road, she has no time constraints
        {
            return;
        }
        _OnPlayerHit?.Invoke();
        gameState = MiniGameState.PlayerDeath;
        _Player.gameObject.SetActive(false);
    }

    public float PlayerY { get{return _Player.transform.position.y;}}

    /// <summary>
    /// Adding the same table twice has no effect.
    /// </summary>
    public void AddBlockedTransform(Transform target)
    {
        if(!filledTables.Contains(target))
        {
            filledTables.Add(target);
        }
    }

    /// <summary>
    /// Only the started phase triggers a step, so holding a direction moves the player once. Input
    /// is refused while the game is inactive, paused or dead, and otherwise reported as handled.
    /// </summary>
    public override bool OnMoveInput(InputAction.CallbackContext context)
    {
        if(gameState == MiniGameState.NotActive || gameState == MiniGameState.Paused || gameState == MiniGameState.PlayerDeath)
        {
            return false;
        }

        if(context.started)
        {
            StartCoroutine(MovePlayer(context.ReadValue<Vector2>()));
        }

        return true;
    }

    public override bool OnFlashlightInput(InputAction.CallbackContext ctx)
    {
        // Flashlight input is only reported as handled or not. It has no effect on the game.
        if(gameState == MiniGameState.NotActive || gameState == MiniGameState.Paused)
        {
            return false;
        }

        return true;
    }

    public override void EndMinigame()
    {
        // The score is saved first, and the unlock check below reads that saved value back. The
        // unlock needs a score of at least 1500, a win and no earlier unlock.
        GlobalSave.Current.SetInt("RoadCrossingCurrentScore", (int)_GameData.currentScore);

        if(GlobalSave.Current.GetInt("RoadCrossingCurrentScore", 0) >= 1500 && GlobalSave.Current.GetInt("isRoadCrossingBeaten", 0) == 0 && getHasWon())
        {
            GlobalSave.Current.SetInt("isRoadCrossingBeaten", 1);
            AudioManager.Instance?.RoadCrossingAltMusic(true);
            AlternativeMusicManager.UnlockAlternativeMusic("Road Crossing");
        }
        Debug.Log("Current score" + _GameData.currentScore);
        base.EndMinigame();
    }

    public void EndState()
    {
        // Any positive score counts as success. A score of zero fails.
        ArcadeHighscore.Instance?.TrySetHighScore(_GameData.currentScore);

        if(_GameData.currentScore > 0)
        {
            MinigameSuccess(true);
        }
        else
        {
            MinigameFailure(true);
        }
        StartCoroutine(EndSequence());
    }

    public override bool OnCancelInput(InputAction.CallbackContext ctx)
    {
        // Cancels that come from the right mouse button are ignored. The method returns false on
        // every path.
        if(ctx.action.activeControl.ToString() == "Button:/Mouse/rightButton")
        {
            return false;
        }

        if (ctx.performed && allowEarlyExit)
        {
            MinigameFailure(true);
            _StopMusic.SetActive(true);
            EndMinigame();
            Debug.Log("EarlyExitFix");
        }

        return false;
    }

    /// <summary>
    /// Used for horizontal steps. It tests the target position against every goal in the current
    /// set using the shared blocking box.
    /// </summary>
    private bool CollidesWithPizzaGoal(Vector2 newPosition)
    {
        foreach(var goal in spawnedPizzaGoals)
        {
            if(newPosition.x >= goal.position.x - TableXExtents && newPosition.x <= goal.position.x + TableXExtents && newPosition.y > TableFrontY)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Used for upward steps. It applies the same box test to the tables that have been filled.
    /// </summary>
    private bool CollidesWithFilledTable(Vector2 newPosition)
    {
        foreach(var table in filledTables)
        {
            if(newPosition.x >= table.position.x - TableXExtents && newPosition.x <= table.position.x + TableXExtents && newPosition.y > TableFrontY)
            {
                return true;
            }
        }
        return false;
    }
}
