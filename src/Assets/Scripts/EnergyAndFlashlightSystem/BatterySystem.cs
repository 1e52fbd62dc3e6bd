/*
 * Tracks the flashlight battery level, which is kept in the current game save, and drains it each
 * frame while Oswald is using the flashlight. It fires UnityEvents when the level falls past set
 * thresholds. Update takes a snapshot of the percentage, drains through DrainBattery, then passes
 * the snapshot to BatteryPercentChecker, which compares it with the new level. Refills, drains and
 * full depletion fire their full or drained event only when the call actually moves the level to
 * that bound. It also forwards the reload permission to FlashlightSystem and sets two shader
 * values on the flashlight materials.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class BatterySystem : SingletonMB<BatterySystem>
{
    [Header("Settings")]
    [SerializeField] private float batteryDecayRate = 1f;
    /// <summary>
    /// Set in Start from the save's difficulty: 1 with good battery, 1.5 otherwise.
    /// </summary>
    private float batteryDifficultyDecayMultiplier = 1;
    public const float BATTERY_MAX = 100f;
    public const float BAR_PER_BATTERY = 0.2f;
    public const float BATTERY_PER_BAR = 5f;

    public static bool showDebug;
    /// <summary>
    /// Called every frame from Update with the raw level, before that frame's drain.
    /// </summary>
    public System.Action<float> onBatteryChangeCallback;

    // Unityevents
    public UnityEvent OnBatteryDrained;
    public UnityEvent OnBatteryVeryLow;
    public UnityEvent OnBatteryLow;
    public UnityEvent OnBatteryMid;
    public UnityEvent OnBatteryHigh;
    public UnityEvent OnBatteryFull;

    public UnityEvent OnFlashlightReloaded;
    public UnityEvent OnFlashlightReloading;
    public UnityEvent OnFlashlightReloadCancelled;
    public UnityEvent OnNoBatteryFlicker;
    /// <summary>
    /// Stores nothing itself; it reads and writes FlashlightSystem's static flag, so every accessor
    /// shares one value.
    /// </summary>
    [HideInInspector] public bool AllowFlashlightReload // Allow the flashlight to reload or start discharging
    {
        get => FlashlightSystem.allowFlashlightReload;
        set => FlashlightSystem.allowFlashlightReload = value;
    }

    public SerializableDictionary<string, GameObject> EventDialogues;

    public SerializableDictionary<float, UnityEvent> thresholdEvents = new SerializableDictionary<float, UnityEvent>();

    public static event Action OnBatteryUse;

    /// <summary>
    /// Drain per second is 5 × batteryDecayRate × difficulty multiplier. For example, 5 × 1 × 1.5 =
    /// 7.5 empties a full 100 in about 13 seconds, and the good-battery rate of 5 takes 20 seconds.
    /// </summary>
    private float BATTERY_DECAY_RATE => BATTERY_PER_BAR * batteryDecayRate * batteryDifficultyDecayMultiplier;

    [SerializeField] Material FlashMultiplierMaterial_Unlit;
    [SerializeField] Material FlashMultiplierMaterial_Lit;

    public bool FlashlightEmptyAnimationDone = false;

    /// <summary>
    /// Reads and writes GameSave.Current directly, so the level lives in the save and has no
    /// clamping of its own; the methods below do the clamping.
    /// </summary>
    public float currentBattery
    {
        get
        {
            return GameSave.Current.Battery;
        }
        set
        {
            GameSave.Current.Battery = value;
        }
    }

    // Properties
    public bool IsBatteryEmpty
    {
        get => currentBattery <= 0f;
    }

    public bool HasBattery
    {
        get => !IsBatteryEmpty;
    }

    public bool IsBatteryFull
    {
        get => currentBattery >= BatterySystem.BATTERY_MAX;
    }

    public float BatteryRaw
    {
        get => currentBattery;
    }

    public float BatteryPercentage
    {
        // Because BATTERY_MAX is 100, this equals the raw value: a level of 42 gives 42.
        get => (currentBattery / BatterySystem.BATTERY_MAX) * BatterySystem.BATTERY_MAX;
    }

    public string BatteryPercentageAsString
    {
        get => $"{BatteryPercentage}%";
    }

    // Functions
    public void AddBatteryBar()
    {
        // Adds the whole BATTERY_MAX, so any level ends at 100 after clamping.
        AddBattery(BatterySystem.BATTERY_MAX);
    }

    public void AddBattery(float value)
    {
        float originalBattery = currentBattery;
        currentBattery += value;

        if (currentBattery >= BATTERY_MAX)
        {
            currentBattery = BATTERY_MAX;
        }

        // Fires only when this call changed the level and it is now full; adding to a battery that
        // is already full stays silent.
        if (IsBatteryFull && originalBattery != currentBattery)
        {
            OnBatteryFull?.Invoke();
        }
    }

    /// <summary>
    /// Fires each threshold event whose value the level has just fallen to or below. For example, a
    /// previous 26 and a current 24.9 fire the 25 entry. OnBatteryDrained is skipped by reference
    /// because the drain methods fire it themselves, and null entries are skipped.
    /// </summary>
    public void BatteryPercentChecker(float previousPercentage)
    {
        foreach (var threshold in thresholdEvents)
        {
            float thresholdValue = threshold.Key;
            UnityEvent action = threshold.Value;
            // Use system value instead of parameter value
            if (this.BatteryPercentage <= thresholdValue && previousPercentage > thresholdValue && action != null && action != OnBatteryDrained)
            {
                action.Invoke();
            }
        }
    }

    public void Initialize()
    {
        // Sets the saved level straight to zero without firing OnBatteryDrained.
        currentBattery = 0f;
    }

    public void DrainBatteryByBar()
    {
        float originalBattery = currentBattery;
        // A flat drop of BATTERY_PER_BAR (5), floored at zero and independent of frame time.
        currentBattery = Mathf.Max(0f, currentBattery - BatterySystem.BATTERY_PER_BAR);

        if (IsBatteryEmpty && originalBattery != currentBattery)
        {
            OnBatteryDrained?.Invoke();
        }
    }

    public void DrainBattery()
    {
        DrainBattery(BATTERY_DECAY_RATE);
    }

    public void FullyDepleteBattery()
    {
        float originalBattery = currentBattery;
        currentBattery = 0;

        if(IsBatteryEmpty && originalBattery != currentBattery)
        {
            OnBatteryDrained?.Invoke();
        }
    }

    public void DrainBattery(float value)
    {
        float originalBattery = currentBattery;
        // Treats value as a rate per second scaled by this frame's deltaTime and floors the result
        // at zero; OnBatteryDrained fires only on the frame that reaches zero.
        currentBattery = Mathf.Max(0f, currentBattery - (value * Time.deltaTime));

        if (IsBatteryEmpty && originalBattery != currentBattery)
        {
            OnBatteryDrained?.Invoke();
        }
    }


    private void Start()
    {        
        // Built-in thresholds at 0, 10, 25, 50, 75 and 100; BatteryPercentChecker never invokes
        // the 0 entry, because it is OnBatteryDrained.
        thresholdEvents.Add(0f, OnBatteryDrained);
        thresholdEvents.Add(10f, OnBatteryVeryLow);
        thresholdEvents.Add(25f, OnBatteryLow);
        thresholdEvents.Add(50f, OnBatteryMid);
        thresholdEvents.Add(75f, OnBatteryHigh);
        thresholdEvents.Add(BATTERY_MAX, OnBatteryFull);

        batteryDifficultyDecayMultiplier = GameSave.Current.Difficulty_GoodBattery ? 1f : 1.5f;
    }

    private void Update()
    {
        // The snapshot is taken before draining so that BatteryPercentChecker can detect a
        // downward crossing within this frame.
        float originalBatteryState = BatteryPercentage;

        onBatteryChangeCallback?.Invoke(currentBattery);

        Oswald oswald = AdventurePC.Instance as Oswald;

        if (oswald != null && oswald.FlashtlightEquipped)
        {
            if (!oswald.IsOnFlashlightTransition)
            {
                // Drains only when the flashlight is equipped, no flashlight transition is
                // running, the night has no unlimited-battery setting and Oswald is not hiding;
                // OnBatteryUse fires on each such frame.
                if (!LocationManager.LoadedNightConfig.playerSettings.UnlimitedBattery && oswald.IsNotHiding)
                {
                    OnBatteryUse?.Invoke();
                    DrainBattery(); 
                }
            }
        }

        if (showDebug)
        {
            DebugTextOverlay.ShowTextL(new string[] {
                $"Battery Level:  {currentBattery}",
                $"Battery Percentage:  {BatteryPercentage, 0:F1}%",
                $"Battery Decay Rate: {BATTERY_DECAY_RATE}"
            }, Color.magenta);
        }

        BatteryPercentChecker(originalBatteryState);
    }

    public void ShowDialogue(string key)
    {
        if (EventDialogues == null) return;
        if(EventDialogues.TryGetValue(key, out var dialogue))
        {
            // Missing keys and null entries are ignored.
            dialogue?.SetActive(true);
        }
    }

    public void SetMaterialBrightnessValue(float brightnessMultiplier)
    {
        // These are the referenced Material assets, so every renderer that shares them picks up
        // the value.
        ChangeMaterialBrightness(FlashMultiplierMaterial_Unlit, brightnessMultiplier);
        ChangeMaterialBrightness(FlashMultiplierMaterial_Lit, brightnessMultiplier);
    }

    private void ChangeMaterialBrightness(Material material, float brightnessMultiplier)
    {
        material.SetFloat("_Brightness", brightnessMultiplier);
    }

    public void SetColorIntensity(float intensity)
    {
        ChangeMaterialIntensity(FlashMultiplierMaterial_Lit, intensity);
        ChangeMaterialIntensity(FlashMultiplierMaterial_Unlit, intensity);
    }

    private void ChangeMaterialIntensity(Material material, float intensity)
    {
        material.SetFloat("_Intensity", intensity);
    }

    /// <summary>
    /// Public setter for FlashlightEmptyAnimationDone, callable from a UnityEvent.
    /// </summary>
    public void isFlashEmptyAnimationDone(bool flag)
    {
        FlashlightEmptyAnimationDone = flag;
    }
}
