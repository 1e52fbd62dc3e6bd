/*
 * Location configuration asset bundling names, a room scene directory path, four default patrol
 * paths and the pathfinding data for one location.
 */
using ZALRIVAN;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(menuName = "Scriptable Objects/Location Configuration", fileName = "LocationConfigScript")]
public class LocationConfigScript : ScriptableObject
{
    public string locationName;
    public string locationMap;
    public string locationMapShort;
    public string roomSceneDirectoryPath;

    /// <summary>
    /// Values saved under the name defaultAIPatrolPath still load into this field.
    /// </summary>
    [FormerlySerializedAs("defaultAIPatrolPath")] public PatrolPath DefaultBonniePatrolPath;
    public PatrolPath DefaultChicaPatrolPath;
    public PatrolPath DefaultPurplePatrolPath;
    public PatrolPath DefaultNPCPatrolPath;

    public MapPathfinderDataScript pathfindingData;
}
