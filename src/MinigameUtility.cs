using UnityEngine;
using FNAF.Minigames;
using ZALRIVAN;

public class MinigameUtility : MonoBehaviour
{
    public void QueueCinematicAfter(string cinematicScene)
    {
        BaseMinigame.QueuedCinematics = cinematicScene;
    }

    public void OverrideNextRoom(string nextRoom)
    {
        BaseMinigame.OverrideRoom = nextRoom;
    }

    public void SetPreviousRoom(string Room)
    {
        BaseMinigame.previousRoom = Room;
    }
    
    public void SetPreviousRoomFromCurrent()
    {
        Debug.LogError("setting previous room to: " + SingletonMB<LocationManager>.Instance.GetCurrentRoomScene());
        BaseMinigame.previousRoom = SingletonMB<LocationManager>.Instance.GetCurrentRoomScene();
    }
}
