// EasyUnityInternals (the maker's own library): EasyCoroutine, a handle to one coroutine run by the EasySingleton;
// starting a new one through the same handle stops the one before.
using System;
using System.Collections;
using EasyUnityInternals;
using UnityEngine;

public class EasyCoroutine
{
    readonly IEnumerator m_Routine;

    EasyCoroutine(IEnumerator routine) { m_Routine = routine; }

    // Stops the handle's coroutine, if any, and runs the routine in its place.
    public static void StartNew(ref EasyCoroutine handle, IEnumerator routine)
    {
        handle?.Stop();
        handle = new EasyCoroutine(routine);
        EasySingleton.GetInstance.StartCoroutine(routine);
    }

    // As above, with a routine that waits for the instruction and then calls the action.
    public static void StartNew(ref EasyCoroutine handle, object waitFor, Action action) => StartNew(ref handle, WaitThenCall(waitFor, action));

    void Stop()
    {
        if (EasySingleton.Instance != null) EasySingleton.Instance.StopCoroutine(m_Routine);
    }

    static IEnumerator WaitThenCall(object waitFor, Action action)
    {
        yield return waitFor;
        action?.Invoke();
    }
}
