/*
 * Fades to the scene named in SceneName through the SceneFader singleton.
 */
using UnityEngine;

public class DebugLoadScene : MonoBehaviour {
    public string SceneName;
    
    public void LoadScene() {
        SingletonMB<SceneFader>.Instance.FadeToScene(SceneName);
    }
}
