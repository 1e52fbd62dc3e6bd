/*
 * Fires a UnityEvent when a 3D collision begins with an object whose name exactly equals
 * targetObject; collisions with any other name are ignored.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnCollisionEnterEvent : MonoBehaviour
{
    [SerializeField]
    private string targetObject = string.Empty;
    [SerializeField]
    private UnityEvent _OnCollisionEvent;

	private void OnCollisionEnter(Collision col)
	{
        if (col.gameObject.name != targetObject) return;

        if(_OnCollisionEvent != null)
		    _OnCollisionEvent.Invoke();
	}
}
