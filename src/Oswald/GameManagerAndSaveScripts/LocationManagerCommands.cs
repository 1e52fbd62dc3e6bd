// The game's own type: commands on the level's LocationManager that other scripts and events call without holding it.
public static class LocationManagerCommands
{
    // Which level follows the current one; nothing when no LocationManager is loaded.
    public static void SetNextLevel(NightInfoDataScript level)
    {
        if (LocationManager.Instance)
            LocationManager.Instance.SetNextLevel(level);
    }

    // Turns every room's lights of the current location on or off.
    public static void SetAllLights(bool flag) => LocationManager.SetAllLights(flag);
}
