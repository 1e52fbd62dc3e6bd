/*
 * Faces the object left or right by the sign of its x scale. LookLeft and LookRight reset y and z
 * to 1, while SetScaleX keeps them.
 */
using UnityEngine;

public class TransformHelper : MonoBehaviour
{
    public void LookLeft()
    {
        transform.localScale = new Vector3(-1, 1, 1);
    }

    public void LookRight()
    {
        transform.localScale = new Vector3(1, 1, 1);
    }

    public void SetScaleX(float x)
    {
        transform.localScale = new Vector3(x, transform.localScale.y, transform.localScale.z);
    }
}
