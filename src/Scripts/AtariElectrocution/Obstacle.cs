/*
 * Moves left each frame at the spawner-set speed; ReachedEnd has the spawner untrack and destroy
 * it.
 */
using UnityEngine;

public class Obstacle : MonoBehaviour
{
    public ObstacleSpawner spawner;
    public float speed;

    void Update()
    {
        transform.localPosition += Vector3.left * speed * Time.deltaTime;
    }

    public void ReachedEnd()
    {
        spawner.ObjectRemoved(gameObject);
    }
}
