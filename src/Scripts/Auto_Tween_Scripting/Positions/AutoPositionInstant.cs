/*
 * Moves a given Transform to this object's world position in one step.
 */
using System.Xml.Schema;
using UnityEngine;

public class AutoPositionInstant : MonoBehaviour
{
    public void TeleportHere(Transform target)
    {
        target.position = transform.position;
    }
}
