// The game's own type: helpers on Steam handles.
using Steamworks;

public static class MegaSteamExtensions
{
    // Steam marks a call that was never made with the handle 0.
    public static bool IsInvalid(this SteamAPICall_t call) => call.m_SteamAPICall == 0;
}
