/*
 * Pushes the floor body upward: its velocity starts at startSpeed and gains incrementalSpeed ×
 * externalSpeed per second, so externalSpeed scales the acceleration.
 */
using UnityEngine;

public class MovingFloor : MonoBehaviour
{
    [SerializeField] Rigidbody2D body;

    [SerializeField] float startSpeed = 0.10f;
    [SerializeField] float incrementalSpeed = 0.02f;
    [SerializeField] public float externalSpeed = 1;

    public void ResetVelocity()
    {
        body.velocity = Vector2.up * startSpeed;
    }

    public void Start()
    {
        ResetVelocity();
    }

    void Update()
    {
        body.velocity += Vector2.up * incrementalSpeed * externalSpeed * Time.deltaTime;



    }
}
