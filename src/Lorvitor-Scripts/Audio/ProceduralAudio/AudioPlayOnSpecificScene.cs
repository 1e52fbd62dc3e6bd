/*
 * Starts the assigned MixedAudioPlayer looping whenever a scene whose name is in _sceneList loads,
 * and calls its SlowDestroyActiveSoundFadeProperties for any other scene. The sceneLoaded handler
 * is attached in OnEnable and removed in OnDisable, so a disabled object reacts to no loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AudioPlayOnSpecificScene : MonoBehaviour
{
    [SerializeField] private string[] _sceneList;
    [SerializeField] private MixedAudioPlayer _clipToPlay;

    private void OnEnable()
    {
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
    }

    private void OnDisable()
    {
        SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
    }

    private void SceneManager_sceneLoaded(Scene scene, LoadSceneMode sceneMode)
    {
        if(!_clipToPlay)
            return;

        var value = CheckScene(scene.name);

        if(value)
        {
            _clipToPlay.PlayLoop();
        }
        else
        {
            _clipToPlay.SlowDestroyActiveSoundFadeProperties();
        }
    }

    /// <summary>
    /// The name must match exactly, case included; a null list counts as no match, which sends
    /// every load to the else branch.
    /// </summary>
    private bool CheckScene(string _currentSceneName)
    {
        if(_sceneList == null)
            return false;

        foreach(var clip in _sceneList)
        {
            if(clip == _currentSceneName) return true;
        }

        return false;
    }
}
