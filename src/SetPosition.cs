/*
 * Moves this object to newPosition, relative to its parent when isLocal is set and in world space
 * otherwise.
 */
using UnityEngine;

public class SetPosition : MonoBehaviour
{
    [SerializeField] Vector3 newPosition = Vector3.zero;
    [SerializeField] private bool isLocal;

    public void DoSetPosition()
    {
        if (isLocal)
        {
            transform.localPosition = newPosition;
        }
        else
        {
            transform.position = newPosition;
        }
    }
}
