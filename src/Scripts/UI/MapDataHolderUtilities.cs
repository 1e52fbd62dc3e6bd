/*
 * Finds the scene's MapDataHolder on Start. When ReplaceMapData is called, it copies the six
 * location assignments from its own data into the holder's existing data object; the Lvl field is
 * not copied.
 */
using UnityEngine;

public class MapDataHolderUtilities : MonoBehaviour
{
    private MapDataHolder dataHolder;
    public MapSelectorData.MapData_1 data;

    private void Start()
    {
        dataHolder = FindObjectOfType<MapDataHolder>();
    }

    public void ReplaceMapData()
    {
        dataHolder.data.PizzeriaScene = data.PizzeriaScene;
        dataHolder.data.SchoolScene = data.SchoolScene;
        dataHolder.data.HouseScene = data.HouseScene;
        dataHolder.data.ClosedMillScene = data.ClosedMillScene;
        dataHolder.data.LibraryScene = data.LibraryScene;
        dataHolder.data.TownSquareScene = data.TownSquareScene;
    }
}
