/*
 * Runs the game load when the scene starts and raises an event once it finishes. It also holds a
 * version check that compares a stored version key with Application.version.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class LoadGameHandling : MonoBehaviour
{
    public UnityEvent OnLoadSaveDone;

    /// <summary>
    /// Waits one second, then waits for any save clearing to end, runs LoadAllAsync to completion,
    /// and waits for LoadingComplete before firing OnLoadSaveDone.
    /// </summary>
    IEnumerator Start()
    {
        yield return new WaitForSeconds(1);

        yield return new WaitUntil(() => !GameLoader.ClearSaveRunning);

        yield return StartCoroutine(GameLoader.LoadAllAsync());
        yield return new WaitUntil(() => GameLoader.LoadingComplete);
        OnLoadSaveDone?.Invoke();
    }

    enum EXIT_CODE
    {
        SUCCESSFUL,
        ERR_BAD_VERSION_CONVERSION
    }

    public const string FNAF_GAMESAVE_DELETION_MIN_VERSION = "FNAF/Delete_Version";

    /// <summary>
    /// On the first run it stores the current version and reports success with flag false. A
    /// matching stored version gives success with flag true. Any other stored value is overwritten
    /// with the current version and returns the error with flag false. For example, a stored 1.0.0
    /// under app version 1.1.0 fails once, then matches on the next call.
    /// </summary>
    private EXIT_CODE TryHasCompatibleLoadVersion(out bool flag)
    {
        flag = false;

        if (GlobalSave.Current.HasKey(FNAF_GAMESAVE_DELETION_MIN_VERSION) == false)
        {
            GlobalSave.Current.SetString(FNAF_GAMESAVE_DELETION_MIN_VERSION, Application.version);

            flag = false;
            return EXIT_CODE.SUCCESSFUL;
        }

        string minAppVersionToDelete = GlobalSave.Current.GetString(FNAF_GAMESAVE_DELETION_MIN_VERSION, "0.0.0");

        if (Application.version == minAppVersionToDelete)
        {
            Log.Message("App Version: " + Application.version);

            flag = true;
            return EXIT_CODE.SUCCESSFUL;
        }
        else
        {
            Log.Error("Bad conversion of " + Application.version + ". " + EXIT_CODE.ERR_BAD_VERSION_CONVERSION);

            GlobalSave.Current.SetString(FNAF_GAMESAVE_DELETION_MIN_VERSION, Application.version);

            return EXIT_CODE.ERR_BAD_VERSION_CONVERSION;
        }
    }

    // Check if has key for the minverion
    private bool HasMinVersionKey
    {
        get => GlobalSave.Current.HasKey(FNAF_GAMESAVE_DELETION_MIN_VERSION);
    }

    public void DeletePrefs()
    {
        // Stores null under the key rather than removing it.
        GlobalSave.Current.SetString(FNAF_GAMESAVE_DELETION_MIN_VERSION, null);
    }

    public void SetFalsePrefs()
    {
        // Writes a value that is not a version, so the next check takes the mismatch branch.
        GlobalSave.Current.SetString(FNAF_GAMESAVE_DELETION_MIN_VERSION, "ooof");
    }
}
