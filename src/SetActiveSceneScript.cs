/*
 * On Start, makes the scene that holds this object the active scene, then raises
 * activeSceneSetted.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class SetActiveSceneScript : MonoBehaviour
{
    public UnityEvent activeSceneSetted;

    void Start()
    {
        SceneManager.SetActiveScene(gameObject.scene);
        activeSceneSetted?.Invoke();
    }
}
