/*
 * Holds a door's connection index and connected room name for other components to read.
 */
using UnityEngine;

public class DoorData : MonoBehaviour
{
    public int ConnectionIndex;
    public string ConnectedRoom;
}
