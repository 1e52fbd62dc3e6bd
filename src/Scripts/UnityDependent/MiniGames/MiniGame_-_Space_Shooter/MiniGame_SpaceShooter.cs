/*
 * Runs a space-shooter arcade minigame in which the player ship moves inside a clamped rectangle,
 * fires on input, and clears waves of pooled enemies that fly into row slots. Start initializes
 * pools and row slots, waits for the Active state, then runs a physics loop for movement and a
 * frame loop for fly-by timing. Enemies report kills through HandleScore, which starts the next
 * round once aliveAI reaches zero. SpaceShooterGameData then raises difficulty and wave size and
 * reshuffles the enemy tier odds. When the state leaves Active and Paused, the frame loop calls
 * EndState, which records the result and starts the end sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MoreMountains.Feedbacks;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using UnityEngine.Events;

public class MiniGame_SpaceShooter : Minigame_PointsArcadeGame<SpaceShooterGameData>
{
    [SerializeField]
    private Rigidbody2D _PlayerRB2D;

    [SerializeField]
    private float _HorizontalMoveSpeed;

    [SerializeField]
    private float _VerticalMoveSpeed;

    /// <summary>
    /// minVertical/maxVertical and minHorizontal/maxHorizontal bound the player's position in
    /// PlayerMovement, and OnDrawGizmosSelected draws the same rectangle in the editor.
    /// </summary>
    [SerializeField]
    private float minVertical;

    [SerializeField]
    private float maxVertical;

    [SerializeField]
    private float minHorizontal = -4.65f;

    [SerializeField]
    private float maxHorizontal = 4.65f;

    [SerializeField]
    private ArcadePlayerShooter Shooter;

    [SerializeField]
    private Transform[] _Rows;

    [SerializeField]
    private Transform[] _NorthSpawnPositions;

    [SerializeField]
    private Transform _AIProjectileParent;

    [SerializeField]
    private Rigidbody2D _AIProjectileTemplate;

    [SerializeField]
    private EasyPool<Rigidbody2D> _AIProjectilePool;

    /// <summary>
    /// Each entry gives a start, end, curve and shoot delay; PerformFlyBy picks one at random for
    /// each fly-by wave.
    /// </summary>
    [SerializeField]
    private List<FlyByPath> _FlyBys = new List<FlyByPath>();
    /// <summary>
    /// Seconds between fly-by rolls in FrameLoop; it only counts once flybysAllowed is set.
    /// </summary>
    [SerializeField]
    private float _FlyByCheckGap;

    [SerializeField]
    private List<Animator> _RowAnimators = new List<Animator>();

    /// <summary>
    /// Built in InitializeMiniGame from every child of every _Rows transform; RandomShipRowPosition
    /// hands out free slots and NewRound frees all of them.
    /// </summary>
    [SerializeField]
    private List<AIShipRowPosition> _RowPositions = new List<AIShipRowPosition>();

    [Header("Enemy Pooling")]
    [SerializeField]
    private Transform _Enemy1HPParent;
    [SerializeField]
    private SpaceShooter_Ai _Enemy1HPTemplate;
    [SerializeField]
    private EasyPool<SpaceShooter_Ai> _Enemy1HPPool;

    [SerializeField]
    private Transform _Enemy2HPParent;
    [SerializeField]
    private SpaceShooter_Ai _Enemy2HPTemplate;
    [SerializeField]
    private EasyPool<SpaceShooter_Ai> _Enemy2HPPool;

    [SerializeField]
    private Transform _Enemy3HPParent;
    [SerializeField]
    private SpaceShooter_Ai _Enemy3HPTemplate;
    [SerializeField]
    private EasyPool<SpaceShooter_Ai> _Enemy3HPPool;

    public UnityEvent _OnPlayerShoot;

    public UnityEvent _OnPlayerHit;

    public UnityEvent _OnEnemyHit;

    public UnityEvent _OnNewRound;

    public UnityEvent _OnFlyBy;

    public UnityEvent _OnEndMiniGame;

    /// <summary>
    /// Set to -1, 0 or 1 by the directional input handlers and read every physics step by
    /// PlayerMovement.
    /// </summary>
    [SerializeField]
    private float _HorizontalDelta;

    [SerializeField]
    private float _VerticalDelta;

    public override int Priority                                { get { return 9000; } }
    public override bool DefaultInputConsumption                { get { return true; } }

    [HideInInspector]
    public Transform player { get => _PlayerRB2D.transform; }

    /// <summary>
    /// Must run before the loops start, because it creates _GameData and the pools that spawning
    /// and HandleScore use. It also hides other characters and the HUD when a GameManager exists.
    /// </summary>
    protected override void InitializeMiniGame()
    {
        if (SingletonMB<LocationManager>.Instance)
        {
            BaseMinigame.EVENT_IDENTIFIER = "Arcade/SpaceShooter";
        }
        
        if (SingletonMB<GameManager>.Instance)
        {
            if (SingletonMB<BonnieController>.Instance)
                SingletonMB<BonnieController>.Instance.DisableAI();

            SingletonMB<GameManager>.Instance.Oswald.gameObject.SetActive(false);
            SingletonMB<GameManager>.Instance.SpringBonnie.gameObject.SetActive(false);
            SingletonMB<GameManager>.Instance.DisableHUD();
        }
        
        _GameData                   = new SpaceShooterGameData();

        _AIProjectilePool           = new EasyPool<Rigidbody2D>(_AIProjectileTemplate, _AIProjectileParent);
        // A pooled object counts as returnable once it is non-null and its GameObject is inactive,
        // so deactivating a projectile or enemy frees it for reuse.
        _AIProjectilePool.ReturnCriteria += (Rigidbody2D rb) => { return rb != null && !rb.gameObject.activeSelf; };

        for(int i = 0; i < _Rows.Length; i++)
        {
            // Iterating a Transform visits its direct children, so each child of a row becomes one
            // slot, starting unoccupied.
            foreach (Transform t in _Rows[i])
            {
                _RowPositions.Add(new AIShipRowPosition(t, false));
            }
        }

        _Enemy1HPPool               = new EasyPool<SpaceShooter_Ai>(_Enemy1HPTemplate, _Enemy1HPParent);
        _Enemy1HPPool.ReturnCriteria    += (SpaceShooter_Ai obj) => { return obj != null && !obj.gameObject.activeSelf; };

        _Enemy2HPPool               = new EasyPool<SpaceShooter_Ai>(_Enemy2HPTemplate, _Enemy2HPParent);
        _Enemy2HPPool.ReturnCriteria    += (SpaceShooter_Ai obj) => { return obj != null && !obj.gameObject.activeSelf; };

        _Enemy3HPPool               = new EasyPool<SpaceShooter_Ai>(_Enemy3HPTemplate, _Enemy3HPParent);
        _Enemy3HPPool.ReturnCriteria    += (SpaceShooter_Ai obj) => { return obj != null && !obj.gameObject.activeSelf; };
    }
    
    protected override System.Collections.IEnumerator Start()
    {
        GetComponentInChildren<PauseResume>().PauseAudioSource();
        
        // A disabled component still gets this coroutine call, so it stops here before any setup.
        if (!enabled) yield break;
        InitializeMiniGame();

        yield return new WaitForSeconds(1f);
        // Early exit is allowed one second after setup, before play begins.
        allowEarlyExit = true;
        yield return new WaitUntil(() => gameState == MiniGameState.Active);

        StartCoroutine(FixedLoop());
        StartCoroutine(FrameLoop());

        // The first wave is spawned only once the state is Active, from a random north spawn
        // point.
        Transform SpawnPos = _NorthSpawnPositions[UnityEngine.Random.Range(0, _NorthSpawnPositions.Length)];
        SpawnAIRegular(_GameData.allowedAI, SpawnPos);
    }

    /// <summary>
    /// Runs once per physics step while the game is Active or Paused. Each pass destroys any
    /// playing Spring Bonnie room-music source so it can't be heard over the minigame, then moves
    /// the player.
    /// </summary>
    private IEnumerator FixedLoop()
    {
        do
        {
            if ((BonnieController.Instance != null) &&
                (BonnieController.Instance.GetSpringBonnie.sameRoomMusic.mixedAudio.PlayingSource != null))
            {
                Destroy(BonnieController.Instance.GetSpringBonnie.sameRoomMusic.mixedAudio.PlayingSource.gameObject);
            }
            
            PlayerMovement();
            yield return new WaitForFixedUpdate();
        }while(gameState == MiniGameState.Active || gameState == MiniGameState.Paused);
    }

    /// <summary>
    /// Per-frame loop that also keeps the room music silenced and rolls for fly-bys. When the state
    /// leaves Active and Paused (for example PlayerDeath set by PlayerOnHit), the loop exits and
    /// EndState runs once.
    /// </summary>
    protected IEnumerator FrameLoop()
    {
        float LoopTime = 0;
        float FlyByCheck = 0;

        do
        {
            if ((BonnieController.Instance != null) &&
                (BonnieController.Instance.GetSpringBonnie.sameRoomMusic.mixedAudio.PlayingSource != null))
            {
                Destroy(BonnieController.Instance.GetSpringBonnie.sameRoomMusic.mixedAudio.PlayingSource.gameObject);
            }
            
            LoopTime += Time.deltaTime;

            if (_GameData.flybysAllowed == true)
            {
                FlyByCheck += Time.deltaTime;

                // With a gap of 5, a fly-by roll happens about every 5 seconds of frame time; the
                // counter resets to zero rather than carrying the remainder.
                if (FlyByCheck >= _FlyByCheckGap)
                {
                    PerformFlyBy();

                    FlyByCheck = 0;
                }
            }

            yield return null;
        }while(gameState == MiniGameState.Active || gameState == MiniGameState.Paused);

        EndState();
    }

    /// <summary>
    /// Speed is applied per physics step, not scaled by time: with _HorizontalDelta 1 and speed 0.1
    /// the ship moves 0.1 units each step. Both axes are clamped into the configured rectangle.
    /// </summary>
    private void PlayerMovement()
    {
        Vector2 Movement = new Vector2(_HorizontalDelta * _HorizontalMoveSpeed, _VerticalDelta * _VerticalMoveSpeed);
        _PlayerRB2D.position = new Vector2(Mathf.Clamp(_PlayerRB2D.position.x + Movement.x, minHorizontal, maxHorizontal), Mathf.Clamp(_PlayerRB2D.position.y + Movement.y, minVertical, maxVertical));
    }

    /// <summary>
    /// Only SpawnAIRegular increments aliveAI, so callers reporting kills that were not counted
    /// there should pass false. Score is not added after the player has died, but the alive count,
    /// round progression and hit event still happen.
    /// </summary>
    public void HandleScore(float Amount, bool NormalEnemyUnit = true)
    {
        if (NormalEnemyUnit)
        {
            _GameData.aliveAI--;
        }
        
        if (gameState != MiniGameState.PlayerDeath)
        {
            AddScore(Amount);
        }
        Debug.Log("Current score" + _GameData.currentScore);

        // Uses <= rather than == so a count pushed below zero still triggers a round.
        if(_GameData.aliveAI <= 0)
        {
            NewRound();
        }

        _OnEnemyHit?.Invoke();
    }
    
    /// <summary>
    /// Random.Range(0, 100) yields 0–99, so a roll of at least flyByChance spawns. At the starting
    /// 50 that is 50 of 100 values; as NextRound lowers flyByChance by 3 every third round, fly-bys
    /// become more likely.
    /// </summary>
    private void PerformFlyBy()
    {
        int RandChance = UnityEngine.Random.Range(0, 100);

        if (RandChance >= _GameData.flyByChance)
        {
            int RandomIndex = UnityEngine.Random.Range(0, _FlyBys.Count);

            // Random.Range with ints excludes the upper bound, so a wave has 2 to 5 ships.
            StartCoroutine(SpawnFlyByAI(UnityEngine.Random.Range(2, 6), RandomIndex, _FlyBys[RandomIndex].startPosition));
        }
    }

    /// <summary>
    /// NextRound runs first so allowedAI and the tier odds used by SpawnAIRegular already reflect
    /// the new round. All row slots are freed before the new wave claims them.
    /// </summary>
    private void NewRound()
    {
        _GameData.NextRound();
        _OnNewRound?.Invoke();

        for (int i = 0; i < _RowPositions.Count; i++)
        {
            _RowPositions[i].ResetRowPos();
        }

        Transform SpawnPos = _NorthSpawnPositions[UnityEngine.Random.Range(0, _NorthSpawnPositions.Length)];
        SpawnAIRegular(_GameData.allowedAI, SpawnPos);
    }

    /// <summary>
    /// The wave size is a random value from Amount/2 up to Amount-1, clamped to 2..30. For example,
    /// Amount 4 gives Range(2,4), so 2 or 3 ships, and Amount 30 gives 15 to 29. Each ship's pool
    /// is chosen by AISplit.DetermineType, then the ship claims a free row slot, activates at the
    /// spawn point, and moves there. Every ship spawned here adds one to aliveAI.
    /// </summary>
    private void SpawnAIRegular(int Amount, Transform SpawnPos = null)
    {
        if (!SpawnPos)
        {
            SpawnPos = _NorthSpawnPositions[UnityEngine.Random.Range(0, _NorthSpawnPositions.Length)];
        }

        int TotalSpawned = Mathf.Clamp(UnityEngine.Random.Range(Amount / 2, Amount), 2, 30);

        for (int i = 0; i < TotalSpawned; i++)
        {
            SpaceShooter_Ai AIInstance;

            int AILevel = _GameData.AISplit.DetermineType();

            switch (AILevel)
            {
                case 1:
                    AIInstance = _Enemy1HPPool.Get();
                    break;
                case 2:
                    AIInstance = _Enemy2HPPool.Get();
                    break;
                case 3:
                    AIInstance = _Enemy3HPPool.Get();
                    break;
                // Any tier outside 1–3 falls back to the one-hit-point pool.
                default:
                    AIInstance = _Enemy1HPPool.Get();
                    break;
            }

            AIShipRowPosition ShipRow = RandomShipRowPosition();

            AIInstance.Initialize(this);
            StartCoroutine(AIInstance.ActivateAI(SpawnPos, false, 0f));
            AIInstance.MoveToPositionCall(5, ShipRow.objectTransform.position, ShipRow.objectTransform);
            AIInstance.SetRow(ShipRow);

            _GameData.aliveAI++;
        }        
    }

    /// <summary>
    /// Fly-by ships always come from the one-hit-point pool and are not added to aliveAI, so they
    /// don't hold up round completion. Each ship is activated, given 0.25 seconds, then sent along
    /// the path's curve before the next one spawns. _OnFlyBy fires once, after the whole wave.
    /// </summary>
    private IEnumerator SpawnFlyByAI(int Amount, int FlyByIndex, Transform SpawnPos = null)
    {
        int i = 0;

        while (i < Amount)
        {
            SpaceShooter_Ai AIInstance = _Enemy1HPPool.Get();

            AIInstance.Initialize(this);
            StartCoroutine(AIInstance.ActivateAI(SpawnPos, true, _FlyBys[FlyByIndex].shootDelayLength));

            yield return new WaitForSeconds(0.25f);
            AIInstance.PerformFlyByCall(5, _FlyBys[FlyByIndex].endPosition.position, _FlyBys[FlyByIndex].curveVector);

            i++;
        }

        _OnFlyBy?.Invoke();
    }

    /// <summary>
    /// Returns null when every slot is occupied. Otherwise it retries random indices until it lands
    /// on a free slot, which the first scan guarantees exists. The chosen slot is marked occupied
    /// before it is returned.
    /// </summary>
    private AIShipRowPosition RandomShipRowPosition()
    {
        bool foundFree = false;

        //Confirm that at least one is free before going down the rabbit hole
        for(int i = 0; i < _RowPositions.Count; i++)
        {
            if (_RowPositions[i].occupied == false)
            {
                foundFree = true;
            }
        }

        if (foundFree == false)
            return null;

        int RandomIndex = UnityEngine.Random.Range(0, _RowPositions.Count);

        while(_RowPositions[RandomIndex].occupied == true)
        {
            RandomIndex = UnityEngine.Random.Range(0, _RowPositions.Count);
        }

        _RowPositions[RandomIndex].occupied = true;

        return _RowPositions[RandomIndex];
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;

        Gizmos.DrawLine(new Vector2(minHorizontal, minVertical), new Vector2(maxHorizontal, minVertical));
        Gizmos.DrawLine(new Vector2(minHorizontal, maxVertical), new Vector2(maxHorizontal, maxVertical));

        Gizmos.DrawLine(new Vector2(minHorizontal, minVertical), new Vector2(minHorizontal, maxVertical));
        Gizmos.DrawLine(new Vector2(maxHorizontal, minVertical), new Vector2(maxHorizontal, maxVertical));
    }

    /// <summary>
    /// The four directional handlers set their axis on press. On release they clear it only if it
    /// still points their way, so releasing North while South is held keeps -1. In Inactive or
    /// Paused states they return false and leave the deltas alone.
    /// </summary>
    public override bool OnMinigameLNorthInput(InputAction.CallbackContext context)
    {
        if (gameState == MiniGameState.Inactive || gameState == MiniGameState.Paused)
            return false;

        if(context.performed == true)
        {
            _VerticalDelta = 1;
        }

        if(context.canceled == true)
        {
            if(_VerticalDelta > 0)
            {
                _VerticalDelta = 0;
            }
        }

        return true;
    }

    public override bool OnMinigameLSouthInput(InputAction.CallbackContext context)
    {
        if (gameState == MiniGameState.Inactive || gameState == MiniGameState.Paused)
            return false;

        if (context.performed == true)
        {
            _VerticalDelta = -1;
        }

        if (context.canceled == true)
        {
            if (_VerticalDelta < 0)
            {
                _VerticalDelta = 0;
            }
        }

        return true;
    }

    public override bool OnMinigameLWestInput(InputAction.CallbackContext context)
    {
        if (gameState == MiniGameState.Inactive || gameState == MiniGameState.Paused)
            return false;

        if (context.performed == true)
        {
            _HorizontalDelta = -1;
        }

        if (context.canceled == true)
        {
            if(_HorizontalDelta < 0)
            {
                _HorizontalDelta = 0;
            }
        }

        return true;
    }

    public override bool OnMinigameLEastInput(InputAction.CallbackContext context)
    {
        if (gameState == MiniGameState.Inactive || gameState == MiniGameState.Paused)
            return false;

        if (context.performed == true)
        {
            _HorizontalDelta = 1;
        }

        if (context.canceled == true)
        {
            if (_HorizontalDelta > 0)
            {
                _HorizontalDelta = 0;
            }
        }

        return true;
    }

    /// <summary>
    /// Fires one projectile per performed press; shooting is also refused after the player dies.
    /// </summary>
    public override bool OnHoldBreathInput(InputAction.CallbackContext ctx)
    {
        if (gameState == MiniGameState.Inactive || gameState == MiniGameState.Paused || gameState == MiniGameState.PlayerDeath)
            return false;
        
        if (ctx.performed)
        {
            Shooter.HandleProjectile();
        }

        return true;
    }

    /// <summary>
    /// Setting PlayerDeath ends both loops on their next check, and FrameLoop then calls EndState.
    /// </summary>
    public void PlayerOnHit()
    {
        _OnPlayerHit?.Invoke();
        gameState = MiniGameState.PlayerDeath;
    }
    
    /// <summary>
    /// Hands out a pooled enemy projectile, reusing an inactive one when the pool's return
    /// criterion allows.
    /// </summary>
    public Rigidbody2D AIProjectile()
    {
        return _AIProjectilePool.Get();
    }
    
    /// <summary>
    /// Saves the final score, then unlocks the alternative music once, the first time a won game is
    /// saved with a score of at least 3500, guarded by the isSpaceShooterBeaten flag.
    /// </summary>
    public override void EndMinigame()
    {
        GlobalSave.Current.SetInt("SpaceShooterCurrentScore", (int)_GameData.currentScore);

        if (GlobalSave.Current.GetInt("SpaceShooterCurrentScore", 0) >= 3500 && GlobalSave.Current.GetInt("isSpaceShooterBeaten", 0) == 0  && BaseMinigame.getHasWon()) 
        {
            GlobalSave.Current.SetInt("isSpaceShooterBeaten", 1);
            SingletonMB<AudioManager>.Instance?.SpaceShooterAltMusic(true);
            AlternativeMusicManager.UnlockAlternativeMusic("Space Shooter");
        }
        
        Debug.Log("Current score" + _GameData.currentScore);
        
        base.EndMinigame();
    }

    /// <summary>
    /// Any score above zero counts as success; a zero score is reported as failure.
    /// </summary>
    public void EndState()
    {
        ArcadeHighscore.Instance?.TrySetHighScore(_GameData.currentScore);

        if (_GameData.currentScore > 0)
        {
            MinigameSuccess(true);
        }
        else
        {
            MinigameFailure(true);
        }

        StartCoroutine(this.EndSequence());
    }
}

/// <summary>
/// Per-run state for the shooter: wave size, alive count, round number, fly-by settings and the
/// enemy tier odds, advanced one round at a time by NextRound.
/// </summary>
[Serializable]
public class SpaceShooterGameData : MinigameData
{
    public int aliveAI;
    public int currentRound = 1;
    public int allowedAI = 4;
    //Chance out of 100 to not spawn extra
    public float flyByChance;
    //Do we spawn extra enenmies outside of the row movement?
    public bool flybysAllowed;
    public bool rowMovement;

    /// <summary>
    /// Holds a back-reference to this object so DetermineType and Increment can read currentRound.
    /// </summary>
    public AILevelSplit AISplit;

    //Decrease fly by chance every 3 rounds.
    private int FlyByChanceCheck;

    /// <summary>
    /// Percent weights for enemy tiers plus per-round spawn counters; the counters are reset on
    /// each Increment.
    /// </summary>
    [Serializable]
    public class AILevelSplit
    {
        public float Level1 = 90;
        public int Level1Spawned;
        public float Level2 = 10;
        public int Level2Spawned;
        public float Level3 = 3;
        public int Level3Spawned;

        SpaceShooterGameData _SpaceShooterGameData;

        public AILevelSplit(SpaceShooterGameData Data)
        {
            _SpaceShooterGameData = Data;
        }

        //Evil cascading if's, sue me.
        public int DetermineType()
        {
            bool Level2Allowed = false;
            bool Level3Allowed = false;

            if (_SpaceShooterGameData.currentRound <= 5)
            {
                Level2Allowed = false;
                Level3Allowed = false;
            }
            else if(_SpaceShooterGameData.currentRound > 5 && _SpaceShooterGameData.currentRound < 10)
            {
                Level2Allowed = true;
                Level3Allowed = false;
            }
            else
            {
                Level2Allowed = true;
                Level3Allowed = true;
            }

            if (Level3Allowed == true)
            {
                int RandomRangeForL3 = UnityEngine.Random.Range(0, 100);

                if (RandomRangeForL3 <= Level3)
                {
                    Level3Spawned++;
                    return 3;
                }
            }

            if (Level2Allowed == true)
            {
                int RandomRangeForL2 = UnityEngine.Random.Range(0, 100);

                if (RandomRangeForL2 <= Level2)
                {
                    Level2Spawned++;

                    return 2;
                }
            }

            Level1Spawned++;

            return 1;
        }

        /// <summary>
        /// Called from NextRound before currentRound is incremented, so it sees the round just
        /// finished. After round 25 the weights are set to 0/60/40 and then the over-10 step
        /// applies, giving -2/61/41. After round 50 they become -2/1/101.
        /// </summary>
        public void Increment()
        {
            Level1Spawned = 0;
            Level2Spawned = 0;
            Level3Spawned = 0;

            if(_SpaceShooterGameData.currentRound == 25)
            {
                Level1 = 0;
                Level2 = 60;
                Level3 = 40;
            }

            if (_SpaceShooterGameData.currentRound == 50)
            {
                Level1 = 0;
                Level2 = 0;
                Level3 = 100;
            }

            if (_SpaceShooterGameData.currentRound > 10)
            {
                Level1 -= 2;
                Level2 += 1;
                Level3 += 1;

                return;
            }

            if (_SpaceShooterGameData.currentRound > 10 && _SpaceShooterGameData.currentRound < 20)
            {
                Level1 -= 4;
                Level2 += 3;
                Level3 += 1;

                return;
            }

            if (_SpaceShooterGameData.currentRound >= 30)
            { 
                Level2 -= 2;
                Level3 += 2;
            }
        }
    }

    /// <summary>
    /// Round 2 or 3 keeps 4 allowed ships, and rounds 4 through 29 add 2 each, so round 4 allows 6
    /// and round 5 allows 8. Fly-bys turn on from round 5. Each third call lowers flyByChance by 3,
    /// and rowMovement is re-rolled at even odds every round.
    /// </summary>
    public void NextRound()
    {
        AISplit.Increment();

        currentRound++;

        if (currentRound < 4)
        {
            allowedAI = 4;
        }
        else if (currentRound >= 4 && currentRound < 30)
        {
            allowedAI += 2;
        }
        else if (currentRound >= 15)
        {
            allowedAI = 30;
        }

        if (currentRound >= 5)
        {
            flybysAllowed = true;
        }

        FlyByChanceCheck++;

        if(FlyByChanceCheck >= 3)
        {
            flyByChance -= 3;
            FlyByChanceCheck = 0;
        }

        int RandomRange = UnityEngine.Random.Range(0, 100);

        if (RandomRange >= 50)
        {
            rowMovement = true;
        }
        else
        {
            rowMovement = false;
        }
    }

    //Constructor
    public SpaceShooterGameData()
    {
        currentRound = 1;
        allowedAI = 4;
        aliveAI = 0;
        // currentScore comes from MinigameData.
        currentScore = 0;

        flybysAllowed = false;

        AISplit = new AILevelSplit(this);
        flyByChance = 50;
        FlyByChanceCheck = 0;
    }
}

/// <summary>
/// One enemy slot in a row; occupied is set when RandomShipRowPosition hands it out and cleared by
/// ResetRowPos at each new round.
/// </summary>
[Serializable]
public class AIShipRowPosition
{
    public Transform objectTransform;
    public bool occupied;

    public AIShipRowPosition(Transform Pos, bool State)
    {
        objectTransform = Pos;
        occupied = State;
    }

    public void ResetRowPos()
    {
        occupied = false;
    }
}

[Serializable]
public class FlyByPath
{
    public Transform startPosition;
    public Transform endPosition;
    public Vector3 curveVector;
    public float shootDelayLength;
}
