/*
 * Holds two door flags, DontCloseDoor and DontOpenDoor, for other components to read.
 */
using UnityEngine;

public class AIDoorTag : MonoBehaviour
{
    public bool DontCloseDoor;
    public bool DontOpenDoor;

    void Start()
    {
        
    }
}
