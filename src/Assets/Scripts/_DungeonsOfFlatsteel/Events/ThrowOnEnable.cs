/*
 * Each time it is enabled, the object snaps to its parent's origin, launches its rigidbody with
 * throwVelocity and fires OnThrowEvent.
 */
using UnityEngine;
using UnityEngine.Events;

public class ThrowOnEnable : MonoBehaviour
{
    [SerializeField] Rigidbody2D rb;

    [SerializeField] Vector2 throwVelocity = new Vector2(0f, 10f);

    [SerializeField] private UnityEvent OnThrowEvent;
    [SerializeField] private UnityEvent OnObjectFallEvent;

    private void OnEnable() {
        transform.localPosition = Vector3.zero;

        rb.velocity = throwVelocity;
        OnThrowEvent?.Invoke();

        // Fires once the vertical velocity first turns negative, which is the top of the arc for a
        // throw with positive y.
        this.InvokeDelayed(new WaitUntil(() => { return rb.velocity.y < 0f; }), () => {
            OnObjectFallEvent?.Invoke();
        });
    }
}
