/*
 * Instantiates the configured map prefab as a child at this object's position on each enable and
 * destroys it on disable, so every enable gets a fresh copy; an unset prefab logs an error
 * instead.
 */
using UnityEngine;

public class MinimapLoader : SingletonMB<MinimapLoader>
{
    [SerializeField] GameObject PrefabToLoad;
    GameObject LoadedMap;

    private void ClearMap()
    {
        if(LoadedMap)
        {
            Destroy(LoadedMap);
        }
    }

    private void LoadMap()
    {
        if(PrefabToLoad)
        {
            ClearMap();
            LoadedMap = Instantiate(PrefabToLoad, transform.position, Quaternion.identity, transform);
        }
        else
        {
            Log.Error("PrefabToLoad is empty. Please check level editor.");
        }
    }

    private void OnEnable()
    {
        LoadMap();
    }

    private void OnDisable()
    {
        ClearMap();
    }

}
