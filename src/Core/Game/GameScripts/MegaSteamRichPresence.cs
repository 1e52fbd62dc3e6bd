// The game's own type: Steam rich presence, the status that friends see; "steam_display" names the status's token.
using Steamworks;

public static class MegaSteamRichPresence
{
    public static bool SetDisplay(string token) => Set("steam_display", token);

    public static bool Set(string key, string value) => SteamFriends.SetRichPresence(key, value);
}
