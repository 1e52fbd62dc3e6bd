/*
 * Deactivates its own GameObject when a scene whose name is in sceneNames finishes loading. It
 * invokes onDisable first.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class DisableOnSceneLoad : MonoBehaviour
{
    public string[] sceneNames;
    private AudioManagerCommands audiocmd;
    public UnityEvent onDisable;
    
    private void OnEnable()
    {

        // Subscribed only while enabled. Deactivating the object runs OnDisable, which
        // unsubscribes, so this fires at most once until re-enabled.
        SceneManager.sceneLoaded += disableOnSceneLoad;
    }


    private void OnDisable()
    {
        SceneManager.sceneLoaded -= disableOnSceneLoad;
    }

    void disableOnSceneLoad(Scene scene, LoadSceneMode mode){
        if(SceneCheck(scene.name))
        {
            onDisable?.Invoke();
            this.gameObject.SetActive(false);
        }
        
    }

    //Checks scene names and returns bool
    private bool SceneCheck(string currentScene)
    {
        // Names must match exactly. An empty array never matches.
        for (int i = 0; i < sceneNames.Length; i++)
        {
            if (sceneNames[i] == currentScene)
            {
                return true;
            }
        }
        return false;
    }
}
