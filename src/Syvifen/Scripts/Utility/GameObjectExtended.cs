/*
 * Exposes destroying its own GameObject as a public method by passing it to
 * UnityEngineExtensions.Destroy.
 */
using UnityEngine;

public class GameObjectExtended : MonoBehaviour
{
    public void Destroy()
    {
        UnityEngineExtensions.Destroy(gameObject);
    }
}
