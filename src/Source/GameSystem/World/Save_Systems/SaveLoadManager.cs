/*
 * Wraps GameLoader's load and save in callback form. Loading runs LoadAllAsync as a coroutine;
 * saving waits until SaveRunning clears before calling back.
 */
using System.Collections;
using UnityEngine;

public class SaveLoadManager : SingletonMB<SaveLoadManager>
{
    public void LoadSave(bool dontSavePosition, System.Action callback)
    {
        StartCoroutine(Coroutine_LoadSave(callback));
    }


    IEnumerator Coroutine_LoadSave(System.Action callback)
    {
        yield return GameLoader.LoadAllAsync();

        // When loading does not complete, the callback is never called.
        if (GameLoader.LoadingComplete)
        {
            callback?.Invoke();
        }
    }

    public void Save(bool dontSavePosition, System.Action callback)
    {
        GameLoader.SaveGame(dontSavePosition, false);
        this.InvokeDelayed(new WaitUntil(() => { return !GameLoader.SaveRunning; }), () => { callback?.Invoke(); });
    }
}
