/*
 * Sets one axis of localScale and keeps the other two, or resets the whole scale to one. Example:
 * SetScaleX(-1) on (2,3,1) gives (-1,3,1), which mirrors the object horizontally.
 */
using UnityEngine;

public class ResetScale : MonoBehaviour
{
    public void SetScaleX(float x)
    {
        transform.localScale = new Vector3(x, transform.localScale.y, transform.localScale.z);
    }

    public void SetScaleY(float y)
    {
        transform.localScale = new Vector3(transform.localScale.x, y, transform.localScale.z);
    }

    public void SetScaleZ(float z)
    {
        transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, z);
    }

    public void SetScaleToOne()
	{
        transform.localScale = Vector3.one;
	}
}
