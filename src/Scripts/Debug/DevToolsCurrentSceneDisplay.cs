/*
 * Shows the name of each newly loaded scene in a text label that survives scene loads, and turns
 * itself off outside debug builds.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class DevToolsCurrentSceneDisplay : MonoBehaviour
{

    private TMP_Text sceneText;

    private void Awake()
    {
        sceneText = GetComponent<TMP_Text>();
        // The parent is kept, not just this object, so the whole overlay survives scene changes.
        DontDestroyOnLoad(transform.parent);
    }

    private void Start()
    {
        if(!Debug.isDebugBuild)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnEnable()
    {
        SceneManager.sceneLoaded += UpdateSceneText;
    }

    private void UpdateSceneText(Scene scene, LoadSceneMode mode)
    {
        sceneText.text = scene.name;
    }

    private void OnDisable()
    {
        SceneManager.sceneLoaded -= UpdateSceneText;
    }

}
