/*
 * Raises onTriggerEnter or onTriggerExit when the target moves across the triggerDistance radius
 * around this object. Update tracks the crossing each frame through IsInTrigger. Start uses
 * InvokeDelayed with a WaitUntil on the target to set IsInTrigger directly, without raising either
 * event.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Events;

public class TargetProximityTrigger : MonoBehaviour
{
    [SerializeField][Min(0)]
    protected float triggerDistance;
    public UnityEvent onTriggerEnter;
    public UnityEvent onTriggerExit;

    public bool IsInTrigger { get; protected set; }

    /// <summary>
    /// Writes triggerDistance directly, so the Min(0) attribute, which only clamps in the
    /// Inspector, does not limit values set here.
    /// </summary>
    public float MaxDistance { get => triggerDistance; set => triggerDistance = value; }
    [SerializeField] Transform target;

    public void SetTarget(Transform t)
    {
        target = t;
    }
    protected void Start()
    {
        this.InvokeDelayed(new WaitUntil(() => target),
        ()=>
        {
            IsInTrigger = Vector3.Distance(target.position, transform.position) < triggerDistance;
        });
    }

    protected void Update()
    {
        if (!target)
            return;

        // Entering needs a strictly smaller distance and leaving a strictly larger one. With
        // triggerDistance 5, a distance of 4.9 enters, and exactly 5.0 keeps whatever state is
        // current.
        if (!IsInTrigger
            && Vector3.Distance(target.position, transform.position) < triggerDistance)
        {
            IsInTrigger = true;
            onTriggerEnter?.Invoke();
        }
        else
        if (IsInTrigger
            && Vector3.Distance(target.position, transform.position) > triggerDistance)
        {
            IsInTrigger = false;
            onTriggerExit?.Invoke();
        }

    }

    protected virtual void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.magenta;
        Gizmos.DrawWireSphere(transform.position, triggerDistance);
    }
}
