/*
 * Exposes this object's world-space position for reading and setting.
 */
using UnityEngine;

public class ExposeGlobalPosition : MonoBehaviour
{
    public Vector3 globalPosition => transform.position;

    public void SetPosition(Vector3 newPos)
    {
        transform.position = newPos;
    }
}
