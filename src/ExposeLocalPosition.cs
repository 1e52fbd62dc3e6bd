/*
 * Like the world-space version, but reads and writes the position relative to the parent.
 */
using UnityEngine;

public class ExposeLocalPosition : MonoBehaviour
{
    public Vector3 localPosition => transform.localPosition;

    public void SetPosition(Vector3 newPos)
    {
        transform.localPosition = newPos;
    }
}
