/*
 * Fires OnCapture whenever any 2D collider enters this trigger, with no filtering.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnCaptureBall : MonoBehaviour
{
    [SerializeField]
    UnityEvent OnCapture;

    private void OnTriggerEnter2D(Collider2D other)
    {
        OnCapture?.Invoke();
    }
}
