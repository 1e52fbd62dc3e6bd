/*
 * Rolls the ball visually by adding rotation each frame, proportional to its horizontal velocity
 * and rotationPower.
 */
using UnityEngine;

public class BasketBall : MonoBehaviour
{
    [SerializeField] Rigidbody2D rb2d;
    [SerializeField] float rotationPower = 10;

    // Update is called once per frame
    void Update()
    {
        if (!rb2d)
            return;

        rb2d.rotation += rb2d.velocity.x * Time.deltaTime * rotationPower;
    }
}
