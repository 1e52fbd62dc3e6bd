/*
 * An input-driven inventory grid. On enable it wires explicit up, down, left and right navigation
 * between the slot selectables and selects the first one. Move input steps the SelectionManager,
 * submits the new selection and snaps the scroll view to it. Mouse-wheel input pushes the
 * ScrollRect with a velocity that Update decays each frame. Cancel raises OnBackEvent and then
 * calls DeregisterEvents.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using System.Linq;
using UnityEngine.Events;
using LazyMagic;


public class InventoryListPanel : SingletonInputListener<InventoryListPanel>
{
    /// <summary>
    /// Scales the listener priority. For example, 0 gives 0 and 6 gives 600000.
    /// </summary>
    public int prioVal = 0;
    [Header("Slot Selectables")]
    private ExtrasInventorySection extrasInventory;

    [SerializeField]
    private SelectionManager selectionManager;
    [SerializeField]
    private RectTransform Content;
    [SerializeField]
    private RectTransform Viewport;
    [SerializeField]
    private SnapScrolling snapScroll;
    [SerializeField]
    private GridLayoutGroup layoutGroup;
    [SerializeField]
    private ScrollRect ScrollRect;
    [SerializeField]
    private float scrollSpeed = 5f;

    [Space]
    [SerializeField]
    private SnapScrolling snapScrolling;

    private Vector2 moveInputVelocity;

    [SerializeField]
    private float scrollOffsetY = 85f;
    private Vector2 scrollInputVelocity;

    /// <summary>
    /// Queries the inventory section again on every access, so the list reflects the slots as they
    /// are now.
    /// </summary>
    private List<Selectable> slotSelectables => extrasInventory.GetSlotSelectables();
    public override int Priority => 100000 * prioVal;
    public override bool DefaultInputConsumption => true;

    public UnityEvent OnBackEvent;

    protected override void OnEnable()
    {
        base.OnEnable();

        // Deferred to the end of the frame. On the first enable, OnEnable runs before Start
        // assigns extrasInventory.
        this.InvokeDelayed(new WaitForEndOfFrame(), () =>
        {
            if (slotSelectables.Count > 0)
            {
                SetAdjacentSelectables();
            }
        });
    }

    private void Start()
    {
        extrasInventory = GetComponent<ExtrasInventorySection>();
    }

    private void Update()
    {
        // The wheel impulse decays at 6000 units per second. A push of 600 stops in 0.1 seconds.
        scrollInputVelocity = Vector2.MoveTowards(scrollInputVelocity, Vector2.zero, 6000 * Time.deltaTime);
        ScrollRect.velocity = moveInputVelocity + scrollInputVelocity;
    }

    public override bool OnMoveInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started)
        {
            selectionManager.OnMoveInput(ctx);
            // The moved-to slot is submitted right away, so moving also activates the slot.
            selectionManager.SubmitSelect();
            snapScroll.SnapTo(selectionManager.Selected.GetRectTransform());
        }
        return DefaultInputConsumption;
    }

    public override bool OnMouseScrollInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started)
        {
            // For example, a scroll value of 120 with a scrollSpeed of 5 gives a velocity of (0,
            // -600).
            scrollInputVelocity = Vector2.down * ctx.ReadValue<float>() * scrollSpeed;
            Debug.Log("Scroll");
            
        }
        // Scroll input is always consumed, even when it is not in the started phase.
        return true;
    }

    public override bool OnCancelInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started)
        {
            HandleCancelInput();
        }
        Debug.Log("BackInventory");
        return true;
    }

    public void HandleCancelInput()
    {
        OnBackEvent?.Invoke();
        DeregisterEvents();
    }


    public override bool OnSelectInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started)
        {
            selectionManager.OnSelectInput(ctx);
        }
        return DefaultInputConsumption;
    }

    private void SetDefaultSelectable()
    {
        // Requires at least one slot; the OnEnable caller checks this.
        selectionManager.Select(slotSelectables[0]);
    }

    private void SetAdjacentSelectables()
    {
        for (int i = 0; i < slotSelectables.Count; i++)
        {
            slotSelectables[i].navigation = GetAdjacentSelectable(slotSelectables[i], i);
        }

        SetDefaultSelectable();
    }

    /// <summary>
    /// Slots are treated as a row-major grid of constraintCount columns. With 4 columns and 10
    /// slots, index 5 gets right 6, left 4, up 1 and down 9. Index 7 gets no down link because 11
    /// is past the end.
    /// </summary>
    private Navigation GetAdjacentSelectable(Selectable slot, int index)
    {
        int slotCount = slotSelectables.Count;
        int columns = layoutGroup.constraintCount;
        // Starts from the slot's existing navigation, so directions not set below keep their
        // previous targets.
        var nav = slot.navigation;

        if (index < slotCount - 1)
        {
            // Left and right links run on across row ends. For example, with 4 columns, index 4
            // links left to 3.
            nav.selectOnRight = slotSelectables[index + 1];
        }

        if (index > 0)
        {
            nav.selectOnLeft = slotSelectables[index - 1];
        }

        if (index >= columns)
        {
            int index2 = index - columns;
            nav.selectOnUp = slotSelectables[index2];
        }

        if (index + columns < slotCount)
        {
            int index2 = index + columns;
            nav.selectOnDown = slotSelectables[index2];
        }

        return nav;
    }
}
