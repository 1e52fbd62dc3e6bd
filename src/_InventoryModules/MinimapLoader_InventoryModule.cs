/*
 * Shows one of several already placed map objects rather than instantiating one. The prefab comes
 * from the loaded night config, or from FallbackPrefab when there is none. The LoadMapData entry
 * with the same name is activated on enable and deactivated on disable.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MinimapLoader_InventoryModule : SingletonMB<MinimapLoader>
{
    [SerializeField] GameObject FallbackPrefab;
    GameObject PrefabToLoad { get => LocationManager.LoadedNightConfig?.mapToLoad ?? FallbackPrefab ?? null; }
    GameObject LoadedMap;
    [SerializeField] List<GameObject> LoadMapData;

    private void ClearMap()
    {
        if(LoadedMap)
        {
            LoadedMap.SetActive(false);
            LoadedMap = null;
        }
    }

    private void LoadMap()
    {
        if(PrefabToLoad)
        {
            ClearMap();
            // First throws when no entry's name matches the prefab's name.
            LoadedMap = LoadMapData.First(map => PrefabToLoad.name == map.name);
            LoadedMap.SetActive(true);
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
