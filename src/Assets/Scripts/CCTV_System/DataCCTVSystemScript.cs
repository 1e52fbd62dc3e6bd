using System;
using UnityEngine;

[CreateAssetMenu(fileName = "CCTV System Data", menuName = "Scriptable Object Singleton/CCTV System Data")]
public class DataCCTVSystemScript : SingletonSO<DataCCTVSystemScript>
{
    /// <summary>
    /// Falls back to an empty string when no instance is loaded, so callers never get null here.
    /// </summary>
    public static string DefaultRoomToLoad => Instance?.defaultRoomSceneToLoad ?? string.Empty;

    [SerializeField] private string[] allowedRooms;
    [SerializeField] private string defaultRoomSceneToLoad = string.Empty;

    /// <summary>
    /// Get the next allowed room after the current room. Loops back to the first allowed room.
    /// </summary>
    public static bool TryGetNextRoom(string currentRoom, out string nextRoom)
    {
        nextRoom = string.Empty;
        if(!Instance) { return false; }
        if(Instance.allowedRooms == null || Instance.allowedRooms.Length == 0) { return false; }

        // Exact, case-sensitive match; a room not in allowedRooms returns false with an empty
        // nextRoom.
        int index = Array.IndexOf(Instance.allowedRooms, currentRoom);
        if(index < 0) { return false; }

        // Wraps past the end, e.g. with 3 rooms index 2 becomes (2 + 1 + 3) % 3 = 0.
        index = (index + 1 + Instance.allowedRooms.Length) % Instance.allowedRooms.Length;

        nextRoom = Instance.allowedRooms[index];
        return true;
    }

    /// <summary>
    /// Get the previous allowed room after the current room. Loops around to the last allowed room.
    /// </summary>
    public static bool TryGetPreviousRoom(string currentRoom, out string previousRoom)
    {
        previousRoom = string.Empty;
        if(!Instance) { return false; }
        if(Instance.allowedRooms == null || Instance.allowedRooms.Length == 0) { return false; }

        int index = Array.IndexOf(Instance.allowedRooms, currentRoom);
        if(index < 0) { return false; }

        // Adding Length keeps the left side non-negative, since C# % keeps the dividend's sign;
        // with 3 rooms index 0 becomes (0 - 1 + 3) % 3 = 2.
        index = (index - 1 + Instance.allowedRooms.Length) % Instance.allowedRooms.Length;

        previousRoom = Instance.allowedRooms[index];
        return true;
    }
}
