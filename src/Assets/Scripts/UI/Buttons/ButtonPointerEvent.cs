/*
 * Relays UI pointer enter, exit, down and up callbacks to inspector-assigned UnityEvents. They are
 * skipped while the application lacks focus or the object is inactive in the hierarchy, and enter,
 * exit and down can each be switched off. LateUpdate records the mouse position every frame, and
 * OnPointerEnter fires only if the mouse has moved since then. SimulateHoverTest checks hover on
 * demand by raycasting.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

public class ButtonPointerEvent : MonoBehaviour, IPointerEnterHandler, IPointerDownHandler, IPointerExitHandler, IPointerUpHandler
{
    [SerializeField]
    private UnityEvent onPointerEnterEvent;
    [SerializeField]
    private UnityEvent onPointerExitEvent;
    [SerializeField]
    private UnityEvent onPointerDownEvent;
    [SerializeField]
    private UnityEvent onPointerUpEvent;

    [SerializeField]
    private EventSystem eventSystemForSimulation;
    [SerializeField]
    private GraphicRaycaster raycasterForSimulation;

    [SerializeField]
    private bool disableEnterEvent;
    [SerializeField]
    private bool disableExitEvent;
    [SerializeField]
    private bool disableDownEvent;

    /// <summary>
    /// Mouse position stored by the last LateUpdate or HasMouseMoved call, used as the baseline for
    /// deciding whether the pointer really moved.
    /// </summary>
    private Vector2 initialMousePosition;

    /// <summary>
    /// Each setter takes an enable flag and stores its inverse in the matching disable field.
    /// </summary>
    public void EnableEnterEvent(bool flag) => disableEnterEvent = !flag;
    public void EnableExitEvent(bool flag) => disableExitEvent = !flag;
    public void EnableDownEvent(bool flag) => disableDownEvent = !flag;

    private bool IsApplicationFocused => Application.isFocused;

    /// <summary>
    /// Raycasts the current mouse position through the assigned raycaster. If any hit is this exact
    /// object, it raises the enter event and returns true. The enter disable flag is not consulted
    /// here, and without both references the method returns false.
    /// </summary>
    public bool SimulateHoverTest()
    {
        if (eventSystemForSimulation && raycasterForSimulation)
        {
            PointerEventData eventData = new PointerEventData(eventSystemForSimulation)
            {
                position = Mouse.current.position.ReadValue()
            };

            List<RaycastResult> raycastResults = new List<RaycastResult>();
            raycasterForSimulation.Raycast(eventData, raycastResults);

            foreach (var raycastResult in raycastResults)
            {
                if (raycastResult.gameObject == gameObject)
                {
                    onPointerEnterEvent?.Invoke();
                    return true;
                }
            }
        }
        return false;
    }

    private void LateUpdate()
    {
        initialMousePosition = Mouse.current.position.ReadValue();
    }

    public void OnPointerEnter(PointerEventData data)
    {
        // An enter raised while the mouse position still equals the stored one is ignored.
        if (disableEnterEvent || !HasMouseMoved() || !IsApplicationFocused)
        {
            return;
        }

        if (gameObject.activeInHierarchy)
        {
            onPointerEnterEvent?.Invoke();
        }
    }

    public void OnPointerExit(PointerEventData data)
    {
        if (disableExitEvent || !IsApplicationFocused)
        {
            return;
        }

        if (gameObject.activeInHierarchy)
        {
            onPointerExitEvent?.Invoke();
        }
    }

    public void OnPointerDown(PointerEventData data)
    {
        if (disableDownEvent || !IsApplicationFocused)
        {
            return;
        }

        if (gameObject.activeInHierarchy)
        {
            onPointerDownEvent?.Invoke();
        }
    }

    /// <summary>
    /// Up has no disable flag, so only focus and active state gate it.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        if (!IsApplicationFocused || !gameObject.activeInHierarchy)
        {
            return;
        }

        onPointerUpEvent?.Invoke();
    }


    /// <summary>
    /// Compares against the stored position and then overwrites it, so a second call in the same
    /// frame reports no movement.
    /// </summary>
    private bool HasMouseMoved()
    {
        Vector2 currentMousePosition = Mouse.current.position.ReadValue();
        bool moved = currentMousePosition != initialMousePosition;

        initialMousePosition = currentMousePosition;
        return moved;
    }
}
