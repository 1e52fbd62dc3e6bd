using UnityEngine;
using UnityEngine.SceneManagement;

// manager object for setting info on door bonnie is using when she walks into a door, for system check to remove this kind of behavior on non-doors
public class DoorPersistenceManager : SingletonMB<DoorPersistenceManager>
{
    public string CurrentDoorInUseIdentifier = "";
    public DoorInUseInfo bonnieDoorInfo;
    public bool HasEnteredDoor;

    public bool IsBonnieUsingDoor()
    {
        // Unity's implicit bool check returns false when no controller instance exists, so
        // IsAtDoor is never read on null.
        return SingletonMB<BonnieController>.Instance && SingletonMB<BonnieController>.Instance.IsAtDoor;
    }

    public void Reset()
    {
        HasEnteredDoor = false;
    }

    public bool IsOswaldAndBonnieInSameRoom()
    {
        if (SpringBonnie.CurrentRoom == Oswald.CurrentRoom)
        { 
            return true;
        }
        return false;
    }

    /// <summary>
    /// True only while Bonnie is at a door, the active scene name contains her next room, and the
    /// door name contains her current room. Both are substring matches.
    /// </summary>
    public bool IsBonnieWarpExit(InteractableDoor door)
    {
        string doorName = door.name;
        if (IsBonnieUsingDoor()) // only call this when bonnie is using the door obviously
        {
            if (SceneManager.GetActiveScene().name.Contains(SingletonMB<BonnieController>.Instance.m_nextRoom) && doorName.Contains(SpringBonnie.CurrentRoom))
            {
                return true;
            }
        }
        return false;
    }
}
