/*
 * Lets UnityEvents destroy this GameObject, either at once or after a number of seconds.
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour
{
    public void DestroyThis()
    {
        UnityEngineExtensions.Destroy(gameObject);
    }

    public void DestroyThis(float seconds)
    {
        UnityEngineExtensions.Destroy(gameObject, seconds);
    }
}
