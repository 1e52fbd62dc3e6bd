/*
 * A singleton asset that maps each night config to a set of default location maps. On Awake it
 * builds the LUT dictionary from the serialized MapDatabase list, keyed by each entry's Lvl. The
 * static getters look up the entry for LocationManager.LoadedNightConfig and return that entry's
 * config for one location. They yield null when the instance, the table, the loaded config or a
 * matching entry is missing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Object Singleton/Map Selector Data")]
public class MapSelectorData : SingletonSO<MapSelectorData>
{
    [SerializeField] private SerializableList<MapData_1> MapDatabase;
    [SerializeField] private SerializableDictionary<NightInfoDataScript, MapData_0> LUT;

    void UpdateLUT()
    {
        // The table is rebuilt from scratch on each call. A null or empty list leaves it empty
        // rather than null.
        LUT = new();

        if (MapDatabase == null || MapDatabase.Count <= 0)
            return;

        foreach (var item in this.MapDatabase)
        {
            if (item.Lvl == null)
                continue;   // Invalid key

            // When two entries share a Lvl, TryAdd fails and the indexer overwrites the value, so
            // the later entry in the list wins.
            if (LUT.TryAdd(item.Lvl, item))
                continue;   // Success!

            LUT[item.Lvl] = item;
        }
    }


    /// <summary>
    /// UpdateLUT runs after the base singleton setup, so each Awake refreshes the table from
    /// MapDatabase.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        UpdateLUT();
    }


    static MapData_0 GetMapData()
    {
        // Every failure case returns null, so the getters below use ?. and return null for the
        // location as well.
        if (
            !Instance
            || Instance.LUT == null
            || LocationManager.LoadedNightConfig == null
            || !Instance.LUT.TryGetValue(LocationManager.LoadedNightConfig, out MapData_0 data)
        )
            return null;

        return data;
    }

    // Default levels
    //
    // These automatically set the default maps if the custom night's scene is empty:
    //      - Get the active data's entry for the correct map
    //      - return the entry's assigned NightInfoDataScript or NULL if it doesn't have one.
    //      - The assigned NightInfoScript will replace that location's map

    public static NightInfoDataScript GetPizzeriaScene()
    {
        return GetMapData()?.PizzeriaScene;
    }

    public static NightInfoDataScript GetSchoolScene()
    {
        return GetMapData()?.SchoolScene;
    }

    public static NightInfoDataScript GetClosedMill()
    {
        return GetMapData()?.ClosedMillScene;
    }

    public static NightInfoDataScript GetHouseScene()
    {
        return GetMapData()?.HouseScene;
    }

    public static NightInfoDataScript GetLibraryScene()
    {
        return GetMapData()?.LibraryScene;
    }

    public static NightInfoDataScript GetTownSquareScene()
    {
        return GetMapData()?.TownSquareScene;
    }


    [Serializable]
    public class MapData_0
    {
        public NightInfoDataScript PizzeriaScene;
        public NightInfoDataScript SchoolScene;
        public NightInfoDataScript HouseScene;
        public NightInfoDataScript ClosedMillScene;
        public NightInfoDataScript LibraryScene;
        public NightInfoDataScript TownSquareScene;

        /// <summary>
        /// Sets the field matching the location. Locations other than the six listed leave every
        /// field unchanged.
        /// </summary>
        protected void EDITOR_Set(ZALRIVAN.PlayableLocation location, NightInfoDataScript dat)
        {
            switch (location)
            {
                case ZALRIVAN.PlayableLocation.Pizzeria: this.PizzeriaScene = dat; break;
                case ZALRIVAN.PlayableLocation.School: this.SchoolScene = dat; break;
                case ZALRIVAN.PlayableLocation.OswaldsHouse: this.HouseScene = dat; break;
                case ZALRIVAN.PlayableLocation.ClosedMill: this.ClosedMillScene = dat; break;
                case ZALRIVAN.PlayableLocation.Library: this.LibraryScene = dat; break;
                case ZALRIVAN.PlayableLocation.TownSquare: this.TownSquareScene = dat; break;
            }
        }
    }

    [Serializable]
    public class MapData_1 : MapData_0
    {
        /// <summary>
        /// Lvl is the night config this entry applies to and serves as its LUT key. Entries with a
        /// null Lvl are skipped, and entries are stored under their base type.
        /// </summary>
        public NightInfoDataScript Lvl;
    }
}
