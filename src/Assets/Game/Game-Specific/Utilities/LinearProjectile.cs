/*
 * Moves a transform in a straight line from start to end over duration seconds each time the
 * component is enabled, then fires OnEndReached.
 */
using UnityEngine;
using UnityEngine.Events;

public class LinearProjectile : MonoBehaviour
{
    [SerializeField]
    private Transform projectile;
    [SerializeField]
    private Vector2 start, end;
    [SerializeField]
    private float duration = 1f;
    private float lerpScale = 1f;

    [SerializeField]
    private UnityEvent OnEndReached;

    private bool isSimulating;
    private float lerpValue;

    [SerializeField]
    private float DEBUG_SPHERE_RADIUS = .1f;

    public void InitializeCenter() { start = projectile.position; }

    private void Simulate()
    {
        isSimulating = true;
        lerpValue = 0;
        // Progress rises by 1/duration per second; duration 2 gives 0.5, so the end is reached
        // after 2 seconds.
        lerpScale = 1f / duration;
        projectile.position = start;
    }

    private void OnEnable()
    {
        Simulate();
    }

    private void Update()
    {
        if (isSimulating)
        {
            // Each frame's step is capped at 1; with duration 0 the scale is infinite, so the
            // first frame lands on 1 and the second passes it and ends.
            lerpValue += Mathf.Min(Time.deltaTime * lerpScale, 1f);
            projectile.position = Vector3.Lerp(start, end, lerpValue);
            if (lerpValue > 1f)
            {
                isSimulating = false;
                OnEndReached?.Invoke();
            }
        }
    }

    private float easeOutCirc(float x)
    {
        return Mathf.Sqrt(1 - Mathf.Pow(x - 1, 2));
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(start, DEBUG_SPHERE_RADIUS);
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(end, DEBUG_SPHERE_RADIUS);
        Gizmos.color = Color.blue;
        Gizmos.DrawLine(start, end);
    }
}
