/*
 * Requests a Steam auth session ticket into a 1024-byte buffer and keeps its handle so
 * CancelAuthTicket can release it. It also caches the local Steam ID after its first lookup.
 */
using Steamworks;
using UnityEngine;

public static class MegaSteamAuth 
{
    public static HAuthTicket AuthSessionTicketHandle { get; private set; }

    public static HAuthTicket GetAuthSessionTicket(out byte[] ticket, out uint ticketLength)
    {
        ticket = new byte[1024];
        var val = SteamUser.GetAuthSessionTicket(ticket, ticket.Length, out ticketLength);
        AuthSessionTicketHandle = val;
        return val;
    }

    public static void CancelAuthTicket()
    {
        if (AuthSessionTicketHandle.IsValid())
        {
            SteamUser.CancelAuthTicket(AuthSessionTicketHandle);
            // Resetting the handle makes further cancel calls do nothing.
            AuthSessionTicketHandle = HAuthTicket.Invalid;
        }
    }

    private static CSteamID? _mySteamID;
    public static CSteamID MySteamID => _mySteamID ?? (_mySteamID = SteamUser.GetSteamID()).Value;
}
