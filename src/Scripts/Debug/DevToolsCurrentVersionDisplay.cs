/*
 * Writes the application version into a text label that persists across scene loads and is hidden
 * outside debug builds.
 */
using UnityEngine;
using TMPro;

public class DevToolsCurrentVersionDisplay : MonoBehaviour
{

    private TMP_Text sceneText;

    private void Awake()
    {
        sceneText = GetComponent<TMP_Text>();
        DontDestroyOnLoad(transform.parent);
    }

    private void Start()
    {
        if (!Debug.isDebugBuild)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnEnable()
    {
        sceneText.text = Application.version;
    }

}
