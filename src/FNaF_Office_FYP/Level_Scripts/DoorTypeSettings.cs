/*
 * Door layout asset of position offsets: entrance target points per compass side, sprite offsets
 * for east and west, mechanics offsets per side, and a wall offset.
 */
using UnityEngine;

[CreateAssetMenu(fileName ="DoorTypeSettings", menuName ="Scriptable Objects/DoorTypeSettings")]
public class DoorTypeSettings : ScriptableObject
{
    [System.Serializable] public struct EntranceOffset
    {
        public Vector3 West;
        public Vector3 East;
        public Vector3 North;
        public Vector3 South;
    }

    public EntranceOffset targetPointOffset;
    /// <summary>
    /// The east and west sprite defaults mirror each other in x.
    /// </summary>
    public Vector3 spriteOffsetEast = new Vector3(0.12f, 0.58f, 0f);
    public Vector3 spriteOffsetWest = new Vector3(-0.12f, 0.58f, 0f);
    public Vector3 mechanicsOffsetWest;
    public Vector3 mechanicsOffsetEast;
    public Vector3 mechanicsOffsetNorth;
    public Vector3 mechanicsOffsetSouth;
    public float wallOffset = 0.2f;
}
