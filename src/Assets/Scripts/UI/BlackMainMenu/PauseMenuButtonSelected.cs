/*
 * Holds one button's selection state and fires the onHover event only when the button is neither
 * selected nor disabled.
 */
using UnityEngine;
using UnityEngine.Events;

public class PauseMenuButtonSelected : MonoBehaviour
{
    [SerializeField] private bool isSelected;
    [SerializeField] private UnityEvent onHover;
    public bool disabled = false;
    public bool Selected { get { return isSelected; } }

    public void SetSelected(bool value)
    {
        isSelected = value;
    }

    public void OnHover()
    {
        if (!isSelected && !disabled)
        {
            onHover?.Invoke();
        }
    }
}
