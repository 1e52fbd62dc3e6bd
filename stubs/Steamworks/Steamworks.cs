// Stand-in for Steamworks.NET, the Steam sign-in and platform service. Steam is never running here: the game's
// calls are accepted, nothing is signed in, callbacks never fire and every request reports failure.
using System;

namespace Steamworks
{
    public struct CSteamID
    {
        public ulong m_SteamID;

        public CSteamID(ulong id) => m_SteamID = id;
    }

    public struct HAuthTicket
    {
        public static readonly HAuthTicket Invalid = new HAuthTicket(0);

        public uint m_HAuthTicket;

        public HAuthTicket(uint value) => m_HAuthTicket = value;
    }

    public struct SteamAPICall_t
    {
        public ulong m_SteamAPICall;
    }

    public struct GamepadTextInputDismissed_t
    {
        public bool m_bSubmitted;
    }

    public enum EGamepadTextInputMode
    {
    }

    public enum EGamepadTextInputLineMode
    {
    }

    // Without Steam no callback is ever dispatched.
    public sealed class Callback<T> : IDisposable
    {
        public delegate void DispatchDelegate(T param);

        public static Callback<T> Create(DispatchDelegate func) => new Callback<T>();

        public void Dispose() { }
    }

    // Without Steam no call ever completes, so the result never arrives.
    public sealed class CallResult<T>
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        public static CallResult<T> Create(APIDispatchDelegate func = null) => new CallResult<T>();

        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null) { }
    }

    public static class SteamUser
    {
        /// <summary>
        /// Gives the id 0, the nil id that no Steam account has, where Steam gives the signed-in
        /// user's id.
        /// </summary>
        public static CSteamID GetSteamID() => new CSteamID(0);

        /// <summary>
        /// Writes nothing into pTicket and returns the invalid handle with length 0, where Steam
        /// fills pTicket with a ticket and gives its length and a valid handle.
        /// </summary>
        public static HAuthTicket GetAuthSessionTicket(byte[] pTicket, int cbMaxTicket, out uint pcbTicket)
        {
            pcbTicket = 0;
            return HAuthTicket.Invalid;
        }

        public static void CancelAuthTicket(HAuthTicket hAuthTicket) { }
    }

    public static class SteamFriends
    {
        public static bool SetRichPresence(string pchKey, string pchValue) => false;
    }

    public static class SteamUserStats
    {
        public static bool RequestCurrentStats() => false;
        public static bool StoreStats() => false;
        public static bool ResetAllStats(bool bAchievementsToo) => false;

        public static bool GetStat(string pchName, out int pData)
        {
            pData = 0;
            return false;
        }

        public static bool GetStat(string pchName, out float pData)
        {
            pData = 0f;
            return false;
        }

        public static bool SetStat(string pchName, int nData) => false;
        public static bool SetStat(string pchName, float fData) => false;

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = false;
            return false;
        }

        public static bool SetAchievement(string pchName) => false;
        public static bool ClearAchievement(string pchName) => false;
    }

    public static class SteamUtils
    {
        public static bool ShowGamepadTextInput(EGamepadTextInputMode eInputMode, EGamepadTextInputLineMode eLineInputMode, string pchDescription, uint unCharMax, string pchExistingText) => false;

        public static uint GetEnteredGamepadTextLength() => 0;

        public static bool GetEnteredGamepadTextInput(out string pchText, uint cchText)
        {
            pchText = "";
            return false;
        }
    }

    public static class SteamScreenshots
    {
        public static void TriggerScreenshot() { }
    }
}
