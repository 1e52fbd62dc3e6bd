/*
 * Holds the player's heart rate and a set of active event flags as a scene singleton. Modules and
 * other code add or remove flags by byte id through static wrappers that do nothing when no
 * instance exists. SetHeartRate and AddHeartRate write either straight to the current value or to
 * a change buffer. Initialize loads the starting value from the night config or the save, attaches
 * the event modules, broadcasts once and then sets IsReady, which the UI waits for before it
 * subscribes. HeartBPM maps the 0–100 rate onto 70–200 BPM.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class HeartRateSystem : SingletonMB<HeartRateSystem>
{
    #region STATIC VARIABLES
    /// <summary>
    /// The floor is 25 while insanity is high and 0 otherwise. It is read live each time.
    /// </summary>
    public static float MIN_HEART_RATE => MIN_HEART_RATE_HIGH_INSANITY_DEBUFF ? HIGH_INSANITY_MIN_HEART_RATE : 0;

    public const float MAX_HEART_RATE = 100;
    public const float HIGH_INSANITY_MIN_HEART_RATE = 25;
    public const float HIGH_HEART_RATE_THRESHOLD = 75;

    public const float MIN_HEART_RATE_BPM = 70;
    public const float MAX_HEART_RATE_BPM = 200;

    public static bool MIN_HEART_RATE_HIGH_INSANITY_DEBUFF => BaseInsanitySystem.IsInsanityLevelsHigh;

    /// <summary>
    /// Names are concatenated as player, animatronic, then rest. Each enum's values are consecutive
    /// from where the last ended, so a name's index equals its byte id.
    /// </summary>
    public static string[] HeartRateActionTypeNames =>
        Enumerable.Concat(Enumerable.Concat(
                System.Enum.GetValues(typeof(PlayerEventType))
                .Cast<PlayerEventType>()
                .Select(e => e.ToString()),
                System.Enum.GetValues(typeof(AnimatronicEventType))
                .Cast<AnimatronicEventType>()
                .Select(e => e.ToString())),
                System.Enum.GetValues(typeof(RestEventType))
                .Cast<RestEventType>()
                .Select(e => e.ToString()))
        .ToArray();
    #endregion

    #region EVENTS ENUM
    public enum PlayerEventType : byte
    {
        PlayerRunning = 0,
        HoldingBreath = 1,
        InteractingClutter = 2,
        MovingInTheDark_Flashlight = 3,
        MovingInTheDark_WithoutFlashlight = 4,
    }

    public enum AnimatronicEventType : byte
    {
        ChicaAlarm = 5,
        GrabbedByPurpleBonnie = 6,
        BeingGrabbedByPurpleBonnie = 7,
        RunIntoFreddyDoor = 8,
        AlertGoldenBonnie = 9,
        TriggerChaseScene = 10,
    }

    public enum RestEventType : byte
    {
        PlayerIsHidden = 11,
    }
    #endregion

    #region VARIABLES

    /// <summary>
    /// 12 matches the 5 + 6 + 1 enum members. It is used as the starting capacity of both sets.
    /// </summary>
    public int TotalEvents => 12;

    [Range(0, 100)]
    private float _sliderHeartRateChange;

    void OnEditorHeartRateChange(float val)
    {
        SetHeartRate(val);
    }
    
    string _dropDownEventToAdd;

    /// <summary>
    /// Each active id turns into a name by indexing the name list, which relies on id equaling
    /// index.
    /// </summary>
    private string[] ActiveTypes => m_activeTypes.Select(t => HeartRateActionTypeNames[t]).ToArray();

    /// <summary>
    /// The leading "None" shifts every event one place in this list. The dropdown handlers look
    /// names up in HeartRateActionTypeNames, so choosing "None" gives -1 and is ignored.
    /// </summary>
    string[] _events =>
        new[] { "None" }.Concat(HeartRateSystem.HeartRateActionTypeNames)
            .ToArray();
    
    void OnEditorDropdownAddEvent(string val)
    {
        List<string> LookUpTble = new(HeartRateSystem.HeartRateActionTypeNames);
        var index = LookUpTble.IndexOf(val);

        if (index >= 0)
        {
            AddActiveType((byte)index);
        }
    }

    string _dropDownEventToRemove;

    void OnEditorDropdownRemoveEvent(string val)
    {
        List<string> LookUpTble = new(HeartRateSystem.HeartRateActionTypeNames);
        var index = LookUpTble.IndexOf(val);

        if (index >= 0)
        {
            RemoveActiveType((byte)index);
        }
    }

    private bool m_isReady = false;

    /// <summary>
    /// These initializers read MIN_HEART_RATE when the object is built. Awake sets both values
    /// again.
    /// </summary>
    private float m_heartRateChangeBuffer = MIN_HEART_RATE;
    private float m_heartRateCurrent = MIN_HEART_RATE;

    // The types of active event checks in the system. Populated with the ID into the events dictionary
    HashSet<byte> m_activeTypes = null;

    HashSet<byte> m_toBeRemovedTypes = null;

    [FormerlySerializedAs("OnHeartRate")]
    private UnityEvent<float> m_onHeartRateChanged;
    /// <summary>
    /// The event is created on first access, so listeners can subscribe before Awake and the getter
    /// never returns null.
    /// </summary>
    public UnityEvent<float> OnHeartRateChanged
    {
        get
        {
            if (m_onHeartRateChanged == null)
            {
                m_onHeartRateChanged = new UnityEvent<float>();
            }
            return m_onHeartRateChanged;
        }
    }

    private float debug_overtime_values;
    public static bool showDebug;

    #endregion

    #region STATIC GETTERS

    public static float CurrentHeartRate => Instance?.HeartRate ?? 0;
    /// <summary>
    /// With no instance, the rate reads 0 and the BPM reads the 70 minimum.
    /// </summary>
    public static float CurrentHeartBPM => Instance?.HeartBPM ?? MIN_HEART_RATE_BPM;

    #endregion

    #region STATIC EVENT FUNCTIONS

    public static bool IsReady => Instance?.m_isReady ?? false;
    
    /// <summary>
    /// This is false when there is no instance or before Awake has created the set.
    /// </summary>
    public static bool HasActiveType(byte t) => Instance?.m_activeTypes?.Contains(t) ?? false;

    public static bool HasActiveType(PlayerEventType t) => HasActiveType((byte)t);
    public static bool HasActiveType(AnimatronicEventType t) => HasActiveType((byte)t);
    public static bool HasActiveType(RestEventType t) => HasActiveType((byte)t);

    /// <summary>
    /// A HashSet ignores duplicates, so adding a flag that is already active changes nothing.
    /// </summary>
    public static void AddActiveType(byte t) => Instance?.m_activeTypes?.Add(t);
    public static void AddActiveType(PlayerEventType t) => AddActiveType((byte)t);
    public static void AddActiveType(AnimatronicEventType t) => AddActiveType((byte)t);
    public static void AddActiveType(RestEventType t) => AddActiveType((byte)t);

    public static void RemoveActiveType(byte t) => Instance?.m_activeTypes?.Remove(t);
    public static void RemoveActiveType(PlayerEventType t) => RemoveActiveType((byte)t);
    public static void RemoveActiveType(AnimatronicEventType t) => RemoveActiveType((byte)t);
    public static void RemoveActiveType(RestEventType t) => RemoveActiveType((byte)t);

    /// <summary>
    /// With broadcast, the value only goes into m_heartRateChangeBuffer, and HeartRate stays
    /// unchanged here. Without it, the current value is replaced directly.
    /// </summary>
    public static void SetHeartRate(float heartRate, bool broadcast = true)
    {
        if (Instance && broadcast)
        {
            Instance.m_heartRateChangeBuffer = heartRate;
        }
        else if (Instance)
        {
            Instance.m_heartRateCurrent = heartRate;
        }
    }
    /// <summary>
    /// The buffered form adds to the current value, not to the buffer. From 40, two calls of +5
    /// leave the buffer at 45, not 50.
    /// </summary>
    public static void AddHeartRate(float heartRate, bool broadcast = true)
    {
        if (Instance && broadcast)
        {
            Instance.m_heartRateChangeBuffer = Instance.m_heartRateCurrent + heartRate;
        }
        else if (Instance)
        {
            Instance.m_heartRateCurrent += heartRate;
        }
    }
    #endregion

    public float HeartRate => m_heartRateCurrent;

    /// <summary>
    /// Mathf.Lerp clamps its factor to 0–1: a rate of 50 gives 135 BPM, and 150 gives 200.
    /// </summary>
    public float HeartBPM => Mathf.Lerp(MIN_HEART_RATE_BPM, MAX_HEART_RATE_BPM, HeartRate / MAX_HEART_RATE);

    protected override void Awake()
    {
        base.Awake();
        m_heartRateCurrent = m_heartRateChangeBuffer = MIN_HEART_RATE;
        m_activeTypes = new(TotalEvents);
        m_toBeRemovedTypes = new(TotalEvents);
    }
    void OnEnable()
    {
        OnHeartRateChanged.AddListener(CheckForAchievement);
    }
    void OnDisable()
    {
        OnHeartRateChanged.RemoveListener(CheckForAchievement);
    }

    /// <summary>
    /// This method needs LocationManager.LoadedNightConfig and GameSave.Current to be loaded.
    /// </summary>
    public void Initialize()
    {
        Log.Error("Heart Rate System Initialized");
        var lab = "HasVisited/" + LocationManager.LoadedNightConfig.prefixData;
        // The "HasVisited/" key makes the reset to the night's minimum happen only on the first
        // visit to each night prefix. Later visits restore the saved heart rate.
        if(LocationManager.LoadedNightConfig.playerSettings.CanResetHeartRate && !GameSave.Current.EventsCompleted.Contains(lab))
        {
            SetHeartRate(LocationManager.LoadedNightConfig.playerSettings.MinimumHeartRate, false);
            GameSave.Current.EventsCompleted.Add(lab);
        }
        else
        {
            SetHeartRate(GameSave.Current.HeartRate, false);
        }
        
        gameObject.AddComponent<HeartRatePlayerModule>();
        gameObject.AddComponent<HeartRateChicaModule>();
        gameObject.AddComponent<HeartRateGoldenBonnieModule>();
        gameObject.AddComponent<HeartRatePurpleBonnieModule>();

        // Listeners that are already subscribed, including CheckForAchievement, get the starting
        // value before IsReady turns true.
        BroadcastHeartRateChange();

        m_isReady = true;
    }

    public const float PASSIVE_RECOVERY_RATE = -0.5f;

    private float dot;
    private float flat;
    private float heal;

    /// <summary>
    /// This sums to -0.5 while idle and 1.0 while holding breath. Adding the cinematic or
    /// inactive-player case also cancels the -0.5, giving 1.5 in total.
    /// </summary>
    public static float PASSIVE_HEART_RATE => PASSIVE_RECOVERY_RATE + ADDITIONAL_PASSIVE_HEART_RATE;
    public static float ADDITIONAL_PASSIVE_HEART_RATE
    {
        get
        {
            float additionalValue = 0f;
            if (BreathingSystem.Instance && BreathingSystem.Instance.isHoldingBreath)
            {
                additionalValue += 1.5f;
            }

            // && binds tighter than ||. So this means (cinematic controller present and Oswald
            // moving) or (Oswald inactive and not hiding).
            if (CinematicsController.Instance && GameManager.Instance.Oswald.IsMoving ||
                !GameManager.Instance.Oswald.isActiveAndEnabled && GameManager.Instance.Oswald.IsNotHiding)
            {
                additionalValue -= PASSIVE_RECOVERY_RATE;
            }

            return additionalValue;
        }
    }

    private void CheckForAchievement(float currentHeartrate)
    {
        if (currentHeartrate >= MAX_HEART_RATE)
        {
            AchievementHook.SetAchievementAcquired("Heart Attack");
        }
    }

    /// <summary>
    /// A spike raises AlertGoldenBonnie once. The flag check also limits the log to one line until
    /// the flag is removed.
    /// </summary>
    public void HeartRateSpike()
    {
        // Ignore heart rate spike while the Chica alarm is active
        if (HasActiveType(AnimatronicEventType.ChicaAlarm))
        {
            return;
        }

        if (!HasActiveType(AnimatronicEventType.AlertGoldenBonnie))
        {
            AddActiveType(AnimatronicEventType.AlertGoldenBonnie);

            Debug.Log($"Rowan: Spike! {CurrentHeartRate}");
        }
    }

    public void BroadcastHeartRateChange()
    {
        OnHeartRateChanged?.Invoke(m_heartRateCurrent);
    }

    /// <summary>
    /// As at 682, this reads as (cinematic controller present and Oswald moving) or Oswald
    /// inactive, and either case stops Oswald.
    /// </summary>
    public void OnEnteredCinematicWhileHeartRateIsActive()
    {
        if (CinematicsController.Instance && GameManager.Instance.Oswald.IsMoving
            || !GameManager.Instance.Oswald.isActiveAndEnabled)
        {
            GameManager.Instance.Oswald.Stop();
        }
    }    
}
