/*
 * Scene-loading hooks for the inspector: every overload passes a scene name to
 * SceneFader.LoadScene. LoadScenePrefab only instantiates the given prefab.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GotoScene : MonoBehaviour
{
    public void LoadScene(string sceneName)
    {
        SceneFader.LoadScene(sceneName);
    }

    public void LoadScene(Scene scene)
    {
        LoadScene(scene.name);
    }

    public void LoadSceneCurrent()
    {
        // Reloads the scene that owns this GameObject, not necessarily the active scene.
        LoadScene(gameObject.scene.name);
    }

	public void LoadScenePrefab(GameObject scenePrefab)
	{
		Instantiate(scenePrefab);
	}
}
