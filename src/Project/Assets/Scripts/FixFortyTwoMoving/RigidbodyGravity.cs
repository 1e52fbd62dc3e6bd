using UnityEngine;

public class RigidbodyGravity : MonoBehaviour
{
    [SerializeField] Rigidbody rb;
    [SerializeField] bool isLocalGravity = false; // Optional setting for directional gravity

    private void FixedUpdate()
    {
        // Calculate gravity direction based on localGravity setting
        Vector3 gravityForce = Vector3.down * 9.8f;
        
        if (isLocalGravity)
        {
            Vector3 gravityDirection = -transform.up;

            gravityForce = gravityDirection * 9.8f;
        }

        // Adds 9.8 units/s of speed per second. With local gravity it pulls along the object's own
        // down axis.
        rb.velocity += gravityForce * Time.fixedDeltaTime;
    }
}
