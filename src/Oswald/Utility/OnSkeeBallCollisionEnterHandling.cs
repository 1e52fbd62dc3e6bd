/*
 * Fires OnCollisionEvent when something tagged SkeeBallWall hits with an impulse above
 * impulseRead, comparing squared magnitudes to avoid a square root. It can also record the
 * smallest and largest impulse seen, for tuning.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnSkeeBallCollisionEnterHandling : MonoBehaviour
{
    [SerializeField] private float impulseRead = 80;
    private float sqrdImpulseRead;
    [SerializeField] private bool enableForceDebugging;

    private bool firstValue = true;
    private float maxReadForce = -1;
    private float minReadForce = -1;

    public UnityEvent OnCollisionEvent;

    
    private void SetImpulseReadSq(float newVal)
    {
        // For example, the default 80 gives a squared threshold of 6400.
        sqrdImpulseRead = Mathf.Pow(newVal, 2);
    }

    void Start()
    {
        // The square is taken only here, so later changes to impulseRead have no effect until
        // Start runs again.
        SetImpulseReadSq(impulseRead);
    }
    
	private void OnCollisionEnter(Collision col)
	{
        if (col.gameObject.tag != "SkeeBallWall") return;

        if (enableForceDebugging)
        {
            ForceDebugging(col);
        }

        if (col.impulse.sqrMagnitude > sqrdImpulseRead)
        {
            OnCollisionEvent?.Invoke();
        }
	}

    private void ForceDebugging(Collision col)
    {
        if (firstValue)
        {
            firstValue = false;
            // The first reading sets both bounds; because of the else-if, each later reading can
            // move at most one of them.
            minReadForce = maxReadForce = col.impulse.magnitude;
            return;
        }

        if (col.impulse.magnitude < minReadForce)
        {
            minReadForce = col.impulse.magnitude;
        }
        else if(col.impulse.magnitude > maxReadForce)
        {
            maxReadForce = col.impulse.magnitude;
        }
    }
}
