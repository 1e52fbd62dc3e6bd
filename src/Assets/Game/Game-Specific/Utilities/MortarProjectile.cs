/*
 * Moves a transform in a straight line from start to end over duration seconds, while scaling it
 * from curHeight up to maxHeight and back to suggest an arc, then fires OnEndReached. Initialize
 * and SetMaxHeight capture the current scale as the base and the peak.
 */
using UnityEngine;
using UnityEngine.Events;

public class MortarProjectile : MonoBehaviour
{
    [SerializeField]
    private Transform mortar;
    [SerializeField]
    private Vector3 maxHeight;
    [SerializeField]
    private Vector2 start, end;
    [SerializeField]
    private float duration = 1f;
    private float lerpScale = 1f;

    [SerializeField]
    private Vector3 curHeight;

    [SerializeField]
    private UnityEvent OnEndReached;

    private bool isSimulating;
    private float lerpValue;

    [SerializeField]
    private float DEBUG_SPHERE_RADIUS = .1f;

    public void Initialize() { curHeight = mortar.localScale; }
    public void RevertToInitialHeight() { mortar.localScale = curHeight; }
    public void SetMaxHeight() { maxHeight = mortar.localScale; }

    private void Simulate()
    {
        isSimulating = true;
        lerpValue = 0;
        lerpScale = 1f / duration;
        mortar.position = start;
        // Restarts from the base scale, so an interrupted run does not carry its scale over.
        mortar.localScale = curHeight;
    }

    private void OnEnable()
    {
        Simulate();
    }

    private void Update()
    {
        if (isSimulating)
        {
            lerpValue += Mathf.Min(Time.deltaTime * lerpScale, 1f);
            mortar.position = Vector3.Lerp(start, end, lerpValue);
            // Progress is folded into a 0 to 1 to 0 triangle and eased: at 0.25 or 0.75 the blend
            // is easeOutCirc(0.5), about 0.87; at 0.5 it is the full peak; at 1 it is back at the
            // base.
            mortar.localScale = Vector3.Lerp(curHeight, maxHeight,
                easeOutCirc(lerpValue <= .5f ? lerpValue * 2f : Mathf.Max(1f - lerpValue, 0f) * 2f));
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
