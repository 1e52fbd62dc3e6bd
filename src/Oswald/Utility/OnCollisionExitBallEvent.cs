/*
 * Fires a UnityEvent when contact with the object named targetObject ends while this Rigidbody
 * still moves at 0.01 or more, so a ball that leaves contact at rest raises nothing.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnCollisionExitBallEvent : MonoBehaviour
{
    [SerializeField]
    private string targetObject;
    [SerializeField]
    private UnityEvent _OnCollisionEvent;
    Rigidbody _rigidbody;

    private void Awake()
    {
        _rigidbody = GetComponent<Rigidbody>();
    }

    private void OnCollisionExit(Collision col)
	{
        if (col.gameObject.name != targetObject || _rigidbody.velocity.magnitude < 0.01f) return;

        if (_OnCollisionEvent != null)
            _OnCollisionEvent.Invoke();
	}
}
