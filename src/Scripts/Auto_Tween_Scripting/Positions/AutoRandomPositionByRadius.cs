/*
 * Sets a target's position to a random point in which each enabled axis gets an independent value
 * in [0, radius] and disabled axes get 0. The point replaces the position rather than offsetting
 * it. For example, radius 2 with only randomX set gives x in [0,2] and y = z = 0.
 */
using UnityEngine;

public class AutoRandomPositionByRadius : MonoBehaviour
{
    [SerializeField] float radius = 1f;
    [SerializeField] bool randomX;
    [SerializeField] bool randomY;
    [SerializeField] bool randomZ;
    [SerializeField] bool local;

    public void RandomizePosition(Transform target)
    {
        Vector3 dest = Vector3.zero;
        dest.x = randomX ? Random.Range(0f, 1f) * radius : 0;
        dest.y = randomY ? Random.Range(0f, 1f) * radius : 0;
        dest.z = randomZ ? Random.Range(0f, 1f) * radius : 0;
        // Local mode places the target relative to its parent, while world mode places it relative
        // to the scene origin.
        if (local)
        {
            target.localPosition = dest;
        }
        else
        {
            target.position = dest;
        }
            
    }
}
