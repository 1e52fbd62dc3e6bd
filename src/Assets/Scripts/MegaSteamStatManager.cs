/*
 * Static pass-through to Steamworks user stats, giving callers one place to request, read, write,
 * store and reset stats; each return value is Steam's own success flag.
 */
using Steamworks;

public static class MegaSteamStatManager
{
    public static bool RequestCurrentStats() => SteamUserStats.RequestCurrentStats();
    public static bool ResetAllStats(bool achievementsToo) => SteamUserStats.ResetAllStats(achievementsToo);
    public static bool StoreStats() => SteamUserStats.StoreStats();
    public static bool GetStat(string key, out int value) => SteamUserStats.GetStat(key, out value);
    public static bool GetStat(string key, out float value) => SteamUserStats.GetStat(key, out value);
    public static bool SetStat(string key, int value) => SteamUserStats.SetStat(key, value);
    public static bool SetStat(string key, float value) => SteamUserStats.SetStat(key, value);
}
