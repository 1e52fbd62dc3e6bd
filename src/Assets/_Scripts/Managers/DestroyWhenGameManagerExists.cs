/*
 * At Start, destroys the whole object when a GameManager instance exists. Otherwise it removes
 * only this component and keeps the object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DestroyWhenGameManagerExists : MonoBehaviour
{
    [SerializeField]
    private bool DestroySelfAfter;

    void Start()
    {
        if (SingletonMB<GameManager>.Instance)
        {
            Destroy(this.gameObject);
        }
        else {
            Destroy(this);
        }
    }
}
