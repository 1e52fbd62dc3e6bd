/*
 * Reveals minimap rooms and vents from the current save on each enable. A room object is switched
 * on when the save marks that name as explored. Vent objects are switched on only while the
 * visible room is a past one and the vent's condition string is among the save's interacted
 * objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class MinimapExploration : MonoBehaviour
{
    [SerializeField] private List<GameObject> rooms;
    [SerializeField] private List<MinimapVent> vents;

    [System.Serializable] private class MinimapVent
    {
        public string condition;
        public List<GameObject> gameObjects;

        public void CheckFulfilled()
        {
            if (GameSave.Current.InteractedObjects.Contains(condition))
            {
                gameObjects.ForEach(x => x.SetActive(true));
            }
        }
    }

    private void OnEnable()
    {
        UpdateExploredRooms();
        UpdateExploredVents();
    }

    private void UpdateExploredRooms()
    {
        foreach (GameObject room in rooms)
        {
            if (GameSave.Current.GetExploredRoom(room.name))
            {
                room.SetActive(true);
            }
        }
    }

    private void UpdateExploredVents()
    {
        if (SingletonMB<LocationManager>.Instance.VisibleRoom.name.Contains("Past"))
        {
            foreach (MinimapVent vent in vents)
            {
                vent.CheckFulfilled();
            }
        }
        else
        {
            foreach (MinimapVent vent in vents)
            {
                // Outside past rooms, every vent object is hidden, including ones whose condition
                // is met.
                vent.gameObjects.ForEach(x => x.SetActive(false));
            }
        }
    }

}
