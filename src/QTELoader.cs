/*
 * Loads and unloads the "QTEButton" asset through PrefabCollectionScript. When callAutomatically
 * is set, Start loads it and OnDestroy unloads it, so the two calls stay paired for this
 * component's lifetime.
 */
using UnityEngine;
public class QTELoader : MonoBehaviour
{
    public bool callAutomatically;

    private void Start()
    {
        if (callAutomatically)
        {
            LoadQTE();
        }
    }

    private void OnDestroy()
    {
        if (callAutomatically)
        {
            UnloadQTE();
        }
    }

    public void LoadQTE()
    {
        SingletonSO<PrefabCollectionScript>.Instance.LoadAsset("QTEButton");
    }

    public void UnloadQTE()
    {
        SingletonSO<PrefabCollectionScript>.Instance.UnloadAsset("QTEButton");
    }
}
