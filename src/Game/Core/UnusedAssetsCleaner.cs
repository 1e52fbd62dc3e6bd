/*
 * While enabled, this listens for every scene load and starts a coroutine that waits for
 * Resources.UnloadUnusedAssets to finish.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UnusedAssetsCleaner : SingletonMB<UnusedAssetsCleaner>
{
    private void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode loadMode)
    {
        StartCoroutine(CleanUnusedAssets());
    }

    // Start the coroutine when the scene is loaded
    private IEnumerator CleanUnusedAssets()
    {
        AsyncOperation asyncOperation = Resources.UnloadUnusedAssets();
        yield return asyncOperation;
    }

    private void OnDisable()
    {
        // This unsubscribe pairs with the OnEnable subscription, so a disabled cleaner stops
        // reacting to scene loads.
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }
}
