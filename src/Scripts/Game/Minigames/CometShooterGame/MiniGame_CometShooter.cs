/*
 * Runs an arcade minigame in which a ship turns, thrusts and fires pooled projectiles at comets
 * spread over small, medium and large pools. Start initializes everything, waits until the state
 * is Active, spawns the first wave, then starts two coroutines: FrameLoop applies thrust every
 * frame and FixedLoop applies rotation and screen wrapping every physics step. Input handlers only
 * store stick values and trigger shots; the loops read those values. HandleScore, subscribed to
 * onCometDestroyed, adds score and counts down activeComets, starting the next wave at zero. When
 * the state leaves Active and Paused, FrameLoop calls EndState once, and CometShooterGameData
 * supplies each round's comet counts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NoxLibrary;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Utilities;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;

public class MiniGame_CometShooter : Minigame_PointsArcadeGame<CometShooterGameData>
{
    [SerializeField]
    private Rigidbody2D _Rb;
    [SerializeField]
    private float _RotationMaxSpeed = 3f;
    [SerializeField]
    private float _RotDecreaseSpeed;
    [SerializeField]
    private float _PropulsionMaxSpeed;
    [SerializeField]
    private float _PropulsionDecreaseSpeed;
    [SerializeField]
    private float _PropulsionIncreaseAmount;
    /// <summary>
    /// Multiplier from the propulsion level to actual speed: velocity magnitude is
    /// _PlayerPropulsion * _PropulsionCap.
    /// </summary>
    [SerializeField]
    private float _PropulsionCap;
    [SerializeField]
    private float _PlayerProjectileStartSpeed;
    /// <summary>
    /// Copied from _PlayerProjectileStartSpeed in InitializeMiniGame and used as the impulse for
    /// every shot.
    /// </summary>
    [SerializeField]
    private float _PlayerProjectileCurrentSpeed;
    [SerializeField]
    private float _ShootCooldownDuration;


    /// <summary>
    /// Used as a ring: HandleProjectile fires the first entry and moves it to the end, so the
    /// oldest projectile is reused next, even if it is still in flight.
    /// </summary>
    [SerializeField]
    private List<Rigidbody2D> _PlayerProjectPool = new List<Rigidbody2D>();


    [SerializeField]
    private Transform _PlayerProjectileStart;



    [SerializeField]
    private float maxHorizontalBound;
    [SerializeField]
    private float minHorizontalBound;
    [SerializeField]
    private float maxVerticalBound;
    [SerializeField]
    private float minVerticalBound;

    [SerializeField]
    private Transform _SmallCometsParent;
    [SerializeField]
    private Transform _MediumCometsParent;
    [SerializeField]
    private Transform _LargeCometsParent;
     
    [SerializeField]
    private Transform _CentreTarget;


    [SerializeField]
    List<Transform> _AllSpawnPoints = new List<Transform>();

    [SerializeField]
    private Transform _SmallCometExplosionsParent;
    [SerializeField]
    private Transform _MediumCometExplosionsParent;
    [SerializeField]
    private Transform _LargeCometExplosionsParent;
    [SerializeField]
    private Transform _SmallCometExplosionsTemplate;
    [SerializeField]
    private Transform _MediumCometExplosionsTemplate;
    [SerializeField]
    private Transform _LargeCometExplosionsTemplate;

    [SerializeField]
    private EasyPool<Transform> _SmallCometExplosionsPool;
    [SerializeField]
    private EasyPool<Transform> _MediumCometExplosionsPool;
    [SerializeField]
    private EasyPool<Transform> _LargeCometExplosionsPool;

    /// <summary>
    /// Filled from the children of the matching parent transforms and recycled front-to-back like
    /// the projectile pool.
    /// </summary>
    private List<CometShooter_Comet> _SmallComets = new List<CometShooter_Comet>();
    private List<CometShooter_Comet> _MediumComets = new List<CometShooter_Comet>();
    private List<CometShooter_Comet> _LargeComets = new List<CometShooter_Comet>();

    [SerializeField]
    private UnityEvent _OnPlayerShoot;
    public UnityEvent _OnPlayerHit;
    [SerializeField]
    private UnityEvent _OnNextRound;
    [SerializeField]
    private UnityEvent _OnSmallCometHit;
    [SerializeField]
    private UnityEvent _OnMedCometHit;
    [SerializeField]
    private UnityEvent _OnLargeCometHit;


    /// <summary>
    /// Only x is read (turn direction); _Vertical likewise only uses y (thrust).
    /// </summary>
    [SerializeField]
    private Vector2 _Horizontal;
    [SerializeField]
    private Vector2 _Vertical;

    /// <summary>
    /// Signed degrees added to the body rotation each physics step; positive turns left, negative
    /// turns right.
    /// </summary>
    [SerializeField]
    private float _PlayerRot;
    [SerializeField]
    private float _PlayerPropulsion;
    [SerializeField]
    private bool _ShootCooldown;
    [SerializeField]
    private Vector3 currentPlayerPosition;

    [SerializeField]
    private GameObject _StopMusic;
    public override int Priority => 9000;
    public override bool DefaultInputConsumption => true;

    public delegate void OnCometDestroyed(float Score);
    public OnCometDestroyed onCometDestroyed;

    protected override void InitializeMiniGame()
    {
        _GameData = new CometShooterGameData();



        _PlayerProjectileCurrentSpeed = _PlayerProjectileStartSpeed;

        // InitializeMiniGame runs once from Start; a second call would subscribe HandleScore twice
        // and double-count each destroyed comet.
        onCometDestroyed += HandleScore;

        if(LocationManager.Instance)
        {
            EVENT_IDENTIFIER = "Arcade/CometShooter";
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



        // Each direct child must carry a CometShooter_Comet; GetComponent returns null otherwise
        // and that null would be handed out later by the spawners.
        foreach (Transform T in _SmallCometsParent)
        {
            var comet = T.GetComponent<CometShooter_Comet>();
            _SmallComets.Add(comet);
            comet.InitializeComet(this);

        }

        foreach (Transform T in _MediumCometsParent)
        {
            var comet = T.GetComponent<CometShooter_Comet>();
            _MediumComets.Add(comet);
            comet.InitializeComet(this);
        }

        foreach (Transform T in _LargeCometsParent)
        {
            var comet = T.GetComponent<CometShooter_Comet>();
            _LargeComets.Add(comet);
            comet.InitializeComet(this);
        }

        _SmallCometExplosionsPool = new(_SmallCometExplosionsTemplate, _SmallCometExplosionsParent);
        // An explosion is reported as returnable once its GameObject has deactivated itself.
        _SmallCometExplosionsPool.ReturnCriteria = (comet) => !comet.gameObject.activeSelf;
        _MediumCometExplosionsPool = new(_MediumCometExplosionsTemplate, _MediumCometExplosionsParent);
        _MediumCometExplosionsPool.ReturnCriteria = (comet) => !comet.gameObject.activeSelf;
        _LargeCometExplosionsPool = new(_LargeCometExplosionsTemplate, _LargeCometExplosionsParent);
        _LargeCometExplosionsPool.ReturnCriteria = (comet) => !comet.gameObject.activeSelf;
    }

    protected override IEnumerator Start()
    {
        InitializeMiniGame();
        GetComponentInChildren<PauseResume>().PauseAudioSource();

        // Early exit through OnCancelInput stays blocked for this first second.
        yield return new WaitForSeconds(1);

        allowEarlyExit = true;

        // Comets and both loops only start once the base class has switched the state to Active.
        yield return new WaitUntil(() => gameState == MiniGameState.Active);

        SpawnComets();

        StartCoroutine(FrameLoop());
        StartCoroutine(FixedLoop());
    }

    /// <summary>
    /// The do-while body runs at least once and keeps going through pauses; any other state, such
    /// as PlayerDeath from PlayerHit, ends it and triggers EndState.
    /// </summary>
    protected IEnumerator FrameLoop()
    {
        do
        {
            if (BonnieController.Instance != null)
            {
                // Destroys any music source still playing for the other character every frame, so
                // it cannot restart over the minigame.
                if (BonnieController.Instance.GetSpringBonnie.sameRoomMusic.mixedAudio.PlayingSource != null) Destroy(BonnieController.Instance.GetSpringBonnie.sameRoomMusic.mixedAudio.PlayingSource.gameObject);
            }

            PlayerPropulsion();
            yield return null;
        }
        while (gameState == MiniGameState.Active || gameState == MiniGameState.Paused);

       EndState();
    }
    /// <summary>
    /// Rotation and wrapping are done after each physics step; this loop does not call EndState, so
    /// the game ends only once, from FrameLoop.
    /// </summary>
    private IEnumerator FixedLoop()
    {
        do
        {
            if (BonnieController.Instance != null)
            {
                if (BonnieController.Instance.GetSpringBonnie.sameRoomMusic.mixedAudio.PlayingSource != null) Destroy(BonnieController.Instance.GetSpringBonnie.sameRoomMusic.mixedAudio.PlayingSource.gameObject);
            }

            PlayerRotation();
            BoundsTeleport();
            BoundsTeleport();
            yield return new WaitForFixedUpdate();
        }
        while (gameState == MiniGameState.Active || gameState == MiniGameState.Paused);
    }


    bool positionNeedsChanged;
    Vector3 tempNewPosition;

    /// <summary>
    /// Wraps the ship to the opposite edge on each axis independently. With bounds -10..10, x =
    /// 10.2 becomes x = -10 while y is kept unless it is also outside. It writes the transform
    /// directly, so velocity is preserved across the wrap.
    /// </summary>
    private void BoundsTeleport()
    {
        currentPlayerPosition = _Rb.transform.position;

        positionNeedsChanged = false;
        tempNewPosition = currentPlayerPosition;


        if (currentPlayerPosition.x > maxHorizontalBound)
        {
            tempNewPosition.x = minHorizontalBound;

            positionNeedsChanged = true;
        }
        else if (currentPlayerPosition.x < minHorizontalBound)
        {
            tempNewPosition.x = maxHorizontalBound;

            positionNeedsChanged = true;
        }


        if (currentPlayerPosition.y > maxVerticalBound)
        {
            tempNewPosition.y = minVerticalBound;

            positionNeedsChanged = true;
        }
        else if (currentPlayerPosition.y < minVerticalBound)
        {
            tempNewPosition.y = maxVerticalBound;

            positionNeedsChanged = true;
        }

        if (positionNeedsChanged)
        {
            _Rb.transform.position = tempNewPosition;
            positionNeedsChanged = false;
        }
    }


    private void NextRound()
    {
        _GameData.NextRound();
        _OnNextRound?.Invoke();
        SpawnComets();
    }

    /// <summary>
    /// Each destroyed comet decrements activeComets; the split spawners increment it for every
    /// fragment, so a round ends only when every fragment is gone as well.
    /// </summary>
    private void HandleScore(float Amount)
    {
        AddScore(Amount);
        _GameData.activeComets--;
        if (_GameData.activeComets <= 0)
        {
            NextRound();
        }
    }

    /// <summary>
    /// Holding up raises propulsion by _PropulsionIncreaseAmount per frame up to
    /// _PropulsionMaxSpeed. For example, with increase 0.1, max 1 and cap 5, the ship reaches speed
    /// 5 along its facing after ten frames.
    /// </summary>
    private void PlayerPropulsion()
    {
        if (_Vertical.y > 0)
        {
            _PlayerPropulsion += _PropulsionIncreaseAmount;
            if (_PlayerPropulsion > _PropulsionMaxSpeed)
            {
                _PlayerPropulsion = _PropulsionMaxSpeed;
            }
            _Rb.velocity = _Rb.transform.up * (_PlayerPropulsion * _PropulsionCap);
        }
        else if (_Vertical.y == 0 && _PlayerPropulsion != 0)
        {
            float DecreaseValue = _PropulsionDecreaseSpeed * Time.fixedDeltaTime;

            if (_PlayerPropulsion - DecreaseValue <= 0f)
            {
                _PlayerPropulsion = 0f;
                _Rb.velocity = Vector2.zero;
            }

            if (_PlayerPropulsion != 0)
            {
                _Rb.velocity = _Rb.transform.up * (_PlayerPropulsion * _PropulsionCap);
                _PlayerPropulsion -= DecreaseValue;
            }
        }
        else if (_PlayerPropulsion != 0)
        {
            _Rb.velocity = Vector2.zero;
            _PlayerPropulsion = 0;
        }
    }

    private void PlayerRotation()
    {

        if (_Horizontal.x < 0)
        {
            _PlayerRot += 1;
            if (_PlayerRot > _RotationMaxSpeed)
            {
                _PlayerRot = _RotationMaxSpeed;
            }
            _Rb.rotation += _PlayerRot;
        }
        else if (_Horizontal.x > 0)
        {
            _PlayerRot += 1;
            _PlayerRot = -_PlayerRot;
            if (_PlayerRot > -_RotationMaxSpeed)
            {
                _PlayerRot = -_RotationMaxSpeed;
            }
            _Rb.rotation += _PlayerRot;
        }
        else if (_Horizontal.x == 0 && _PlayerRot != 0)
        {
            float DecreaseValue = 0f;
            if (_PlayerRot > 0)
            {
                DecreaseValue = -_RotDecreaseSpeed * Time.deltaTime;
                if (_PlayerRot + DecreaseValue <= 0f)
                {
                    _PlayerRot = 0f;
                }
            }
            else if (_PlayerRot < 0)
            {
                DecreaseValue = _RotDecreaseSpeed * Time.deltaTime;
                if (_PlayerRot + DecreaseValue >= 0f)
                {
                    _PlayerRot = 0f;
                }
            }

            if (_PlayerRot != 0)
            {
                _Rb.rotation += _PlayerRot;
                _PlayerRot += DecreaseValue;
            }
        }
        else if (_PlayerRot != 0)
        {
            _PlayerRot = 0f;
        }

    }

    /// <summary>
    /// Requires a non-empty pool, since First throws otherwise. AddForce is an impulse along the
    /// muzzle's up axis.
    /// </summary>
    private void HandleProjectile()
    {
        Rigidbody2D Proj = _PlayerProjectPool.First();
        Proj.transform.position = _PlayerProjectileStart.position;
        Proj.gameObject.SetActive(true);
        Proj.AddForce(_PlayerProjectileStart.up * _PlayerProjectileCurrentSpeed, ForceMode2D.Impulse);
        Proj.transform.localRotation = _PlayerProjectileStart.rotation;
        _PlayerProjectPool.RemoveAt(0); _PlayerProjectPool.Add(Proj);
        _OnPlayerShoot?.Invoke();
        _ShootCooldown = true;
        // CooldownCoroutine sets the flag true immediately and false after _ShootCooldownDuration,
        // and OnHoldBreathInput rejects shots in between.
        StartCoroutine(CooldownCoroutine((b) => _ShootCooldown = b, false, _ShootCooldownDuration));
    }

    public void PlayerHit()
    {
        // PlayerDeath ends both loops on their next check and makes all input handlers ignore
        // input.
        gameState = MiniGameState.PlayerDeath;
        _OnPlayerHit?.Invoke();
    }

    /// <summary>
    /// Sets !value at once and value after Length seconds of scaled time.
    /// </summary>
    public IEnumerator CooldownCoroutine(Action<bool> ToSet, bool value, float Length)
    {
        ToSet(!value);
        yield return new WaitForSeconds(Length);
        ToSet(value);
    }


    /// <summary>
    /// Small comets only explode; medium ones split into three smalls and large ones into two
    /// mediums. Each explosion copies the comet's position and scale.
    /// </summary>
    public void SmallCometHit(CometShooter_Comet Hit)
    {
        _OnSmallCometHit?.Invoke();
        var explosion = _SmallCometExplosionsPool.Get();
        explosion.position = Hit.transform.position;
        explosion.localScale = Hit.transform.localScale;
    }
    public void MediumCometHit(CometShooter_Comet Hit)
    {
        _OnMedCometHit?.Invoke();
        var explosion = _MediumCometExplosionsPool.Get();
        explosion.position = Hit.transform.position;
        explosion.localScale = Hit.transform.localScale;
        SpawnComets(3, Hit, ref _SmallComets);
    }
    public void LargeCometHit(CometShooter_Comet Hit)
    {
        _OnLargeCometHit?.Invoke();
        var explosion = _LargeCometExplosionsPool.Get();
            explosion.position = Hit.transform.position;
        explosion.localScale = Hit.transform.localScale;
        SpawnComets(2, Hit, ref _MediumComets);
    }

    /// <summary>
    /// Recycles the oldest comet of the given size near the hit point, within ±0.25 on each axis,
    /// and sends it in a random direction. If every comet of that size is already active, an active
    /// one is moved.
    /// </summary>
    private void SpawnComets(int Amount, CometShooter_Comet Hit, ref List<CometShooter_Comet> List)
    {
        for (int n = 0; n < Amount; n++)
        {
            var comet = List.First();

            comet.transform.position = Hit.transform.position +
            new Vector3(UnityEngine.Random.Range(-.25f, .25f), UnityEngine.Random.Range(-.25f, .25f), 0f);

            comet.gameObject.SetActive(true);
            comet.MoveRandomDirection();

            List.RemoveAt(0);
            List.Add(comet);

            _GameData.activeComets++;

        }
    }

    /// <summary>
    /// Dividing the percentage by allowedComets * 10 and multiplying by 10 yields percentage /
    /// allowedComets. For round one (10 comets, 20, 0), this gives 2 mediums, 0 larges and 8
    /// smalls. For 12 comets with 24 and 12, it gives 2 mediums, 1 large and 9 smalls. Mediums are
    /// placed first, then larges, and the rest are small.
    /// </summary>
    private void SpawnComets()
    {
        var allowedComets = _GameData.allowedComets * 10f;
        int spawnedMedPercentage =
            Mathn.RoundToInt(_GameData.level2Percentage / allowedComets * 10);

        int spawnedLargePercentage =
            Mathn.RoundToInt(_GameData.level3Percentage / allowedComets * 10);


        for (int n = 0; n < _GameData.allowedComets; n++)
        {
            if (spawnedMedPercentage > 0)
            {
                var comet = FirstCometOfSize(ref _MediumComets);

                comet.transform.position = RandomCometSpawnPoint().position;

                comet.gameObject.SetActive(true);
                spawnedMedPercentage--;
            }
            else if (spawnedLargePercentage > 0)
            {
                var comet = FirstCometOfSize(ref _LargeComets);

                comet.transform.position = RandomCometSpawnPoint().position;

                comet.gameObject.SetActive(true);
                spawnedLargePercentage--;
            }
            else
            {
                var comet = FirstCometOfSize(ref _SmallComets);

                comet.transform.position = RandomCometSpawnPoint().position;

                comet.gameObject.SetActive(true);
            }

            _GameData.activeComets++;
        }
    }

    CometShooter_Comet FirstCometOfSize(ref List<CometShooter_Comet> List)
    {
        CometShooter_Comet comet = List.First();
        List.RemoveAt(0); List.Add(comet);
        return comet;
    }

    /// <summary>
    /// Points are picked independently, so several comets can appear at the same spawn point.
    /// </summary>
    Transform RandomCometSpawnPoint()
    {
        return _AllSpawnPoints[UnityEngine.Random.Range(0, _AllSpawnPoints.Count)];
    }


    /// <summary>
    /// Returns a point within ±2.5 horizontally and ±1.5 vertically of _CentreTarget.
    /// </summary>
    public Vector2 RandomCenterTarget()
    {
        return new Vector2(_CentreTarget.position.x + UnityEngine.Random.Range(-2.5f, 2.5f),
            _CentreTarget.position.y + UnityEngine.Random.Range(-1.5f, 1.5f));
    }


    public override bool OnMoveInput(InputAction.CallbackContext context)
    {
        // Returns false without storing anything in Start, Paused or PlayerDeath. Otherwise the
        // stored values stay in effect until the next accepted callback, since the loops keep
        // reading them.
        if (gameState == MiniGameState.Start || gameState == MiniGameState.Paused || gameState == MiniGameState.PlayerDeath) return false;

        _Horizontal.x = context.ReadValue<Vector2>().x;
        _Vertical.y = context.ReadValue<Vector2>().y;

        return true;
    }

    public override bool OnHoldBreathInput(InputAction.CallbackContext ctx)
    {
        if (gameState == MiniGameState.Start || gameState == MiniGameState.Paused || gameState == MiniGameState.PlayerDeath || _ShootCooldown == true) return false;

        // Only the performed phase fires, so one press gives one shot, further limited by the
        // cooldown.
        if (ctx.performed)
        {
            HandleProjectile();
        }

        return true;
    }
    
    public override void EndMinigame()
    {
        // The float score is truncated to an int when saved, and the unlock check reads back the
        // value just written.
        GlobalSave.Current.SetInt("CometShooterCurrentScore", (int)_GameData.currentScore);
        // The alternate music is unlocked only the first time a winning run ends with at least
        // 10000 points.
        if (GlobalSave.Current.GetInt("CometShooterCurrentScore", 0) >= 10000 && GlobalSave.Current.GetInt("isCometShooterBeaten", 0) == 0 && getHasWon())
        { GlobalSave.Current.SetInt("isCometShooterBeaten", 1); SingletonMB<AudioManager>.Instance?.CometShooterAltMusic(true); AlternativeMusicManager.UnlockAlternativeMusic("Comets Shooter"); }
        base.EndMinigame();
    }

    public void EndState()
    {
        ArcadeHighscore.Instance?.TrySetHighScore(_GameData.currentScore);

        // Any positive score counts as success; zero ends as a failure.
        if (_GameData.currentScore > 0)
        {
            MinigameSuccess(true);
        }
        else
            MinigameFailure(true);

        StartCoroutine(EndSequence());
    }

    public override bool OnCancelInput(InputAction.CallbackContext ctx)
    {
        // Cancel from the right mouse button is ignored, and the handler returns false in every
        // case.
        if (ctx.action.activeControl.ToString() == "Button:/Mouse/rightButton") return false;

        else if (ctx.performed && allowEarlyExit)
        {
            MinigameFailure(true);
            _StopMusic.SetActive(true);

            EndMinigame();
            Debug.Log("EarlyExitFix");

        }
        return false;
    }

}

[Serializable]
public class CometShooterGameData : MinigameData
{
    public int currentRound;
    public int activeComets;
    public float allowedComets;
    public float level3Percentage;
    /// <summary>
    /// A new instance starts at round one with 10 comets, level2Percentage 20 and level3Percentage
    /// 0, so only mediums and smalls appear.
    /// </summary>
    public float level2Percentage = 20f;

    public CometShooterGameData()
    {
        currentRound = 1;
        allowedComets = 10;
        activeComets = 0;
        currentScore = 0f;
    }

    /// <summary>
    /// The integer Random.Range excludes its upper value: rounds 2–4 draw 7–10 comets and 15–29 for
    /// medium while keeping level3Percentage, rounds 5–9 draw 11–14, 20–39 and 7–17, and later
    /// rounds draw 15–19, 25–49 and 15–29.
    /// </summary>
    public void NextRound()
    {
        currentRound++;

        if (currentRound < 5)
        {
            allowedComets = UnityEngine.Random.Range(7, 11);
            level2Percentage = UnityEngine.Random.Range(15, 30);
        }
        else if (currentRound >= 5 && currentRound < 10)
        {
            allowedComets = UnityEngine.Random.Range(11, 15);
            level2Percentage = UnityEngine.Random.Range(20, 40);
            level3Percentage = UnityEngine.Random.Range(7, 18);
        }
        else if (currentRound >= 10)
        {
            allowedComets = UnityEngine.Random.Range(15, 20);
            level2Percentage = UnityEngine.Random.Range(25, 50);
            level3Percentage = UnityEngine.Random.Range(15, 30);
        }
    }
}
