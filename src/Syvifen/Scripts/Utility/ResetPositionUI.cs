/*
 * Moves this object to origin's position plus offset, or to zero plus offset when no origin is
 * set. isLocal chooses between local and world coordinates. In local mode, origin.localPosition is
 * copied as-is, so the two positions line up only when both objects share a parent.
 */
using UnityEngine;

public class ResetPositionUI : MonoBehaviour
{
    public RectTransform origin;
    public Vector3 offset;
    
    public bool isLocal;
    public void DoResetPosition()
    {
        if (isLocal)
        {
            if (origin)
                transform.localPosition = origin.localPosition;
            else
                transform.localPosition = Vector3.zero;

            transform.localPosition += offset;

        }
        else
        {
            if (origin)
                transform.position = origin.position;
            else
                transform.position = Vector3.zero;

            transform.position += offset;

        }
    }

    /// <summary>
    /// Works in world space whatever isLocal says.
    /// </summary>
    public void ResetPositionZGlobal()
    {
        Vector3 temp = transform.position;
        temp.z = 0;
        transform.position = temp;
    }
}
