/*
 * Keeps at most one Steamworks Callback wrapper and one CallResult wrapper per payload type T, in
 * two dictionaries keyed by type. SetCallback and the plain SetCallResult register a handler only
 * when none exists yet for T, and return false otherwise. The extension SetCallResult binds a
 * specific API call handle to the call result for T, reusing the existing wrapper or creating one
 * first. Because the wrappers stay in static dictionaries, the Steamworks objects they hold remain
 * referenced for the life of the process.
 */
using System;
using System.Collections.Generic;
using Steamworks;

public class MegaSteamCallback<T>
{
    protected Callback<T> callback;

    public MegaSteamCallback(Callback<T>.DispatchDelegate func) => callback = Callback<T>.Create(func);

    public static MegaSteamCallback<T> Create(Callback<T>.DispatchDelegate func) => new MegaSteamCallback<T>(func);
}

public static class MegaSteamCallManager
{
    private static bool TryCreateCallResult<T>(CallResult<T>.APIDispatchDelegate func)
    {
        if (CallResultExists<T>())
            return false;

        steamCallResults.Add(typeof(T), new MegaSteamCallResult<T>(func));

        return true;
    }

    private static bool TryCreateCallResult<T>(CallResult<T>.APIDispatchDelegate func, out MegaSteamCallResult<T> steamCallResult)
    {
        if (CallResultExists<T>())
        {
            steamCallResult = null;
            return false;
        }

        steamCallResults.Add(typeof(T), steamCallResult = new MegaSteamCallResult<T>(func));

        return true;
    }

    private static bool TryCreateCallback<T>(Callback<T>.DispatchDelegate func)
    {
        if (CallbackExists<T>())
            return false;

        steamCallbacks.Add(typeof(T), new MegaSteamCallback<T>(func));

        return true;
    }

    public static bool CallResultExists<T>() => steamCallResults.ContainsKey(typeof(T));

    public static bool CallbackExists<T>() => steamCallbacks.ContainsKey(typeof(T));

    public static bool TryGetCallResult<T>(out MegaSteamCallResult<T> steamCallResult)
    {
        // The pattern match guards the cast, so a stored value of another type reads as not found.
        if (steamCallResults.TryGetValue(typeof(T), out var value) && value is MegaSteamCallResult<T> casted)
        {
            steamCallResult = casted;
            return true;
        }

        steamCallResult = null;
        return false;
    }

    public static bool TryGetCallback<T>(out MegaSteamCallback<T> steamCallback)
    {
        if (steamCallbacks.TryGetValue(typeof(T), out var value) && value is MegaSteamCallback<T> casted)
        {
            steamCallback = casted;
            return true;
        }

        steamCallback = null;
        return false;
    }

    /// <summary>
    /// Values are typed as object because each key T maps to a differently closed generic wrapper,
    /// either MegaSteamCallResult&lt;T&gt; or MegaSteamCallback&lt;T&gt;.
    /// </summary>
    private static readonly Dictionary<Type, object> steamCallResults = new Dictionary<Type, object>();
    private static readonly Dictionary<Type, object> steamCallbacks = new Dictionary<Type, object>();

    public static bool SetCallResult<T>(CallResult<T>.APIDispatchDelegate func = null) => TryCreateCallResult(func);

    public static bool SetCallResult<T>(this SteamAPICall_t steamAPICall_T, CallResult<T>.APIDispatchDelegate func = null)
    {
        // An invalid call handle is rejected before anything is looked up or created.
        if (MegaSteamExtensions.IsInvalid(steamAPICall_T))
            return false;

        // An existing wrapper is preferred. In that case func is not used to create anything and
        // is only passed to Set.
        if (TryGetCallResult(out MegaSteamCallResult<T> callResult) || TryCreateCallResult(func, out callResult))
        {
            callResult.Set(steamAPICall_T, func);
            return true;
        }

        return false;
    }

    public static bool SetCallback<T>(Callback<T>.DispatchDelegate func) => TryCreateCallback(func);
}

public class MegaSteamCallResult<T>
{
    protected CallResult<T> callResult;

    public MegaSteamCallResult(CallResult<T>.APIDispatchDelegate func) => callResult = CallResult<T>.Create(func);

    public static MegaSteamCallResult<T> Create(CallResult<T>.APIDispatchDelegate func) => new MegaSteamCallResult<T>(func);

    public void Set(SteamAPICall_t hAPICall, CallResult<T>.APIDispatchDelegate func = null) => callResult.Set(hAPICall, func);
}
