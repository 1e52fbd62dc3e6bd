/*
 * Moves this object to the given world-space position.
 */
using UnityEngine;

public class SetGlobalPosition : MonoBehaviour
{
    public void _SetGlobalPosition(Vector3 targetPosition)
    {
        transform.position = targetPosition;
    }
}
