/*
 * Moves this object to origin's world position, or to the world origin if none is set, and then
 * adds offset. Example: origin at (1,2,3) with offset (0,1,0) gives (1,3,3). The private Copy
 * methods fill offset from a target's world or local position.
 */
using UnityEngine;

public class ResetPosition : MonoBehaviour
{
    public Transform origin;
    public Vector3 offset;

    public void DoResetPosition()
    {
        if(origin)
            transform.position = origin.position;
        else
            transform.position = Vector3.zero;

        transform.position += offset;    
    }

    /// <summary>
    /// Clears only the world z coordinate and keeps x and y.
    /// </summary>
    public void ResetPositionZGlobal()
	{
        Vector3 temp = transform.position;
        temp.z = 0;
        transform.position = temp;
    }

    private void CopyAsoffsetGlobal(Transform target)
    {
        offset = target.position;
    }
    private void CopyAsoffsetLocal(Transform target)
    {
        offset = target.localPosition;
    }
}
