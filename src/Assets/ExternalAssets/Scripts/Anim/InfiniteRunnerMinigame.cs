/*
 * Runs a side-scrolling jump minigame in which obstacles scroll toward Oswald and the player jumps
 * over them. Static setters configure the next run, and Start reads them once and builds the
 * timers. Each frame, Update moves, culls and spawns obstacles, speeds up the floor and spawning,
 * and shows the win screen once the main timer stops and no jump is in progress. Jump input starts
 * a coroutine that moves Oswald along a parabola while keeping the jump and ground states current.
 * OswaldIsHit takes a life only while Oswald is grounded, then either pushes him back or ends the
 * game, and both endings call ResetFlags.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LazyMagic.LazyClasses;
using LazyMagic.LazyHelpers;
using MoreMountains.Feedbacks;
using NoxLibrary;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class InfiniteRunnerMinigame : BaseMinigame
{
    [SerializeField] Transform Bonnie;
    [SerializeField] Transform Oswald;
    /// <summary>
    /// Start first resets this to STARTING_LIFE for placement, then sets it to 2, so the run is
    /// played with two lives.
    /// </summary>
    public int CURRENT_LIFE = STARTING_LIFE;
    public const int STARTING_LIFE = 3;
    public float m_jumpHeight = 2f;
    public float m_scale = 1;
    public float m_duration = 1f;

    [SerializeField] float MinigameDuration = 30;
    Timer Timer;

    [SerializeField] float GroundHeight = 1f;
    [SerializeField] float JumpHeight = 0.5f;

    [SerializeField] bool PlayerInputReady;

    [SerializeField] FloatRange ObstacleSpawnTimer = new FloatRange(1f, 3f);
    [SerializeField] GameObject[] ObstaclePrefabs;

    [SerializeField] GameObject ObstaclesHolder;

    [SerializeField] ParallaxScrollManager ParallaxScrollManager;
    [SerializeField] ParallaxScroll ParallaxFloorScroller;

    [SerializeField] RectTransform Bar;
    [SerializeField] RectTransform PlayerIcon;
    [SerializeField] RectTransform OriginPoint;
    [SerializeField] RectTransform DestinationPoint;

    [SerializeField] AutoPositionTween AdjustPositionPlayer;
    [SerializeField] AutoPositionTween AdjustPositionPlayerv2;

    [SerializeField] GameObject GetCaptured;
    [SerializeField] GameObject GetWin;
    [SerializeField] GameObject AlternateHolder;

    /// <summary>
    /// These statics are shared by all instances and keep their values between runs until
    /// ResetFlags clears them; AllowImpossibleObstacle is the exception and is cleared in Start
    /// instead.
    /// </summary>
    private static bool ConsumableTutorialActive = false;
    private static bool IsInfinite = false;
    private static bool IsWinOnly = false;
    private static bool IsAlternate = false;
    private static string AlternateString = string.Empty;
    private static float GlobalDelta = 0.015f;
    private static bool AllowImpossibleObstacle = false;

    private bool allowUseOfImpos = false;

    Timer imposGracePeriod;

    [SerializeField] float secretScale = 3;

    public static void ShowTutorial(bool flag)
    {
        ConsumableTutorialActive = flag;
    }

    public static void SetInfinite(bool flag)
    {
        IsInfinite = flag;
    }

    public static void SetWinOnly(bool flag)
    {
        IsWinOnly = flag;
    }

    public static void SetAlternateWin(string alternate)
    {
        // Stores the name and turns on the alternate win for any value other than an empty string.
        IsAlternate = (AlternateString = alternate) != string.Empty;
    }

    public static void SetGlobalDelta(float val)
    {
        GlobalDelta = val;
    }

    public static void SetImpossibleObstacleFlag(bool flag)
    {
        AllowImpossibleObstacle = flag;
    }

    private JumpState CurrentJumpState;
    private GroundState CurrentGroundState;
    public bool IsReadyToJump { get { return CurrentJumpState == JumpState.None; } }
    public bool IsJumping { get { return CurrentJumpState == JumpState.Jumping; } }
    public bool IsFalling { get { return CurrentJumpState == JumpState.Falling; } }
    public bool IsGrounded { get { return CurrentGroundState.Equals(GroundState.Grounded); } }

    public Transform GetOswald { get { return Oswald; } }
    public Transform GetBonnie { get { return Bonnie; } }

    enum JumpState { None, Jumping, Falling };
    enum GroundState { Grounded, OnAir };

    List<GameObject> ActiveObstacles = new List<GameObject>();

    private Timer SpawnTimer;

    private Coroutine CurrentAction;

    public UnityEvent OnObstacleInRange;
    
    public UnityEvent OnOswaldStumble;
    public UnityEvent OnTutorialActivated;

    private GameObject obstacleHit;

    protected void Start()
    {
        if (LocationManager.Instance)
        {
            EVENT_IDENTIFIER = LocationManager.Instance.LocationPrefix.Combine("Event_InfiniteRunner", '_');
        }

        
        if (GameManager.Instance)
        {
            if (BonnieController.Instance)
            {
                BonnieController.Instance.enabled = false;
            }

            GameManager.Instance.Oswald.gameObject.SetActive(false);
            GameManager.Instance.SpringBonnie.gameObject.SetActive(false);
            GameManager.Instance.DisableHUD();
        }

        // The static flag is copied into the instance and cleared straight away, so impossible
        // obstacles apply to this run only.
        allowUseOfImpos = AllowImpossibleObstacle;
        AllowImpossibleObstacle = false;

        // This grace period only advances while impossible obstacles are allowed; with the default
        // 30 s duration it lasts 22.5 s, after which spawns switch to tagged obstacles.
        imposGracePeriod = new Timer(MinigameDuration * 0.75f, 1f);

        foreach (var ps in ParallaxScrollManager.ParallaxScrollers)
        {
            ps.Initialize();
        }
        
        // In infinite mode the timer is built with 0 instead of 1 as its second argument, and the
        // progress bar is hidden.
        Timer = new Timer(MinigameDuration, IsInfinite ? 0 : 1);
        SpawnTimer = new Timer(ObstacleSpawnTimer.Random(), 1);

        if (IsInfinite)
        {
            Bar?.SetActive(false);
        }

        PlayerInputReady = false;

        // Replaces the serialized value with Oswald's starting height, which spawns and position
        // moves then use as the floor line.
        GroundHeight = Oswald.localPosition.y;
        CURRENT_LIFE = STARTING_LIFE;

        // Placement uses three lives: x = -2 + 3 * 0.5 = -0.5. Only after that are the lives
        // lowered to 2.
        SetPosition(0.5f);
        CURRENT_LIFE = 2;
    }
    public void DoEndGameViaMinigame()
    {
        EndMinigame();
    }
    public void Update()
    {
        // Nothing runs until the first parallax scroller exists and is enabled, so disabling that
        // scroller freezes the minigame.
        if (ParallaxScrollManager.ParallaxScrollers == null || ParallaxScrollManager.ParallaxScrollers.Length < 1 || !ParallaxScrollManager.ParallaxScrollers[0].enabled)
        {
            return;
        }

        // Expired obstacles are collected here and removed after the loop, because removing items
        // from a List while iterating it with foreach throws.
        List<GameObject> obstaclesToRemove = new List<GameObject>(ActiveObstacles.Count);

        foreach (var obj in ActiveObstacles)
        {
            // Fires on every frame that any obstacle is within 0.5 world units, not just once per
            // obstacle.
            if (Vector3.Distance(obj.transform.position, Oswald.transform.position) < 0.5f)
            {
                OnObstacleInRange?.Invoke();
            }

            // Obstacles move at the floor's speed so they stay fixed to the ground. They are
            // destroyed once their world x passes the floor's minimum panel distance.
            obj.transform.localPosition += Vector3.left * ParallaxFloorScroller.ParallaxSpeed * Time.deltaTime;

            if (obj.transform.position.x < ParallaxFloorScroller.MinPanelDistance)
            {
                obstaclesToRemove.Add(obj);
            }
        }

        foreach (var obj in obstaclesToRemove)
        {
            ActiveObstacles.Remove(obj);
            Destroy(obj);
        }

        if (allowUseOfImpos)
        {
            imposGracePeriod.Run();
        }
        if (!SpawnTimer.Run())
        {
            // Each spawn rolls a fresh interval from ObstacleSpawnTimer, which is 1–3 by default.
            SpawnTimer = new Timer(ObstacleSpawnTimer.Random(), 1);

            GameObject objToSpawn = null;
            // After the grace period only prefabs with ImpossibleObstacleTag are picked; otherwise
            // only prefabs without it.
            if (allowUseOfImpos && !imposGracePeriod.isRunning)
            {
                objToSpawn = ObstaclePrefabs.Where(obj => obj.HasComponent<ImpossibleObstacleTag>()).ToArray().Random(UnityEngine.Random.value);
            }
            else
            {
                objToSpawn = ObstaclePrefabs.Where(obj => !obj.HasComponent<ImpossibleObstacleTag>()).ToArray().Random(UnityEngine.Random.value);
            }

            // New obstacles appear at the floor's maximum panel distance, at ground height and at
            // the holder's depth, as children of the holder.
            GameObject newObstacle = Instantiate(objToSpawn, new Vector3(ParallaxFloorScroller.MaxPanelDistance, GroundHeight, ObstaclesHolder.transform.position.z), Quaternion.identity, ObstaclesHolder.transform);

            ActiveObstacles.Add(newObstacle);
        }

        // The round is won only when the main timer stops and Oswald is not mid-jump, so a jump in
        // progress delays the win until he lands.
        if (!Timer.Run() && IsReadyToJump)
        {
            if (IsAlternate && AlternateHolder)
            {
                // Looks up AlternateHolder's child by the stored name; if no child matches, no win
                // object is shown.
                var win = AlternateHolder.transform.Find(AlternateString);
                
                win?.SetActive(true);
            }
            else
            {   
                GetWin.SetActive(true);
            }

            PlayerInputReady = false;

            ResetFlags();
        }
        else
        {

            // Both speeds grow by deltaTime * GlobalDelta each frame. With the default 0.015, the
            // floor is about 0.45 faster after 30 s. After ResetFlags sets GlobalDelta to 0, the
            // ramp stops.
            ParallaxFloorScroller.ParallaxSpeed += (Time.deltaTime * GlobalDelta);
            SpawnTimer.SetSpeed(Time.deltaTime * GlobalDelta + SpawnTimer.speed);
        }

        if (PlayerIcon && DestinationPoint && OriginPoint)
        {
            // The progress icon slides from origin to destination in step with the main timer's
            // elapsed fraction.
            PlayerIcon.position = Vector3.Lerp(OriginPoint.position, DestinationPoint.position, Timer.normalizedElapsed);
        }
    }

    public void SetReady()
    {
        PlayerInputReady = true;
    }

    public void SetUnready()
    {
        PlayerInputReady = false;
    }

    //   Called from the PlayerInput
    public override bool OnMinigameJumpInput(InputAction.CallbackContext ctx)
    {

        // Reacts only to the started phase of the action, and only when input is enabled and no
        // jump or fall is in progress.
        if (ctx.started && PlayerInputReady && IsReadyToJump)
        {
            Jump();
        }

        return DefaultInputConsumption;
    }

    protected void Jump()
    {
        // Any running jump coroutine is stopped first, so two coroutines never drive Oswald's
        // height at the same time.
        if (CurrentAction != null)
            StopCoroutine(CurrentAction);

        CurrentJumpState = JumpState.Jumping;

        CurrentAction = StartCoroutine(JumpAnimation());
    }

    protected IEnumerator JumpAnimation()
    {
        float CurrentHeight = Oswald.transform.localPosition.y;

        // Gives the x where the parabola returns to the start height: x² = 4 * m_scale *
        // m_jumpHeight. With the defaults 2 and 1, xVal = √8 ≈ 2.83.
        float xVal = Mathf.Sqrt(Mathf.Abs(-4 * m_scale * -m_jumpHeight));

        float delta = 0;

        CurrentJumpState = JumpState.Jumping;
        VFXPlayer customAnim = Oswald.GetComponentInChildren<VFXPlayer>();
        // The animation is forced to frame 2, and Oswald only counts as airborne from frame 3. A
        // hit before that still lands while he is grounded.
        customAnim.Play("default_jumping");
        customAnim.Frame = 2;
        customAnim.UpdateSprite(false);
        yield return new WaitUntil(() => customAnim.Frame == 3); 
        CurrentGroundState = GroundState.OnAir;
        // The grounded state returns when the jump coroutine finishes or when the jumping
        // animation reaches frame 10, whichever happens first.
        this.InvokeDelayed(new WaitUntil(() => IsReadyToJump || (customAnim.Action == "default_jumping" && customAnim.Frame == 10)), () =>
        {
            CurrentGroundState = GroundState.Grounded;
        });
        // delta grows by deltaTime / m_duration, so the whole arc lasts about m_duration seconds.
        // The first half, up to the peak at d = 0, is Jumping and the second half is Falling.
        while (delta < 0.5f)
        {
            delta += Time.deltaTime / m_duration;

            float d = Mathf.Lerp(-xVal, xVal, delta);
            Oswald.localPosition = new Vector3(Oswald.localPosition.x, CurrentHeight + GetYParabola(d, 0, m_jumpHeight, -4, m_scale), Oswald.localPosition.z);
            
            yield return new WaitForEndOfFrame();
        }
        CurrentJumpState = JumpState.Falling;
        while (delta < 1)
        {
            delta += Time.deltaTime / m_duration;
            
            float d = Mathf.Lerp(-xVal, xVal, delta);
            Oswald.localPosition = new Vector3(Oswald.localPosition.x, CurrentHeight + GetYParabola(d, 0, m_jumpHeight, -4, m_scale), Oswald.localPosition.z);

            yield return new WaitForEndOfFrame();
        }
        CurrentJumpState = JumpState.None;
        // Snaps back exactly to the starting height, because the last step can overshoot delta =
        // 1.
        Oswald.transform.localPosition = new Vector3(Oswald.localPosition.x, CurrentHeight, Oswald.localPosition.z);
        customAnim.Enqueue("default_run");
    }

    public float GetYParabola(float x, float centerX, float centerY, float constant, float a)
    {
        // Returns (x - centerX)² / (constant * a) + centerY; a negative constant makes the curve
        // open downward with its peak at centerY. With the jump's values, x = 0 gives 2 and x =
        // ±2.83 gives 8 / -4 + 2 = 0.
        return (Mathf.Pow(x - centerX, 2) / (constant * a)) + centerY;
    }

    public void OswaldIsHit(GameObject obstacle)
    {
        // Remembering the last obstacle means one obstacle costs at most one life, even while it
        // keeps touching Oswald. Hits are also ignored during input lockout, at zero lives, or in
        // the air.
        if (!PlayerInputReady || obstacle == obstacleHit || CURRENT_LIFE <= 0 || !IsGrounded)
            return;

        if (CurrentAction != null)
            StopCoroutine(CurrentAction);

        // Queued animator actions are cleared so nothing queued earlier plays after the trip or
        // end animation.
        Oswald.GetComponentInChildren<CustomAnimator>().ActionQueue.Clear();
        CURRENT_LIFE--;

        obstacleHit = obstacle;

        CurrentJumpState = JumpState.None;
        OnOswaldStumble?.Invoke();
        // While lives remain, input stays off until SetReady is called, the trip animation plays
        // and Oswald is tweened 0.4 units left over 0.4 s.
        if (CURRENT_LIFE > 0)
        {
            SetUnready();

            Oswald.GetComponentInChildren<CustomAnimator>()?.SetAction("default_tripandfall");

            AdjustPositionPlayer.SetDuration(0.4f);
            MovePlayerPosition(0.4f);
        }
        else
        {
            // On the last life Oswald is settled at his current x on the ground line using the
            // second tween.
            MovePlayerPositionEnd(0f);

            var anim = Oswald.GetComponentInChildren<CustomAnimator>();
            anim?.FrameEvents.Clear();


            // In win-only mode, losing every life still shows the win screen instead of the
            // capture screen.
            if (IsWinOnly)
            {
                if (IsAlternate && AlternateHolder)
                {
                    var win = AlternateHolder.transform.Find(AlternateString);

                    win?.SetActive(true);
                }
                else
                {
                    GetWin.SetActive(true);
                }
            }
            else
            {
                GetCaptured.SetActive(true);
            }

            PlayerInputReady = false;

            ResetFlags();
        }
    }

    /// <summary>
    /// GlobalDelta is set to 0, not back to 0.015, so a later run has no speed ramp unless
    /// SetGlobalDelta is called again.
    /// </summary>
    public static void ResetFlags()
    {
        ShowTutorial(false);
        SetInfinite(false);
        SetWinOnly(false);
        SetAlternateWin(string.Empty);
        SetGlobalDelta(0);
    }

    /// <summary>
    /// Sets the target's local x to -2 + CURRENT_LIFE * DISTANCE_DELTA at ground height and z 0.
    /// </summary>
    public void SetPosition(float DISTANCE_DELTA)
    {
        Vector3 position = new Vector3(-2, GroundHeight, 0);
        position += Vector3.right * (float)CURRENT_LIFE * DISTANCE_DELTA;
        
        AdjustPositionPlayer.SetPosition(position);
        AdjustPositionPlayer.gameObject.SetActive(true);
    }

    /// <summary>
    /// Works from Oswald's current local position with y reset to the ground line, and moves it
    /// DISTANCE_DELTA units left.
    /// </summary>
    public void MovePlayerPosition(float DISTANCE_DELTA)
    {
        Vector3 position = Oswald.transform.localPosition;
        position.y = GroundHeight;
        position+= Vector3.left * DISTANCE_DELTA;

        AdjustPositionPlayer.SetPosition(position); 
        AdjustPositionPlayer.gameObject.SetActive(true);
    }

    public void MovePlayerPositionEnd(float DISTANCE_DELTA)
    {
        Vector3 position = Oswald.transform.localPosition;
        position.y = GroundHeight;
        position += Vector3.left * DISTANCE_DELTA;

        AdjustPositionPlayerv2.SetPosition(position);
        AdjustPositionPlayerv2.gameObject.SetActive(true);
    }
}
