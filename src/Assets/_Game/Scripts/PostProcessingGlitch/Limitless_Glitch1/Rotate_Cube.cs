/*
 * Rotates its object by speed degrees every frame, so the spin follows frame rate.
 */
using UnityEngine;

public class Rotate_Cube : MonoBehaviour
{
    public Vector3 speed;
    void Update()
    {
        transform.Rotate(speed);
    }
}
