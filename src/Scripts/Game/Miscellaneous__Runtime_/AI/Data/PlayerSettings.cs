// The game's per-night rules for the player (NightInfoDataScript.playerSettings): flashlight, battery, map, insanity, heart rate, stumbling.
using System;

[Serializable]
public struct PlayerSettings
{
    public SettingFlag FlashlightsAlllowed;
    public SettingFlag FlashlightCustomEventEnd;
    public bool ALLOW_FLASHLIGHT_RELOAD;
    public bool UnlimitedBattery;
    public bool MapOpeningAllowed;
    public bool InsanityDisabled;
    public bool CanResetHeartRate;
    public float MinimumHeartRate;
    public float OswaldStumbleChance;
    public float OswaldUnlitRoomStumbleChanceIncrease;
}
