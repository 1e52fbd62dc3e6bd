/*
 * Tracks the player's insanity as a value clamped to 0–100 and maps it through an animation curve
 * to an InsanityLevels value, which other code reads through the static properties. Each method
 * that changes the value ends by calling InsanityHandler. That method recomputes the level,
 * tripping offset, movement drift and heart-rate increase, and writes the value into
 * GameSave.Current. Update draws the debug overlay whenever showDebug is set; it runs room
 * tracking, the recovery timer and the darkness increase only after Initialize or
 * SetInsanitySystem sets the ready flag. The class also classifies stick input into direction
 * labels, produces sign-flipping drift velocities, and raises actions that the fake-effect
 * components listen to.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BaseInsanitySystem : SingletonMB<BaseInsanitySystem>
{
    #region Public Variables
    /// <summary>
    /// Unlike InsanityLevels below, this reads Instance directly, so the singleton must exist when
    /// it is read.
    /// </summary>
    public static bool IsReady => Instance.InsanitySystemReady;
    /// <summary>
    /// Falls back to NONE when no instance exists, so the IsInsanityLevels checks below can be read
    /// before the system is set up.
    /// </summary>
    public static InsanityLevels InsanityLevels => Instance?.playerInsanityLevel ?? InsanityLevels.NONE;
    public static bool IsInsanityLevelsNone => InsanityLevels == InsanityLevels.NONE;
    public static bool IsInsanityLevelsLow => InsanityLevels == InsanityLevels.LOW;
    public static bool IsInsanityLevelsMedium => InsanityLevels == InsanityLevels.MEDIUM;
    public static bool IsInsanityLevelsHigh => InsanityLevels == InsanityLevels.HIGH;
    public InsanitySystemFXHandler FXHandler => _fxHandler;

    /// <summary>
    /// VELOCITY DRIFT CONFIG - START ///
    /// </summary>
    public static float xVelocityFactor = 0.5f;
    public static float zVelocityFactor = 0.5f;
    /// <summary>
    /// These drift values are static, so FlipDriftValues changes them for every reader at once;
    /// flipSwitchTimer accumulates deltaTime and both factors flip when it exceeds
    /// flipSwitchTimerMax.
    /// </summary>
    public static float flipSwitchTimerMax = 1f;
    public static float flipSwitchTimer = 0f;
    /// <summary>
    /// VELOCITY DRIFT CONFIG - END ///
    /// </summary>

    public float IncHiding = 1f; // Insanity increase incrementation when oswald hides.
    public float IncChase = 2f; // Insanity increase incrementation when Bonnie chases Oswald.
    public float IncGrabbed = 3f; // Insanity increase incrementation when Bonnie grabs Oswald.
    public float IncBonniePeekHiding = 3f; // Insanity increase incrementation when Bonnie looks inside Oswald's hiding spot.
    public float IncDeadKidsPartyRoom = 10f; // Insanity increase incrementation when Oswald enters the Party Room.
    public float IncDadReplaced = 10f; // Insanity increase incrementation when Oswald grabs the 
    public float IncTrevorTrapped = 5f; // Insanity increase incrementation when Oswald is in Trevor's aggro range.
    public float IncChicaFirstMeet = 5f; // Insanity increase incrementation when Oswald meets Chica for the first time.
    public float IncMarkTrapped = 5f; // Insanity increase incrementation when Oswald encounters Mark.
    public float IncVentDoorGrab = 5f; // Insanity increase incrementation when Oswald gets bitten/grabbed by a Vent Door.
    /// <summary>
    /// While in darkness the first due step only arms the increase, so with the defaults the first
    /// 2 points arrive 10 s after entering an unlit room.
    /// </summary>
    public float DarknessIncInterval = 10f; // Insanity increase interval for being in the darkness.
    public float DarknessIncAmount = 2f; // Insanity increase amount for being in the darkness.
    [SerializeField] private float _jeffsInitialDecrease = 1f;
    [SerializeField] private float _jeffsDecrease = 1f;
    /// <summary>
    /// After the first visit, _jeffsDecrease is removed each time this many seconds count down, so
    /// the defaults give 1 on entering and 1 more about every 30 s while staying.
    /// </summary>
    [SerializeField] private float _jeffsDecreaseInterval = 30f;
    /// <summary>
    /// Both speeds are overwritten by SnakeStyleDrifting's arguments whenever no drift coroutine
    /// runs, and DriftWhileMoving flips their signs each second.
    /// </summary>
    [SerializeField] private float _xVelocitySpeed = 0.3f;
    [SerializeField] private float _zVelocitySpeed = 1.2f; // This one is meant to simulate the running/tripping direction.
    #endregion

    #region Private Variables
    /// <summary>
    /// add public variable referenceto manipulate public variables
    /// </summary>  
    [SerializeField] private float _insanity = 0f;
    /// <summary>
    /// Written only by InsanityHandler from _pHeartRateIncrease; here it is read only by the debug
    /// overlay.
    /// </summary>
    [SerializeField] private float _permanentHeartRateIncrease = 0f;
    private float _jeffsDecreasetimer;

    /// <summary>
    /// Sampled at insanity/100 (0 to 1); the output is truncated to int and cast to InsanityLevels,
    /// so the curve's values must stay inside the enum's numeric range.
    /// </summary>
    [SerializeField] private AnimationCurve _insanityLevels;
    /// <summary>
    /// Sampled with the day number rather than a 0–1 fraction, so this curve's time axis is in
    /// days.
    /// </summary>
    [SerializeField] private AnimationCurve _initInsanityPerDay;
    [SerializeField] private AnimationCurve _pHeartRateIncrease;

    [SerializeField] private InsanitySystemFXHandler _fxHandler;

    private InsanityLevels _currentInsanityLevel = InsanityLevels.NONE;

    private int _insanityThresholdIndex = 0;
    /// <summary>
    /// Running total of amounts passed to AddInsanityDisposable, kept unclamped and apart from
    /// _insanity, which receives the same amounts.
    /// </summary>
    private float _insanityDisposable = 0f;
    private float _trippingOffset = 0;
    /// <summary>
    /// Null whenever no drift coroutine runs; SnakeStyleDrifting uses null both to decide whether
    /// to start one and whether to reload speeds from its arguments.
    /// </summary>
    private IEnumerator _fluc_coroutine;

    /// <summary>
    /// INSANITY PANIC EFFECTS TIMER VARIABLES
    /// </summary>
    private string _currentTimeProgress = "";
    private string _newTimeProgress = "";
    private string _persistentTimeProgress = "";

    /// <summary>
    /// PUBLIC INSANITY VARIALBES
    /// </summary>
    private Vector2 _p_movementDriftValue = Vector2.zero;
    private GameObject _p_OswaldGO;

    private string _p_currentRoom;

    private bool _alreadySpawnedFakeBonnie = false;
    private bool _p_isInsanitySystemReady = false; // True to enable insanity system.

    private bool _hasEnteredJeffs = false;

    private const float _kbd_axisValue = 0.71f; // A forge bichon for when inputting diagonals combined with WASD keys
    /// <summary>
    /// A narrower band than the keyboard one: on a gamepad, y = 0.5 already leaves the horizontal
    /// band, while keyboard input up to 0.71 still counts as horizontal.
    /// </summary>
    private const float _gamepad_axisValue = 0.45f;
    private string _padDirection = "deadcenter";

    /// <summary>
    /// In darkness this holds the Time.time at which the next darkness step is due; in a lit room
    /// it is set to the current time each frame.
    /// </summary>
    private float _lastDarknessIncreaseTime;
    /// <summary>
    /// False until the first due step in darkness, which only sets it; cleared again in any lit
    /// room.
    /// </summary>
    private bool _isDarknessIncrease;

    private Rigidbody _oswaldRB;
    /// <summary>
    /// Raised by TrySpawnFakeBonnie, ResetInsanityRelatedOffsetsAndStuff and FakeObjectiveGlitch
    /// respectively, each with ?., so nothing happens when no listener is attached.
    /// </summary>
    public System.Action OnDoorInteract;
    public System.Action OnReset;
    public System.Action OnFakeObjective;

    /// <summary>
    /// Static, and checked in Update before the ready flag, so the overlay shows even when the
    /// system is not ready.
    /// </summary>
    public static bool showDebug = false;
    #endregion

    #region Public Getters/Setters Variables
    public InsanityLevels playerInsanityLevel => _currentInsanityLevel;
    public float addTrippingOffset => _trippingOffset;
    public Vector2 movementDriftValue => _p_movementDriftValue;
    public GameObject pub_OswaldRef => _p_OswaldGO;
    public string CurrentRoom => _p_currentRoom;
    public bool AlreadySpawnedFakeBonnie => _alreadySpawnedFakeBonnie;
    public bool InsanitySystemReady => _p_isInsanitySystemReady;
    public string joystickDirection => _padDirection;
    #endregion

    #region Getters
    private LocationManager LocMan => SingletonMB<LocationManager>.Instance;
    #endregion

    public void FakeObjectiveGlitch()
    {
        OnFakeObjective?.Invoke();
    }

    /// <summary>
    /// Adds amount and clamps to 0–100 before recomputing derived state, so 95 + 10 stores 100; a
    /// negative amount lowers insanity instead.
    /// </summary>
    public void AddInsanity(float amount)
    {
        // < - DAY 6 SPECIFIC INSANITY BAND-AIDS - START > //
        if(QuestManager.TrackingQuest)
        {
            // The PLAY_TAG skip needs both a tracked quest and a current objective; otherwise the
            // amount is applied.
            if (QuestManager.TrackingQuest.TryGetCurrentObjective(out Quest.Objective obj))
            {
                if (obj.Identifier == "PLAY_TAG")
                {
                    return;
                }
            }
        }
        // < - DAY 6 SPECIFIC INSANITY BAND-AIDS - END > //

        _insanity = _insanity + amount;
        _insanity = Mathf.Clamp(_insanity, 0f, 100f);
        InsanityHandler();
    }
    /// <summary>
    /// Behaves like AddInsanity, including the PLAY_TAG skip, but also adds the unclamped amount to
    /// _insanityDisposable; adding 10 at 95 adds 10 there but only 5 to _insanity.
    /// </summary>
    public void AddInsanityDisposable(float amount)
    {
        // < - DAY 6 SPECIFIC INSANITY BAND-AIDS - START > //
        if (QuestManager.TrackingQuest)
        {
            if (QuestManager.TrackingQuest.TryGetCurrentObjective(out Quest.Objective obj))
            {
                if (obj.Identifier == "PLAY_TAG")
                {
                    return;
                }
            }
        }
        // < - DAY 6 SPECIFIC INSANITY BAND-AIDS - END > //

        _insanityDisposable += amount;
        _insanity += amount;
        _insanity = Mathf.Clamp(_insanity, 0f, 100f);
        InsanityHandler();
    }

    /// <summary>
    /// No PLAY_TAG skip here, so recovery still applies during that objective; the result is
    /// clamped to 0–100 like the increases.
    /// </summary>
    public void RemoveInsanity(float amount)
    {
        _insanity -= amount;
        _insanity = Mathf.Clamp(_insanity, 0f, 100f);
        InsanityHandler();
    }

    /// <summary>
    /// Must run after every change to _insanity, or the level, drift, heart-rate increase and saved
    /// value go stale; GameSave.Current must exist on every call.
    /// </summary>
    private void InsanityHandler()
    {
        // A value of 60 samples the curve at 0.6, and a curve output of 1.9 truncates to index 1.
        _insanityThresholdIndex = (int)_insanityLevels.Evaluate(_insanity / 100);
        _currentInsanityLevel = (InsanityLevels)_insanityThresholdIndex;

        // These read the level just stored through the static property, which goes through
        // Instance, so this relies on this object being the singleton instance.
        _trippingOffset = IsInsanityLevelsHigh ? 75f : 0f;
        _p_movementDriftValue = IsInsanityLevelsHigh ? (Vector2.one * 0.15f) : Vector2.zero;
        _permanentHeartRateIncrease = _pHeartRateIncrease.Evaluate(_insanity / 100);

        GameSave.Current.Insanity = _insanity;

        // Clamp returns exactly 100 for any overshoot, so the exact comparison is reached; the
        // achievement call repeats on every later call made while at 100.
        if(_insanity == 100f)
        {
            AchievementHook.SetAchievementAcquired("Going Crazy", 1);
        }
    }

    /// <summary>
    /// Lowers insanity only while the loaded location's short map code is PIZ and the current
    /// room's scene name ends with (Future). The first such frame removes _jeffsInitialDecrease and
    /// starts the timer; later frames count down and remove _jeffsDecrease at zero. Leaving pauses
    /// the countdown without resetting it, and only ResetInsanityRelatedOffsetsAndStuff clears
    /// _hasEnteredJeffs.
    /// </summary>
    private void RecoverInsanity()
    {
        if (LocMan == null)
        {
            return;
        }

        if (LocMan.CurrentRoom == null)
        {
            return;
        }

        if(LocationManager.LoadedLocationConfig.locationMapShort.Equals("PIZ", System.StringComparison.OrdinalIgnoreCase))
        {
            string roomScene = LocMan.CurrentRoom.gameObject.scene.name;

            if(roomScene.EndsWith("(Future)", System.StringComparison.OrdinalIgnoreCase))
            {
                if(!_hasEnteredJeffs)
                {
                    _hasEnteredJeffs = true;
                    RemoveInsanity(_jeffsInitialDecrease);
                    _jeffsDecreasetimer = _jeffsDecreaseInterval;
                } 
                else
                {
                    // The timer is reloaded when it reaches zero, so with the 30 s default the
                    // removal repeats about every 30 s plus one frame.
                    if(_jeffsDecreasetimer <= 0)
                    {
                        _jeffsDecreasetimer = _jeffsDecreaseInterval;
                        RemoveInsanity(_jeffsDecrease);
                    } 
                    else
                    {
                        _jeffsDecreasetimer -= Time.deltaTime;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Spawns nothing itself: it only raises OnDoorInteract and neither reads nor sets the spawned
    /// flag.
    /// </summary>
    public void TrySpawnFakeBonnie()
    {
        OnDoorInteract?.Invoke();
    }

    /// <summary>
    /// Sets a fixed value per level (0, 25, 50, 75) and lets the curve recompute the level, so the
    /// stored level matches the argument only if the curve maps those points to it.
    /// </summary>
    public void SetInsanityLevel(InsanityLevels insanityLevel)
    {
        switch (insanityLevel)
        {
            case InsanityLevels.NONE:
                _insanity = 0f;
                break;
            case InsanityLevels.LOW:
                _insanity = 25f;
                break;
            case InsanityLevels.MEDIUM:
                _insanity = 50f;
                break;
            case InsanityLevels.HIGH:
                _insanity = 75f;
                break;
        }

        InsanityHandler();
    }

    /// <summary>
    /// Restores start-of-day insanity, clears the recovery state and the fake Bonnie flag, then
    /// raises OnReset; a prefix ending in 3 samples _initInsanityPerDay at 3.
    /// </summary>
    public void ResetInsanityRelatedOffsetsAndStuff()
    {
        string locPrefix = LocMan.LocationPrefix;
        // char.GetNumericValue returns -1 for a non-digit, which then samples the curve at -1; an
        // empty prefix throws on the index.
        int dayNumber = (int)char.GetNumericValue(locPrefix.ToCharArray()[locPrefix.Length - 1]);
        float insanity = _initInsanityPerDay.Evaluate(dayNumber);
        _insanity = insanity;
        InsanityHandler();
        _hasEnteredJeffs = false;
        _jeffsDecreasetimer = _jeffsDecreaseInterval;

        SetSpawnedFlag(false);
        Debug.Log("INSANITY SYSTEM: RESET");

        OnReset?.Invoke();
    }

    /// <summary>
    /// Copies LocationManager's room name every ready frame, so a name given to SetCurrentRoom
    /// lasts only until the next Update.
    /// </summary>
    private void RoomChange()
    {
        if (_p_currentRoom == LocMan.CurrentRoomName) return;

        _p_currentRoom = LocMan.CurrentRoomName;
    }

    /// <summary>
    /// Flips the signs of both speeds once per second, so 0.3 and 1.2 become -0.3 and -1.2, then
    /// flip back; isMoving is never re-read, so only StopCoroutine ends the loop.
    /// </summary>
    private IEnumerator DriftWhileMoving(bool isMoving)
    {
        while (isMoving)
        {
            yield return new WaitForSeconds(1f);

            if (_xVelocitySpeed < 0f && _xVelocitySpeed != 0f)
            {
                _xVelocitySpeed = Mathf.Abs(_xVelocitySpeed);
            }
            else if (_xVelocitySpeed > 0f && _xVelocitySpeed != 0f)
            {
                _xVelocitySpeed = -_xVelocitySpeed;
            }

            if (_zVelocitySpeed < 0f && _zVelocitySpeed != 0f)
            {
                _zVelocitySpeed = Mathf.Abs(_zVelocitySpeed);
            }
            else if (_zVelocitySpeed > 0f && _zVelocitySpeed != 0f)
            {
                _zVelocitySpeed = -_zVelocitySpeed;
            }
        }
    }

/// <summary>
/// Works across repeated calls: with no coroutine running it reloads the x and z speeds from the
/// arguments; while moving it keeps one flipping coroutine alive and returns its current speeds,
/// with y passed through. Called with (true, 0.3, 0, 1.2), it returns (0.3, 0, 1.2), then (-0.3, 0,
/// -1.2) a second later. Calls made while moving with the coroutine running read Oswald's
/// rigidbody, so SetOswaldRef must come first.
/// </summary>
public Vector3 SnakeStyleDrifting(bool isMoving, float velocityX = 0f, float velocityY = 0f, float velocityZ = 0f)
{
    if(_fluc_coroutine == null)
    {
        _xVelocitySpeed = velocityX;
        _zVelocitySpeed = velocityZ;
    }

    if(isMoving)
    {
        // Starting only on null keeps a single coroutine; one per call would stack flips that
        // cancel in pairs.
        if(_fluc_coroutine == null) // IMPORTANT
        {
            _fluc_coroutine = DriftWhileMoving(isMoving);
            StartCoroutine(_fluc_coroutine);
        }
        else if(_oswaldRB.velocity == Vector3.zero)
        {
            // Clearing the reference makes the next call reload the speeds and restart the
            // one-second wait.
            StopCoroutine(_fluc_coroutine);
            _fluc_coroutine = null;
        }
    }
    else
    {
        if(_fluc_coroutine != null) StopCoroutine(_fluc_coroutine);
        _fluc_coroutine = null;
    }

    return new Vector3(_xVelocitySpeed, velocityY, _zVelocitySpeed);
    }

    /// <summary>
    /// Each call adds deltaTime to the shared static timer; once it exceeds flipSwitchTimerMax, the
    /// non-zero factors are negated and the count restarts, so at 60 fps with max 1 the flip lands
    /// on about the 61st call.
    /// </summary>
    public void FlipDriftValues()
    {
        flipSwitchTimer += Time.deltaTime;

        if (flipSwitchTimer > flipSwitchTimerMax)
        {
            if (xVelocityFactor < 0f && xVelocityFactor != 0f)
            {
                xVelocityFactor = Mathf.Abs(xVelocityFactor);
            }
            else if (xVelocityFactor > 0f && xVelocityFactor != 0f)
            {
                xVelocityFactor = -xVelocityFactor;
            }

            if (zVelocityFactor < 0f && zVelocityFactor != 0f)
            {
                zVelocityFactor = Mathf.Abs(zVelocityFactor);
            }
            else if (zVelocityFactor > 0f && zVelocityFactor != 0f)
            {
                zVelocityFactor = -zVelocityFactor;
            }

            flipSwitchTimer = 0f;
        }
    }

    // Left to right drift (X-AXIS) - Keeps driffing when pressing the left arrow or the 'a' key on the keyboard...
    public float MovementDriftX(float x)
    {
        // Uses only the sign of x: 0.2 and 1 both give 0.75, -0.4 gives -0.75 and 0 gives 0.
        float driftXFactor = 0f;

        if (x > 0f)
        {
            driftXFactor = 0.75f;
        }

        if (x < 0f)
        {
            driftXFactor = -0.75f;
        }

        return driftXFactor;
    }

    // Backwards and forwards drift (Z-AXIS) - Keeps driifting when pressing the up arrow or the 'w' key on the keyboard...
    public float MovementDriftY(float y)
    {
        // Inverted relative to MovementDriftX: positive y gives -0.75, negative y gives 0.75 and 0
        // gives 0.
        float driftYFactor = 0f;

        if (y > 0f)
        {
            driftYFactor = -0.75f;
        }

        if (y < 0f)
        {
            driftYFactor = 0.75f;
        }

        return driftYFactor;
    }

    /// <summary>
    /// Other code reads this reference, including FakeBonnieOswaldChaser.Awake and
    /// SnakeStyleDrifting, so it must be set before they run; a null obj throws here.
    /// </summary>
    public void SetOswaldRef(GameObject obj)
    {
        _p_OswaldGO = obj;
        _oswaldRB = _p_OswaldGO.GetComponent<Rigidbody>();
    }

    /// <summary>
    /// Overrides the flag Initialize derives from the night config; while it is false, Update stops
    /// after the debug overlay.
    /// </summary>
    public void SetInsanitySystem(bool b)
    {
        _p_isInsanitySystemReady = b;
    }
    public void SetCurrentRoom(string newRoom)
    {
        _p_currentRoom = newRoom;
    }
    public void SetSpawnedFlag(bool isSpawned)
    {
        _alreadySpawnedFakeBonnie = isSpawned;
    }

    /// <summary>
    /// Moves nothing: it classifies dpad_dir into a direction label for joystickDirection, and
    /// later matches overwrite earlier ones. On keyboard, (0.3, 0.3) fits both right and up and
    /// ends as up, while (0.8, 0.8) fits no band and stores an empty string.
    /// </summary>
    public void DriftOswald(Vector2 dpad_dir)
    {
        Debug.LogError("Getting joystick direction");

        string dir = "";

        // Compares the scheme name with the Gamepad enum name, so any other scheme uses the wider
        // keyboard band.
        var axisValue = GameInput.CurrentControlScheme == GameInput.ControlScheme.Gamepad.ToString() ? _gamepad_axisValue : _kbd_axisValue;

        if (dpad_dir.x > 0 && (dpad_dir.y >= -axisValue && dpad_dir.y <= axisValue))
        {
            dir = "right";
        }

        if (dpad_dir.x < 0 && (dpad_dir.y >= -axisValue && dpad_dir.y <= axisValue))
        {
            dir = "left";
        }

        if ((dpad_dir.x >= -axisValue && dpad_dir.x <= axisValue) && dpad_dir.y > 0)
        {
            dir = "up";
        }

        if ((dpad_dir.x >= -axisValue && dpad_dir.x <= axisValue) && dpad_dir.y < 0)
        {
            dir = "down";
        }

        // Exact zero matches none of the earlier checks, since each needs a non-zero component, so
        // this alone sets deadcenter.
        if (dpad_dir.x == 0 && dpad_dir.y == 0)
        {
            dir = "deadcenter";
        }

        _padDirection = dir;
    }

    #region Monobehaviours
    /// <summary>
    /// Loads insanity from GameSave.Current; the ready flag changes only when a night config is
    /// loaded, otherwise it keeps its previous value.
    /// </summary>
    public void Initialize()
    {
        if(LocationManager.LoadedNightConfig)
        {
            _p_isInsanitySystemReady = !LocationManager.LoadedNightConfig.playerSettings.InsanityDisabled;
        }

        _insanity = GameSave.Current.Insanity;
        InsanityHandler();
    }

    /// <summary>
    /// Returns the current insanity rounded to a whole number; Mathf.Round picks the even neighbour
    /// at .5, so 42.5 gives 42.
    /// </summary>
    public float GetMaxInsanityPercentage()
    {
        return Mathf.Round(_insanity);
    }

    /// <summary>
    /// Runs each ready frame and ignores the PLAY_TAG objective. A lit room resets the schedule; in
    /// darkness without the flashlight, the first due check only arms the increase and each later
    /// one adds DarknessIncAmount. Entering a dark room at t=0 therefore adds 2 at t=10, 20 and so
    /// on.
    /// </summary>
    private void IncreaseInsanityInDarkness()
    {
        if (SingletonMB<LocationManager>.Instance.CurrentRoom == null) return;

        if(SingletonMB<LocationManager>.Instance.CurrentRoom.IsRoomLit())
        {
            _isDarknessIncrease = false;
            _lastDarknessIncreaseTime = Time.time;

            return;
        }

        if (SingletonMB<GameManager>.Instance.Oswald == null) return;

        // A null room or Oswald, or an equipped flashlight, returns without resetting the
        // schedule, so a step that falls due meanwhile runs on the first frame after.
        if(SingletonMB<GameManager>.Instance.Oswald.CurrentFlaslightState == Oswald.FlashlightState.Equipped) return;

        if (Time.time >= _lastDarknessIncreaseTime)
        {
            _lastDarknessIncreaseTime = Time.time + DarknessIncInterval;

            // Passing through a dark room in under DarknessIncInterval seconds therefore adds
            // nothing.
            if (!_isDarknessIncrease)
            {
                _isDarknessIncrease = true;
                return;
            }

            _insanity += DarknessIncAmount;
            _insanity = Mathf.Clamp(_insanity, 0f, 100f);
            
            InsanityHandler();
        }
    }

    /// <summary>
    /// The overlay reads _fxHandler, so it must be assigned whenever showDebug is on; recovery runs
    /// before the darkness step within each frame.
    /// </summary>
    private void Update()
    {
        if(showDebug)
        {
            DebugTextOverlay.ShowTextL(
            new string[]
            {
                $"Insanity Level: {_currentInsanityLevel}",
                $"Insanity Level Percentage: {$"{GetMaxInsanityPercentage():F0}" + "%"}",
                $"Permanent Heartrate Increase: {$"{_permanentHeartRateIncrease:F0}" + "%"}",
                $"SpawnedFakeBonnie: {_fxHandler.SpawnedBonnie}",
                $"SpawnedNPCs: {_fxHandler.SpawnedNPCs}",
                $"SpawnedJumpscare: {_fxHandler.SpawnedJumpscare}",
                $"SpawnedFakeChase: {_fxHandler.SpawnedFakeChase}",
                $"SpawnedFakeTitleCard: {_fxHandler.SpawnedFakeTitleCard}",
                $"SpawnedFakeTvShutOff: {_fxHandler.SpawnedFakeTvShutOff}",
                $"SpawnedIdleGlitch: {_fxHandler.SpawnedIdleGlitch}",
                $"Idle Glitch Timer: {_fxHandler.GetIdleTime:F0}s/60s",
                $"Darkness Increase Timer: {$"{Mathf.Abs(Time.time - _lastDarknessIncreaseTime):F0}s"}"
            }, Color.cyan);
        }

        if (!_p_isInsanitySystemReady) return;

        RoomChange();
        RecoverInsanity();

        IncreaseInsanityInDarkness();
    }
    #endregion
}
