/*
 * Fires OnGroundTouched whenever any 2D collision begins, whatever was hit.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnGroundTouch : MonoBehaviour
{
    [SerializeField] private UnityEvent OnGroundTouched;

    private void OnCollisionEnter2D(Collision2D other) {
        OnGroundTouched?.Invoke();
    }

}
