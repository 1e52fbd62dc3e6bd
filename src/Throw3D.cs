/*
 * Sets the rigidbody's velocity to Force each time the component is enabled; SetForce changes the
 * value the next enable uses.
 */
using UnityEngine;

public class Throw3D : MonoBehaviour
{
    [SerializeField] Rigidbody RB;
    [SerializeField] Vector3 Force;

    public void SetForce(Vector3 newFOrce)
    {
        Force = newFOrce;
    }

    void OnEnable()
    {
        RB.velocity = Force;
    }
}
