/*
 * Holds one map's location-to-night assignments in the scene. Each getter returns one location's
 * night config, or null when no data is set. MapSelectorModule reads from it, and
 * MapDataHolderUtilities can overwrite it.
 */
using UnityEngine;

public class MapDataHolder : MonoBehaviour
{
    public MapSelectorData.MapData_1 data;

    public NightInfoDataScript GetPizzeriaScene()
    {
        return data?.PizzeriaScene;
    }

    public NightInfoDataScript GetSchoolScene()
    {
        return data?.SchoolScene;
    }

    public NightInfoDataScript GetClosedMill()
    {
        return data?.ClosedMillScene;
    }

    public NightInfoDataScript GetHouseScene()
    {
        return data?.HouseScene;
    }

    public NightInfoDataScript GetLibraryScene()
    {
        return data?.LibraryScene;
    }

    public NightInfoDataScript GetTownSquareScene()
    {
        return data?.TownSquareScene;
    }
}
