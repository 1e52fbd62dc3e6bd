// The game's own type: events that a menu item runs when the SelectionManager selects or leaves it.
using UnityEngine;
using UnityEngine.Events;

public class ExplicitSelectEvents : MonoBehaviour
{
    [SerializeField] private UnityEvent onSelected;
    [SerializeField] private UnityEvent onDeselected;

    public void OnSelected() => onSelected?.Invoke();

    public void OnDeselected() => onDeselected?.Invoke();
}
