/*
 * Static flashlight state shared across scripts: no-battery flicker settings and flags, the reload
 * permission, and the start time of a held reload input that BatteryPanelUI reads each frame.
 */
using UnityEngine;

public static class FlashlightSystem
{
    public static float NoBatteryFlashlightDuration = 1.5f;
    public static float NoBatteryFlickerCooldownTime = 20f;
    public static bool NoBatteryFlickerIsCoolingDown = false;
    public static bool isNoBatteryFlickerAnimationPaused = false;
    public static bool hasStartedTryingToUseFlashlightAnimation = false;

    public const float RELOAD_DURATION = 1f;
    public static float timeStarted = 0;
    public static bool isHoldingInput = false;


    public static Coroutine NoBatteryFlickerCoroutine;
    /// <summary>
    /// Evaluated once, when the class is first used: it takes the loaded night's reload setting, or
    /// false if no night config is loaded at that time.
    /// </summary>
    public static bool allowFlashlightReload = LocationManager.LoadedNightConfig ? LocationManager.LoadedNightConfig.playerSettings.ALLOW_FLASHLIGHT_RELOAD : false;

    public static void ReloadingInput()
    {
        // Only the first call of a hold records the start time, so calling this every frame keeps
        // the original time.
        if (isHoldingInput == false)
        {
            isHoldingInput = true;
            timeStarted = Time.time;
        }
    }

    public static float StopTimingInput()
    {
        // Returns the elapsed hold in seconds but leaves isHoldingInput set; returns 0 when no
        // hold is active.
        if (isHoldingInput)
        {
            float timePressed = Time.time - timeStarted;
            return timePressed;
        }

        return 0;
    }
}
