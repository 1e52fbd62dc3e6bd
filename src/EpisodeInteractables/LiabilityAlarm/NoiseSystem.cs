/*
 * Tracks a 0–100 noise gauge, a decibel level and a small weak-noise buffer, and uses them to lure
 * Spring Bonnie toward the player's room and position. The AddNoise overloads, AddCustomNoise,
 * AddWeakNoise and a delayed coroutine each raise the decibel level, change the gauge through the
 * noise factor and difficulty multiplier, and may call TryLure. Update keeps the factor in step
 * with the HUD meter, reports both levels through callbacks and decays them once their timers
 * allow. A persistent noise lives in static fields; while set, the gauge reads full and ordinary
 * noise is ignored until it is cleared.
 */
using ZALRIVAN;
using ZALRIVAN.AI;
using LazyMagic.LazyClasses;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class NoiseSystem : SingletonMB<NoiseSystem>
{
    #region Constants

    public const float NOISE_MAX = 100;
    /// <summary>
    /// Gauge fraction per noise unit; its inverse, about 8.33 noise units, is one bar, so 12 bars
    /// fill NOISE_MAX.
    /// </summary>
    public const float BAR_PER_NOISE = 0.12f;
    public const float NOISE_PER_BAR = 1 / BAR_PER_NOISE;
    /// <summary>
    /// The redirect branch of TryLure runs only while the raw gauge is above this value.
    /// </summary>
    public const float IGNORE_AT_LURE = 17f;
    private static readonly Dictionary<AdventureDifficulty, float> GaugeScale = new Dictionary<AdventureDifficulty, float>
    {
        { AdventureDifficulty.Normal,     1   },
        { AdventureDifficulty.Hard,       .85f   },

    };

    private static readonly Dictionary<AdventureDifficulty, float> PowerScale = new Dictionary<AdventureDifficulty, float>
    {
        { AdventureDifficulty.Normal,     1      },
        { AdventureDifficulty.Hard,       1.24f   },
    };
    #endregion
    [SerializeField] private float noiseDecayRate = 1f;
    [SerializeField] private float decibelDecayRate = 1f;
    /// <summary>
    /// Level at which NoiseReachedBonnie turns true: 75 when Bonnie is in or next to the player's
    /// room, otherwise 100, so a distant Bonnie is reached only by a full gauge.
    /// </summary>
    public float NOISE_TO_WARN_BONNIE => BonnieIsNearOswald() ? 75 : NOISE_MAX;
    private float weakNoiseThreshold = 5f;
    private float weakNoiseDecayFactor = 1f;
    /// <summary>
    /// Compares Bonnie's room name with the player's current room, then with the adjacent rooms
    /// from NavMeshLocations; missing managers or no adjacency list give false, and an exception
    /// while scanning is logged and also gives false.
    /// </summary>
    public static bool BonnieIsNearOswald()
    {
        if (!SingletonMB<GameManager>.Instance || !SingletonMB<GameManager>.Instance.SpringBonnie ||
            !SingletonMB<LocationManager>.Instance || !SingletonMB<LocationManager>.Instance.CurrentRoom)
            return false;

        if (SpringBonnie.CurrentRoom == SingletonMB<LocationManager>.Instance.CurrentRoom.name) return true;

        NavMeshLocations.TryGetAdjacentRooms(SpringBonnie.CurrentRoom, out var rooms);
        if (rooms is null)
            return false;

        var result = false;
        try
        {
            result = rooms.Any(room => room == SingletonMB<LocationManager>.Instance.CurrentRoom.name);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }

        return result;
    }


    /// <summary>
    /// Same room and adjacency test as BonnieIsNearOswald, applied to Chica's room, with the same
    /// false results on missing managers, no adjacency list or a logged exception.
    /// </summary>
    public static bool ChicaIsNear()
    {
        if (!SingletonMB<GameManager>.Instance || !SingletonMB<GameManager>.Instance.SpringBonnie ||
            !SingletonMB<LocationManager>.Instance || !SingletonMB<LocationManager>.Instance.CurrentRoom)
            return false;

        if (Chica.CurrentRoom == SingletonMB<LocationManager>.Instance.CurrentRoom.name) return true;

        NavMeshLocations.TryGetAdjacentRooms(Chica.CurrentRoom, out var rooms);
        if (rooms is null) return false;

        var result = false;
        try
        {
            result = rooms.Any(room => room == SingletonMB<LocationManager>.Instance.CurrentRoom.name);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }

        return result;
    }

    #region Noise States
    /// <summary>
    /// Noise removed per unscaled second: one bar times noiseDecayRate; at the default 1 that is
    /// about 8.33, so a full gauge empties in 12 seconds.
    /// </summary>
    private float NOISE_DECAY_RATE => NOISE_PER_BAR * noiseDecayRate;
    /// <summary>
    /// Start sets weakNoiseDecayFactor to twice noiseDecayRate, so by default the weak buffer
    /// drains about 16.67 per second.
    /// </summary>
    private float WEAK_NOISE_DECAY_RATE => NOISE_PER_BAR * (weakNoiseDecayFactor);
    /// <summary>
    /// Scales every factored noise gain; it is computed from noiseDifficulty, which Start reads
    /// from the saved Spring Bonnie aggression setting.
    /// </summary>
    private float GetDifficultyNoiseMultiplier() => DifficultyHelper.GetDifficultyMultiplier(noiseDifficulty, 0.9f, 0.02f);
    #endregion
    #region Flags
    [SerializeField] private bool ignoreMainHUDNoiseFactor = false;
    #endregion
    #region Props
    [SerializeField] private ChaseEffectManager chaseEffect;
    #endregion



    /// <summary>
    /// Static, so the active persistent noise outlives this instance;
    /// ResetStaticPersistentNoiseValues clears it without an instance.
    /// </summary>
    public static NoiseModule PersistentNoise = null;
    public static bool showDebug = false; // this is for developer use
    /// <summary>
    /// A persistent noise counts as active whenever its identifier is non-empty, not when
    /// PersistentNoise is non-null.
    /// </summary>
    public static bool IsPersistentNoiseIsActive => !string.IsNullOrEmpty(PersistentNoiseIdentifier);
    public static string PersistentNoiseIdentifier = string.Empty;
    public static PersistentNoiseAudio PersistentNoiseAudioInfo = PersistentNoiseAudio.Empty;
    public static Vector3 NoisePosition = Vector3.zero; //the last noise position
    /// <summary>
    /// Update invokes these every processed frame, with NoiseLevel and the decibel level
    /// respectively.
    /// </summary>
    public Action<float> onNoiseChangeCallback;
    public Action<float> onDecibelChangeCallback;
    #region Values
    private int noiseDifficulty = 0;
    private float currentNoise = 0;
    private float currentWeakNoise = 0;
    private float decibelLevel = 0;
    /// <summary>
    /// Scales noise gains; Update keeps it at 1 while the HUD meter is visible and 0 otherwise, and
    /// at 0 the AddNoise formula clears the gauge instead of adding to it.
    /// </summary>
    private float noiseFactor = 0;
    private string noisyRoom = "";
    #endregion
    #region PrivateProps
    private Timer noiseDecayDelay;
    private Timer weakNoiseDecayDelay;
    #endregion
    #region GetScripValues
    /// <summary>
    /// Adds NOISE_MAX while a persistent noise is active, so the clamped level reads full whatever
    /// currentNoise holds; currentNoise 30 with persistent noise gives 100.
    /// </summary>
    public float NoiseLevel => Mathf.Clamp(currentNoise + (IsPersistentNoiseIsActive ? NOISE_MAX : 0), 0, NOISE_MAX);
    public bool NoiseMaximized => NoiseLevel >= NOISE_MAX;
    public bool NoiseReachedBonnie => IsInChaseableScene() && NoiseLevel >= NOISE_TO_WARN_BONNIE;
    public float NoiseLevelNormalized => NoiseLevel / NOISE_MAX;
    public string NoisyRoom => noisyRoom;

    /// <summary>
    /// Raw gauge value without the persistent boost; TryLure compares it with IGNORE_AT_LURE.
    /// </summary>
    public static float GetCurrentNoise => SingletonMB<NoiseSystem>.Instance.currentNoise;
    #endregion

    void CheckForNoiseAchievement()
    {
        // Exact comparison works because the gain paths clamp to NOISE_MAX, which gives exactly
        // 100 whenever the sum overshoots.
        if (currentNoise == NOISE_MAX)
        {
            AchievementHook.SetAchievementAcquired("I Hear You");
        }
    }

    /// <summary>
    /// Bool to control Alert SFX when Bonnie is Lured
    /// </summary>
    public bool hasAlertedBonnie = false;

    /// <summary>
    /// When noise reaches 100, play the audio, then set this bool to true.
    /// Stop Bonnie from starting the alert audio four times in a row for no good reason
    /// </summary>
    private bool hasPlayedMaxNoise = false;

    /// <summary>
    /// Fires onAlertBonnie at most once per arming: hasAlertedBonnie is set before the scene check,
    /// so an Episode1 scene without OSH in its name still uses up the alert, and hasPlayedMaxNoise
    /// is set even when Bonnie is inactive, blocking the event until DecayNoise takes the gauge
    /// below 71 or a lure path clears both flags.
    /// </summary>
    void CheckAlertedBonnie()
    {
        if (!hasAlertedBonnie)
        {
            hasAlertedBonnie = true;

            //Do not play this audio on day 1.
            if (SceneManager.GetActiveScene().name.Contains("Episode1"))
            {
                if (!SceneManager.GetActiveScene().name.Contains("OSH")) { return; }
            }

            if (!hasPlayedMaxNoise)
            {
                hasPlayedMaxNoise = true;
                if (SingletonMB<BonnieController>.Instance.GetSpringBonnie.gameObject.activeInHierarchy && SingletonMB<BonnieController>.Instance.isBonnieActive)
                {
                    onAlertBonnie?.Invoke();
                }
            }
        }
    }

    [SerializeField] private UnityEvent onAlertBonnie;
    /// <summary>
    /// When false, Update does nothing and the immediate AddNoise and AddCustomNoise paths leave
    /// the gauge untouched, though the decibel level still rises.
    /// </summary>
    private bool process = true;
    /// <summary>
    /// Matters only in the searching-with-minigame case of Update; chasing shows the effect
    /// regardless.
    /// </summary>
    bool useVignette = false;

    #region Noise Functions
    /// <summary>
    /// Set the noise factor of the gauge
    /// the more towards 1, the stronger the it resist in dropping
    /// otherwise, it drops faster
    /// no mater what the noise value is
    /// </summary>
    /// <param name="factor"></param>
    public void SetNoiseFactor(float factor)
    {
        noiseFactor = factor;
    }
    /// <summary>
    /// Set the noise system to set noise factor to 0
    /// if flag is true, set the noise factor to 0 regardless of the main hud noise visibility display
    /// if its false, follow main hud noise visibility display
    /// </summary>
    /// <param name="flag"></param>
    public void IgnoreHUDNoiseFactor(bool flag)
    {
        ignoreMainHUDNoiseFactor = flag;
    }
    /// <summary>
    /// Small noises fill a buffer capped at weakNoiseThreshold (5) before touching the gauge; once
    /// it is full, each call adds double its value as full noise. Three calls of 2 give 2, 4, then
    /// 5 (capped), and a fourth adds 4 through AddNoise.
    /// </summary>
    public void AddWeakNoise(float noise)
    {
        HandleDecibelLevel(noise * 10);

        // Resets the timer that gates DecayWeakNoise in Update, so the buffer holds while weak
        // noises keep coming.
        weakNoiseDecayDelay.Reset();

        //if more than threshold add full noise (x2);
        if(currentWeakNoise >= weakNoiseThreshold)
        {
            AddNoise(noise * 2);
            return;
        }

        currentWeakNoise = Mathf.Min(currentWeakNoise + noise, weakNoiseThreshold);
    }
    public void AddNoise(float noise)
    {
        // This overload credits the noise to the player's current room and the nearest position to
        // Oswald.
        var room = SingletonMB<LocationManager>.Instance.CurrentRoomName;
        var position = SingletonMB<GameManager>.Instance.Oswald.Position.GrabNearestPosition();
        AddNoise(noise, position, room);
    }

    /// <summary>
    /// Adds noise with a custom location and room.
    /// </summary>
    /// <param name="noise"></param>
    /// <param name="location"></param>
    public void AddNoise(float noise, Vector3 location, string room)
    {
        // The decibel level rises before the persistent and process checks, so it responds even
        // when the gauge is frozen; a noise of 5 registers 50.
        HandleDecibelLevel(noise * 10);

        if (IsPersistentNoiseIsActive || !process) return;

        // new = current + noise·f·m − (1 − f)·current. At f = 1 this is current + noise·m (40 plus
        // 10 at m = 1 gives 50); at f = 0 it reduces to 0, so with the HUD meter hidden any noise
        // clears the gauge.
        currentNoise = Mathf.Clamp(currentNoise + (noise * noiseFactor * GetDifficultyNoiseMultiplier()) - (1f - noiseFactor) * currentNoise, 0, NOISE_MAX);

        CheckForNoiseAchievement();

        // The lure uses the room passed in and the snapped position, even when the gauge did not
        // change.
        TryLure(room, location.GrabNearestPosition());

        // Update decays the gauge only while noiseDecayDelay.Run() returns false, so resetting it
        // here holds decay off after each noise.
        noiseDecayDelay.Reset();
    }

    /// <summary>
    /// Handles a NoiseModule source. A non-persistent one is ignored while a persistent noise is
    /// active; a persistent one, unless Bonnie is chasing or no BonnieController exists, replaces
    /// the stored persistent noise, moves the lure target and starts its audio. The level is then
    /// added now or after the delay.
    /// </summary>
    public void AddNoise(float noise_level, NoiseModule noise, float delay = 0f)
    {
        HandleDecibelLevel(noise_level * 10);

        // If persistent noise is active and this "noise" is not persistent, ignore it.
        if (IsPersistentNoiseIsActive && !noise.IsPersistent)
        {
            return;
        }

        // If it IS persistent, check if we should override the old persistent noise.
        if (noise.IsPersistent)
        {
            if (SingletonMB<BonnieController>.Instance && !SingletonMB<BonnieController>.Instance.IsChasingMode)
            {
                // Plays the deactivation audio for the previous persistent noise, using its stored
                // audio info, before the statics are overwritten.
                SingletonMB<LocationManager>.Instance.CurrentRoom.RoomPersistentNoiseHandler?.TryCreatePersistentNoise(PersistentNoiseAudioInfo, PersistentNoiseAudio.Mode.Deactivation);

                PersistentNoise = noise;
                PersistentNoiseIdentifier = noise.AttachedTo.Identifier;
                PersistentNoiseAudioInfo = noise.NoiseAudioInfo;

                // While Bonnie's AI is off and he is trying to use a door, the target update waits
                // until the AI is back on and he is in a different room from the player; room and
                // position are then read at that later moment, not now.
                if (SingletonMB<BonnieController>.Instance && !SingletonMB<BonnieController>.Instance.AIEnabled && SingletonMB<BonnieController>.Instance.GetCurrentAction == AIActions.TryingToUseDoor)
                {
                    this.InvokeDelayed(new WaitUntil(() => SingletonMB<BonnieController>.Instance && SingletonMB<BonnieController>.Instance.AIEnabled && SingletonMB<BonnieController>.Instance.CurrentRoom != SingletonMB<LocationManager>.Instance.CurrentRoomName), () =>
                    {
                        bool useCustom = noise.UseCustomPosition;
                        NoisePosition = (useCustom ? noise.transform.position : SingletonMB<GameManager>.Instance.Oswald.Position).GrabNearestPosition();
                        noisyRoom = SingletonMB<LocationManager>.Instance.CurrentRoomName;

                        SingletonMB<BonnieController>.Instance.ForceUpdateNoiseTargetRoomAndPosition();

                        if (SingletonMB<BonnieController>.Instance && IsInChaseableScene())
                        {
                            SetBonnieStateLure(true);
                        }
                    });
                }
                else
                {
                    // A lure already under way at a door is switched to a locked Searching state
                    // before the new lure below is applied.
                    if (SingletonMB<BonnieController>.Instance.GetAIState() == BonnieState.Lured && SingletonMB<BonnieController>.Instance.GetCurrentAction == AIActions.TryingToUseDoor)
                    {
                        SingletonMB<BonnieController>.Instance.SetState(BonnieState.Searching, shouldLock: true);
                    }

                    bool useCustom = noise.UseCustomPosition;
                    NoisePosition = (useCustom ? noise.transform.position : SingletonMB<GameManager>.Instance.Oswald.Position).GrabNearestPosition();
                    noisyRoom = SingletonMB<LocationManager>.Instance.CurrentRoomName;

                    if (SingletonMB<BonnieController>.Instance && IsInChaseableScene())
                    {
                        SetBonnieStateLure(true);
                    }
                }

                // Starts the new source and its room audio in the module's default mode, then runs
                // the one-shot alert check.
                noise.StartPersistentNoise(true);
                SingletonMB<LocationManager>.Instance.CurrentRoom.RoomPersistentNoiseHandler?.TryCreatePersistentNoise(PersistentNoiseAudioInfo, noise.NoiseAudioInfo.DefaultMode);
                CheckAlertedBonnie();
            }
        }

        // Once a persistent noise with a non-empty identifier is stored, both paths skip the gauge
        // change, since NoiseLevel already reads full; only the decibel level moves.
        if (delay > 0f)
        {
            AddNoiseDelay(noise_level, delay);
        }
        else
        {
            AddNoise(noise_level);
        }
    }

    /// <summary>
    /// Handles classic NoiseType, no persistent
    /// </summary>
    /// <param name="type"></param>
    public void AddNoise(NoiseType type)
    {
        // Tells the per-type table whether the player is in an unlit room; this is false when no
        // LocationManager exists.
        var result = SingletonSO<NoiseLevelByType>.Instance.GetNoiseValue(type, SingletonMB<LocationManager>.Instance && !SingletonMB<LocationManager>.Instance.IsCurrentRoomLit());
        AddNoise(result);
    }

    /// <summary>
    /// Unlike AddNoise, the value is added unscaled and only a random variance in [-1, 1] is
    /// multiplied by the factor and difficulty; decibels take the raw value, not ten times it.
    /// </summary>
    public void AddCustomNoise(float noise)
    {
        var randomNoiseVariance = UnityEngine.Random.Range(-1f, 1f);

        HandleDecibelLevel(noise);

        if (IsPersistentNoiseIsActive || !process) return;

        // At f = 0 the result is exactly noise, since current cancels; at f = 1, m = 1, current
        // 20, noise 10 and variance 0.5 it gives 30.5.
        currentNoise = Mathf.Clamp(currentNoise + noise + (randomNoiseVariance * noiseFactor* GetDifficultyNoiseMultiplier()) - (1f - noiseFactor) * currentNoise, 0, NOISE_MAX);

        CheckForNoiseAchievement();

        TryLure(SingletonMB<LocationManager>.Instance.CurrentRoomName, SingletonMB<GameManager>.Instance.Oswald.Position.GrabNearestPosition());

        noiseDecayDelay.Reset();
    }

    public void AddNoiseDelay(float noise, float delay)
    {
        // Room and position are captured now, from AdventurePC rather than Oswald, so the noise
        // lands where the player was when it was made.
        StartCoroutine(Coroutine_AddDelayNoise(noise, SingletonMB<LocationManager>.Instance.CurrentRoomName, AdventurePC.Instance.Position, delay));
    }

    /// <summary>
    /// After the wait, adds noise·f·m without the (1 − f)·current term, so a zero factor adds
    /// nothing rather than clearing the gauge. If the result reaches Bonnie's threshold and he is
    /// not chasing, it sets the captured room and position and a locked Lured state directly,
    /// without TryLure, music or the alert check.
    /// </summary>
    IEnumerator Coroutine_AddDelayNoise(float noise, string room, Vector3 position, float delay)
    {
        yield return new WaitForSeconds(delay);

        HandleDecibelLevel(noise * 10);

        if (!IsPersistentNoiseIsActive)
        {
            currentNoise = Mathf.Clamp(currentNoise + noise * noiseFactor* GetDifficultyNoiseMultiplier(), 0, NOISE_MAX);
            CheckForNoiseAchievement();

            if (NoiseReachedBonnie)
            {
                if (BonnieController.Instance && !BonnieController.Instance.IsChasingMode)
                {
                    noisyRoom = room;
    #pragma warning disable CS0618 // Type or member is obsolete
                    if (BonnieController.Instance) BonnieController.Instance.SetState(BonnieState.Lured , shouldLock: true);
    #pragma warning restore CS0618 // Type or member is obsolete
                    NoisePosition = position.GrabNearestPosition();
                }
            }

            noiseDecayDelay.Reset();
        }
    }

    [Obsolete("To be removed")]
    public void SetStaminaStrainEffectActive()
    {

    }

    [Obsolete("To be removed")]
    public void ClearStaminaStrainEffect()
    {

    }

    public void DecayNoise()
    {
        // Subtracts the decay for this frame, never going below zero.
        currentNoise = Mathf.Max(currentNoise - NOISE_DECAY_RATE * Time.unscaledDeltaTime, 0);

        // Cleared on every decay step, so the next lure can alert again once the gauge has started
        // falling; hasPlayedMaxNoise re-arms only below 71, about 3.5 seconds of decay from a full
        // gauge at the default rate.
        hasAlertedBonnie = false;

        if (currentNoise < (NOISE_MAX - 29))
        {
            hasPlayedMaxNoise = false;
        }

    }

    public void DecayWeakNoise()
    {
        currentWeakNoise = Mathf.Max(currentWeakNoise - WEAK_NOISE_DECAY_RATE * Time.unscaledDeltaTime, 0);
    }

    public void BonniePurified()
    {
        if (IsPersistentNoiseIsActive)
        {
            // Plays the deactivation audio in the room on camera when viewing through CCTV, else
            // in the player's room.
            if (LocationManager.RoomLoadType == RoomLoadType.CCTV) 
            {
                SingletonMB<LocationManager>.Instance.VisibleRoom.RoomPersistentNoiseHandler.TryCreatePersistentNoise(PersistentNoiseAudioInfo, PersistentNoiseAudio.Mode.Deactivation);
            }
            else
            {
                SingletonMB<LocationManager>.Instance.CurrentRoom.RoomPersistentNoiseHandler.TryCreatePersistentNoise(PersistentNoiseAudioInfo, PersistentNoiseAudio.Mode.Deactivation);
            }    
            // NoiseLevel still includes the persistent boost here, so the gauge is set to full and
            // then decays normally once the statics are cleared.
            currentNoise = NoiseLevel;
            PersistentNoise?.StopPersistentNoise();
        }

        // Runs whether or not a persistent noise was active, so it also clears the lure room and
        // fades lured music.
        ResetPersistentNoiseValues();
    }
    #endregion

    public void UseVignette(bool flag = true)
    {
        useVignette = flag;
    }

    public void SetProcess(bool flag)
    {
        process = flag;
    }

    void Start()
    {
        noiseFactor = 1;

        // The AddNoise paths reset noiseDecayDelay and AddWeakNoise resets weakNoiseDecayDelay, so
        // those calls need Start to have built the timers first.
        noiseDecayDelay = new Timer(1, 1);

        weakNoiseDecayFactor = noiseDecayRate * 2;
        weakNoiseDecayDelay = new Timer(0.7f / 2, 1);

        noiseDifficulty = GameSave.Current.Difficulty_SpringBonnieAggression;
    }

    #region Update Main hud Noise Factor

    void Update()
    {
        // With processing off, nothing decays, no callbacks fire and the effects stay as they are.
        if (!process) return;
        // The factor follows the HUD meter each frame: 1 when visible, 0 when hidden or when the
        // HUD is ignored; while the HUD is uninitialized the last value stays.
        if (!ignoreMainHUDNoiseFactor)
        {
            if (MainHUDHandler.Instance && MainHUDHandler.Instance.IsInitialized)
            {
                if (MainHUDHandler.Instance.NoiseIsVisible)
                {
                    SingletonMB<NoiseSystem>.Instance.SetNoiseFactor(1);
                }
            }

            if (MainHUDHandler.Instance && MainHUDHandler.Instance.IsInitialized)
            {
                if (!MainHUDHandler.Instance.NoiseIsVisible)
                {
                    SingletonMB<NoiseSystem>.Instance.SetNoiseFactor(0);
                }
            }
        }
        else // this makes it set to 0 regardless of how the main hud is, ignore main hud
        {
            SingletonMB<NoiseSystem>.Instance.SetNoiseFactor(0);
        }
        // Listeners get NoiseLevel, which includes the persistent boost, not the raw gauge.
        onNoiseChangeCallback?.Invoke(NoiseLevel);
        onDecibelChangeCallback?.Invoke(decibelLevel);

        #endregion

        #region Decay Logic
        // Each level decays only once its timer stops running; the decibel level has no timer but
        // is held while persistent noise is active, when HandleDecibelLevel pins it at NOISE_MAX.
        if (currentNoise > 0 && !noiseDecayDelay.Run()) DecayNoise();

        if (currentWeakNoise > 0 && !weakNoiseDecayDelay.Run()) DecayWeakNoise();

        if (decibelLevel > 0 && !IsPersistentNoiseIsActive) DecayDecibel();
        #endregion
        #region Footstep

        // Footstep noise uses scaled time, unlike the unscaled decay above.
        if (AdventurePC.Instance && SingletonMB<GameManager>.Instance.Oswald.IsCurrentAnimationRunning())
        {
            SingletonMB<GameManager>.Instance.Oswald.FootstepNoise(Time.deltaTime);
        }
        #endregion
        #region Effects
        // && binds tighter than ||, so the effect shows while chasing, or while searching with an
        // active minigame and useVignette set.
        if (SingletonMB<BonnieController>.Instance?.IsChasingMode == true ||
            SingletonMB<BonnieController>.Instance?.IsSearchingMode == true &&
            BaseMinigame.ActiveMinigame && useVignette)
        {
            chaseEffect.ShowChaseEffect();
        }
        else
        {
            chaseEffect.HideChaseEffect();
        }
        // The left side needs a loaded current room in a "(Future)" scene; an open map panel alone
        // also qualifies, and either one clears persistent noise every frame.
        if (LocationManager.Instance && LocationManager.Instance.CurrentRoom && LocationManager.Instance.GetCurrentRoomScene().Contains("(Future)") || MapPanel.Instance != null)
        {
            ResetPersistentNoiseValues();
        }
        #endregion

        #region Debug Display
        if (showDebug)
        {
            DebugTextOverlay.ShowTextL(new string[] {

                $"Noise Level:  {currentNoise}",
                $"Weak Noise Level:  {currentWeakNoise}",
                $"Decibel Level:  {decibelLevel}",

            }, Color.yellow);
        }
        #endregion
    }

    public void HideChaseEffect()
    {
        chaseEffect.HideChaseEffect();
    }

    /// <summary>
    /// Resets persistent noise values.
    /// </summary>
    public static void ResetStaticPersistentNoiseValues()
    {
        // Clears only the statics; unlike the instance method it leaves noisyRoom and the lured
        // music alone, so it can run without an instance.
        PersistentNoiseAudioInfo = PersistentNoiseAudio.Empty;
        PersistentNoiseIdentifier = string.Empty;
        PersistentNoise = null;
        NoisePosition = Vector3.zero;
    }

    /// <summary>
    /// Resets persistent noise values.
    /// </summary>
    public void ResetPersistentNoiseValues()
    {
        PersistentNoiseAudioInfo = PersistentNoiseAudio.Empty;
        PersistentNoiseIdentifier = string.Empty;
        PersistentNoise = null;
        NoisePosition = Vector3.zero;
        noisyRoom = string.Empty;

        // Fades the lure music only when it is playing, and only if a BonnieController exists.
        if (BonnieController.Instance && BonnieController.Instance.GetSpringBonnie.luredMusic.mixedAudio.PlayingSource)
        {
            BonnieController.Instance.GetSpringBonnie.luredMusic.SlowDestroyActiveSoundFadeProperties();
        }
    }


    /// <summary>
    /// True when any loaded scene, not just the active one, has OSH_ or SCH_ in its name, or has
    /// both PIZ_ and (Past).
    /// </summary>
    private bool IsInChaseableScene()
    {
        var scenecount = SceneManager.sceneCount;
        var scenearr = new Scene[scenecount];
        for (int i = 0; i < scenecount; i++)
        {
            scenearr[i] = SceneManager.GetSceneAt(i);
            if (scenearr[i].name.Contains("OSH_") || scenearr[i].name.Contains("SCH_"))
            {
                return true;
            }
            
            if (scenearr[i].name.Contains("PIZ_") && scenearr[i].name.Contains("(Past)"))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Only raises the level: a value below the current one is dropped, and decay is the only way
    /// down. Values above 100, or any value during persistent noise, first set 100; so 150 yields
    /// 100, 30 during persistent noise leaves 100, and 60 over a current 50 yields 60.
    /// </summary>
    public void HandleDecibelLevel(float noise)
    {
        if (noise > NOISE_MAX || IsPersistentNoiseIsActive)
        {
            decibelLevel = NOISE_MAX;
        }
        if (noise < decibelLevel)
        {
            return;
        }
        decibelLevel = Mathf.Clamp(noise, 0, NOISE_MAX);
    }
    private void DecayDecibel()
    {
        decibelLevel = Mathf.Max(decibelLevel - decibelDecayRate * Time.unscaledDeltaTime, 0);
    }

    /// <summary>
    /// Clears only the raw gauge; with a persistent noise active NoiseLevel still reads full.
    /// </summary>
    public void ClearNoise()
    {
        currentNoise = 0;
    }

    /// <summary>
    /// Returns whether the lure was updated now. With Bonnie near in a chaseable scene (threshold
    /// 75), a raw gauge of 50 takes the redirect branch when CanRedirectLure allows it, 80 takes
    /// the threshold branch when he is not chasing, and 10 takes neither.
    /// </summary>
    private bool TryLure(string room, Vector3 position)
    {
        #region Future Check
        // Noise made while a room whose name contains Future, in any case, is on screen never
        // lures.
        if (SingletonMB<LocationManager>.Instance && SingletonMB<LocationManager>.Instance.VisibleRoom && SingletonMB<LocationManager>.Instance.VisibleRoom.name.Contains("Future", System.StringComparison.CurrentCultureIgnoreCase))
        {
            return false;
        }
        #endregion

        #region Waitung for AI
        // Deferred as in the persistent path: the same room and position are retried once the AI
        // is back on and Bonnie has left the player's room, and false is returned now.
        if (SingletonMB<BonnieController>.Instance && !SingletonMB<BonnieController>.Instance.AIEnabled && SingletonMB<BonnieController>.Instance.GetCurrentAction == AIActions.TryingToUseDoor)
        {
            this.InvokeDelayed(new WaitUntil(() => SingletonMB<BonnieController>.Instance && SingletonMB<BonnieController>.Instance.AIEnabled && SingletonMB<BonnieController>.Instance.CurrentRoom != SingletonMB<LocationManager>.Instance.CurrentRoomName), () =>
            {
                TryLure(room, position);

                SingletonMB<BonnieController>.Instance.ForceUpdateNoiseTargetRoomAndPosition();
            });

            return false;
        }
        #endregion

        #region Lure Conditions

        // Below Bonnie's threshold a lure he can redirect follows the noise; a change of room
        // re-arms both alert flags so the alert can fire for the new room.
        if (GetCurrentNoise > IGNORE_AT_LURE && !NoiseReachedBonnie && SingletonMB<BonnieController>.Instance && SingletonMB<BonnieController>.Instance.CanRedirectLure)
        {
            if(noisyRoom != room)
            {
                hasAlertedBonnie = false;
                hasPlayedMaxNoise = false;
                CheckAlertedBonnie();
            }
            noisyRoom = room;
            SetBonnieStateLure(true);
            NoisePosition = position;
            SingletonMB<BonnieController>.Instance.ForceUpdateNoiseTargetRoomAndPosition();
            return true;
        }
        if (NoiseReachedBonnie && BonnieController.Instance && !BonnieController.Instance.IsChasingMode)
        {
            // Room and position are updated even when UpdateLuringState declines to lure for the
            // current scene and objective.
            noisyRoom = room;
            UpdateLuringState();
            NoisePosition = position;
            SingletonMB<BonnieController>.Instance.ForceUpdateNoiseTargetRoomAndPosition();
            CheckAlertedBonnie();
            return true;
        }
        return false;
        #endregion
    }

    private void SetBonnieStateLure(bool withMusic = false)
    {
        // Music starts only when withMusic is set and, after SetState, Bonnie's object is active,
        // his state actually reads Lured and isBonnieActive is true.
        SingletonMB<BonnieController>.Instance.SetState(BonnieState.Lured, shouldLock: true);

        if (SingletonMB<BonnieController>.Instance.GetSpringBonnie.gameObject.activeInHierarchy && SingletonMB<BonnieController>.Instance.GetAIState() == BonnieState.Lured && SingletonMB<BonnieController>.Instance.isBonnieActive)
        {
            if (withMusic)
            {
                SingletonMB<BonnieController>.Instance.GetSpringBonnie.luredMusic.PlayLoop();
            }
        }
    }

    private const string Act2Prologue = "Night1CheckMasterBedroom";
    private void UpdateLuringState()
    {
        // Skips the lure in Night1 scenes while the objective is Call Mom and the Act2Prologue
        // event is not done, and in PIZ_Night1 scenes unless the objective is Escape!; otherwise
        // it lures with music.
        if (!BonnieController.Instance) return;

        if (SceneManager.GetActiveScene().name.Contains("Night1") && ObjectiveSystem.Instance.currentObjective == "Call Mom" && !GameSave.Current.EventsCompleted.Contains(Act2Prologue))
        {
            return;
        }
        if (SceneManager.GetActiveScene().name.Contains("Night1"))
        {
            if (SceneManager.GetActiveScene().name.Contains("PIZ_Night1") && ObjectiveSystem.Instance.currentObjective != "Escape!")
            {
                return;
            }
        }
        SetBonnieStateLure(true);
    }

    public void LureWithMusic()
    {
        // Plays the lured music for an existing lure outside Future rooms, unless Bonnie is
        // chasing or the objective is Call Mom; when no music was playing it first re-arms both
        // flags and runs the alert check, so restarting the music can fire the alert again.
        if(SingletonMB<LocationManager>.Instance.VisibleRoom.name.Contains("future", System.StringComparison.CurrentCultureIgnoreCase))
        {
            return;
        }
        if(SingletonMB<BonnieController>.Instance && SingletonMB<BonnieController>.Instance.GetAIState() == BonnieState.Lured && !SingletonMB<BonnieController>.Instance.IsChasingMode && ObjectiveSystem.Instance.currentObjective != "Call Mom")
        {
            if(SingletonMB<BonnieController>.Instance.GetSpringBonnie.luredMusic.mixedAudio.PlayingSource == null)
            {
                hasAlertedBonnie = false;
                hasPlayedMaxNoise = false;

                CheckAlertedBonnie();
            }
            SingletonMB<BonnieController>.Instance.GetSpringBonnie.luredMusic.PlayLoop();
        }
    }

    /// <summary>
    /// Lures Bonnie to the player's current location without making a noise alert
    /// </summary>
    public void LureWithoutAlert()
    {
        // The gauge is not changed; only the target room and position move before the locked Lured
        // state.
        NoisePosition = SingletonMB<GameManager>.Instance.Oswald.Position.GrabNearestPosition();
        noisyRoom = SingletonMB<LocationManager>.Instance.CurrentRoomName;

        SingletonMB<BonnieController>.Instance?.SetState(BonnieState.Lured, shouldLock: true);
    }

}
