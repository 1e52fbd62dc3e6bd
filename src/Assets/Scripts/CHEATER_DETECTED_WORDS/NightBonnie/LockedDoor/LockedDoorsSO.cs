/*
 * A per-night asset that lists locked doorways as unordered pairs of room names. It answers
 * whether a pair of rooms is blocked and which rooms a given room cannot reach. Instances are
 * loaded from Resources by night number and cached in a static dictionary shared by all instances.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "Map", menuName = "Scriptable Objects/Map")]
public class LockedDoorsSO : ScriptableObject
{
    protected static Dictionary<int, LockedDoorsSO> lockedDoorsSOs = new Dictionary<int, LockedDoorsSO>();

    [System.Serializable]
    protected class Doorway : System.IEquatable<Doorway>
    {
        [SerializeField]
        protected string roomA;

        [SerializeField]
        protected string roomB;

        public Doorway(string roomA, string roomB)
        {
            this.roomA = roomA;
            this.roomB = roomB;
        }

        /// <summary>
        /// Equality ignores order, so ("Hall", "Office") matches ("Office", "Hall").
        /// </summary>
        public bool Equals(Doorway other)
        {
            return roomA == other.roomA && roomB == other.roomB ||
                    roomA == other.roomB && roomB == other.roomA;
        }

        public string GetOtherRoom(string room)
        {
            if (roomA == room)
                return roomB;
            else if (roomB == room)
                return roomA;
            // Null means the room is on neither side of this doorway. GetLockedRooms filters these
            // out.
            return null;
        }
    }

    [SerializeField]
    protected List<Doorway> lockedDoors;

    /// <summary>
    /// Builds a temporary Doorway only to use the order-free Equals against each entry.
    /// </summary>
    public bool IsDoorLocked(string roomA, string roomB) => lockedDoors.Any(doorway => doorway.Equals(new Doorway(roomA, roomB)));

    public IEnumerable<string> GetLockedRooms(string room) => lockedDoors.Select(d => d.GetOtherRoom(room)).Where(s => s != null);

    public static LockedDoorsSO GetInstance(int night)
    {
        LockedDoorsSO result;
        // The `!result` check also catches a cached asset that Unity has destroyed, or a cached
        // null from an earlier failed load, so both cases trigger a reload.
        if (!lockedDoorsSOs.TryGetValue(night, out result) || !result)
            return lockedDoorsSOs[night] = Resources.Load<LockedDoorsSO>($"AI_Data/LockedDoors/FreddyNight{night}");
        return result;
    }
}
