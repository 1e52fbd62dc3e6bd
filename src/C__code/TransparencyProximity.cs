/*
 * Fades this sprite as the player nears it along x, and draws two vertical gizmo lines marking the
 * radius on each side.
 */
using UnityEngine;

public class TransparencyProximity : MonoBehaviour
{
    public float radius;
    public float minAlpha = 0.1f;

    private void Update()
    {
        if (AdventurePC.Instance)
        {
            var distance = Mathf.Abs(AdventurePC.Instance.Position.x - transform.position.x);

            if (distance < radius)
            {
                var c = GetComponent<SpriteRenderer>().color;
                // Alpha grows linearly with x distance and never drops below minAlpha. Example:
                // with radius 4, a distance of 1 gives 0.25, while a distance of 0.2 gives 0.05,
                // which is raised to a minAlpha of 0.1.
                c.a = Mathf.Max(distance / radius, minAlpha);
                GetComponent<SpriteRenderer>().color = c;
            }
            else
            {
                var c = GetComponent<SpriteRenderer>().color;
                c.a = 1f;
                GetComponent<SpriteRenderer>().color = c;
            }
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.magenta;
        
        Gizmos.DrawLine(transform.position + (radius * Vector3.left) + (Vector3.up * 2), transform.position + (radius * Vector3.left) + (2 * Vector3.down));
        Gizmos.DrawLine(transform.position + (radius * Vector3.right) + (Vector3.up * 2), transform.position + (radius * Vector3.right) + (Vector3.down * 2));
    }
}
