/*
 * On enable, pushes each listed ball toward its first child with a force of moveForce times 10 and
 * spins it about the z axis; the gizmos draw those same push lines in green.
 */
using UnityEngine;

public class InitBallMovement : MonoBehaviour
{
    [SerializeField] GameObject[] balls;

    public float moveForce = 10f;
    public float angularVelocity;

    private void OnEnable()
    {
        foreach (GameObject g in balls)
        {
            Rigidbody ball = g.GetComponent<Rigidbody>();

            Vector3 initDirection = g.GetChild(0).transform.position - g.transform.position;
            ball.AddForce(initDirection * moveForce * 10);

            // Random.Range(0, 2) yields 0 or 1, so the factor is -1 or 1; the stored field itself
            // is flipped, so the sign carries over to later balls.
            angularVelocity *= Random.Range(0, 2) * 2 - 1;
            ball.angularVelocity = new Vector3(0, 0, angularVelocity);
        }
    }


    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        foreach (GameObject g in balls)
        {
            Gizmos.DrawLine(g.transform.position, g.GetChild(0).transform.position);
        }
    }
}
