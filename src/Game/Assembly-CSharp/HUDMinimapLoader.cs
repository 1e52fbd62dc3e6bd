/*
 * Spawns a minimap prefab under this object once a night config is loaded. It picks the first
 * serialized prefix/prefab pair whose prefix starts the config's prefix data. Loading waits from
 * OnEnable until the LocationManager singleton and its loaded config exist, and it is skipped if a
 * HUDMinimap already exists. AddPrefix copies the array into a list, appends a pair with no prefab
 * for an unseen prefix, and writes the array back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HUDMinimapLoader : MonoBehaviour
{
    [SerializeField]
    private PrefixMapPrefabPair[]? MapPrefabPairs = Array.Empty<PrefixMapPrefabPair>();

    private void OnEnable()
    {
        if(MapPrefabPairs is null)
        {
            Log.Error("MapPrefabPairs not initialized");
        }

        for (var i = 0; i < MapPrefabPairs.Length; i++)
        {
            
        }


        this.InvokeDelayed(new WaitUntil(() => SingletonMB<LocationManager>.Instance && LocationManager.LoadedNightConfig), () => 
        {
            if (!SingletonMB<HUDMinimap>.Instance)
            {
                PrefixMapPrefabPair pair = MapPrefabPairs!.Where(pair => LocationManager.LoadedNightConfig.prefixData.StartsWith(pair.prefix)).FirstOrDefault();

                // When nothing matches, FirstOrDefault yields a default struct with a null prefix,
                // so this check means "no match" and nothing is instantiated.
                if (pair.prefix != null && LocationManager.LoadedNightConfig.prefixData.StartsWith(pair.prefix))
                {
                    Instantiate(pair.prefab, transform);
                }
            }
        });
    }

    public void AddPrefix(NightInfoDataScript dataScript)
    {
        if (dataScript == null) return;

        List<PrefixMapPrefabPair> mapPrefabPairs;

        if (MapPrefabPairs != null)
        {
            mapPrefabPairs = new List<PrefixMapPrefabPair>(MapPrefabPairs);
        }
        else
        {
            mapPrefabPairs = new List<PrefixMapPrefabPair>();
        }

        var existingPair = mapPrefabPairs.Where(pair => pair.prefix == dataScript.prefixData).FirstOrDefault();

        // The default pair from an empty or unmatched list has a null prefix, so the new prefix is
        // added. An equal prefix is a duplicate and is only logged, though the array is still
        // rebuilt.
        if (existingPair.prefix != dataScript.prefixData)
        {
            mapPrefabPairs.Add(new PrefixMapPrefabPair(dataScript.prefixData));
        }
        else
        {
            Log.Warning("Prefix already existed in the list. Execution aborted.");
        }

        MapPrefabPairs = mapPrefabPairs.ToArray();
    }

    [Serializable]
    private struct PrefixMapPrefabPair
    {
        public string? prefix;
        public GameObject? prefab;

        public PrefixMapPrefabPair(string prefix)
        {
            this.prefix = prefix;
            prefab = null;
        }
    }
}
