using TMPro;
using UnityEngine;

// adding on top of existing on MC from spring bonnie's behaviours for dev build info
public class DevToolsDebugInfo : MonoBehaviour
{
    private TMP_Text sceneText;

    private void Awake() 
    {
        sceneText = GetComponent<TMP_Text>();
        // Keeps the parent alive across scene loads, so this text must sit under a parent object.
        DontDestroyOnLoad(transform.parent); // persistent data display
    }

    private void Update()
    {
        // ?. leaves only the label prefix when no BonnieController instance is set.
        sceneText.text = "Bonnie Room: " + SingletonMB<BonnieController>.Instance?.CurrentRoom;
    }
}
