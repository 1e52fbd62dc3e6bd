/*
 * Lets an IClickable caller trigger inspector-assigned UnityEvents: Click raises the mouse-down
 * event and Enter raises the mouse-enter event.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnMouseEvents : MonoBehaviour, IClickable
{
    [SerializeField] private UnityEvent OnMouseDownEvent;
    [SerializeField] private UnityEvent OnMouseEnterEvent;

    public void Click()
    {
        OnMouseDownEvent?.Invoke();
    }
    public void Enter()
    {
        OnMouseEnterEvent?.Invoke();
    }
}
