// The game's own type: checks on Steam handles, which Steam marks invalid with 0.
using Steamworks;

public static class MegaSteamExtensions
{
    public static bool IsInvalid(this SteamAPICall_t call) => call.m_SteamAPICall == 0;

    public static bool IsValid(this HAuthTicket ticket) => ticket.m_HAuthTicket != HAuthTicket.Invalid.m_HAuthTicket;
}
