/*
 * Holds the references used to place a door and, on Awake, raises its entrance and exit points to
 * y = 0 if either sits below it.
 */
using UnityEngine;

public class DoorPositioner : MonoBehaviour
{
    public DoorTypeSettings Settings;
    public InteractableDoor door;
    public GameObject entrancePoint;
    public GameObject exitPoint;

    public GameObject getSprite()
    {
        return door.GetCustomAnimator.gameObject;
    }

    /// <summary>
    /// Returns the first object tagged Room that has a Room component, or null when none has one,
    /// in the order FindGameObjectsWithTag returns them.
    /// </summary>
    public Room getRoom() {
        var rooms = GameObject.FindGameObjectsWithTag("Room");
        Room room = null;
        foreach(var item in rooms) {
            room = item.GetComponent<Room>();
            if (room != null) {
                return room;
            }
        }

        return room;
    }

    public void Awake() {

        // Without an entrance point nothing is adjusted; when it is set, the exit point must be
        // set too.
        if (entrancePoint == null) {
            return;
        }
        // Only y changes: (3, -0.5, 2) becomes (3, 0, 2).
        if (entrancePoint.transform.position.y < 0) {
            entrancePoint.transform.position = new Vector3(entrancePoint.transform.position.x, 0, entrancePoint.transform.position.z);
        }

        if (exitPoint.transform.position.y < 0) {
            exitPoint.transform.position = new Vector3(exitPoint.transform.position.x, 0, exitPoint.transform.position.z);
        }
    }



}
