/*
 * Holds scene-change helpers for UnityEvents. Both Return methods do nothing in test mode, and
 * room scenes are looked up through LocationManager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneTriggerUtility : MonoBehaviour
{
    /// <summary>
    /// These set SceneFader's static load mode, which applies to every load that follows, not just
    /// one from this object.
    /// </summary>
    public static void SetLoadSceneSingle()
    {
        SceneFader.LoadSceneMode = LoadSceneMode.Single;
    }

    public static void SetLoadSceneAdditive()
    {
        SceneFader.LoadSceneMode = LoadSceneMode.Additive;
    }

    public void FadeToScene(string scene)
    {
        SingletonMB<SceneFader>.Instance.FadeToScene(scene);
    }

    public void ReturnToCurrentRoom()
    {
        if (GameManager.IsTestMode)
        {
            return;
        }

        SingletonMB<SceneFader>.Instance.FadeToScene(SingletonMB<LocationManager>.Instance.GetCurrentRoomScene());
    }

    public void ReturnToRoom(string room)
    {
        if (GameManager.IsTestMode)
        {
            return;
        }

        SingletonMB<SceneFader>.Instance.FadeToScene(SingletonMB<LocationManager>.Instance.GetRoomScene(room));
    }
}
