/*
 * Destroys this GameObject when a SceneFader scene load happens while the current scene is
 * "ScreenTitle", and unhooks the callback on disable and destroy.
 */
using UnityEngine;

public class TitleScreenStopHandler : MonoBehaviour
{
    private void OnEnable()
    {
        SceneFader.onSceneLoad += StopSFX;
    }

    private void OnDisable()
    {
        SceneFader.onSceneLoad -= StopSFX;
    }

    private void OnDestroy()
    {
        SceneFader.onSceneLoad -= StopSFX;
    }

    public void StopSFX()
    {
        if(SceneFader.CurrentSceneName == "ScreenTitle")
        {
            Destroy(this.gameObject);
        }
    }
}
