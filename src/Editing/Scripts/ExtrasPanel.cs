/*
 * Runs the extras menu as an input listener that routes cancel, move, select and scroll input
 * through a SelectionManager across the animatronics, inventory, jumpscare, alternative music and
 * tracklist panels. Move input goes to the selection manager first, then the music or tracklist
 * list is scrolled so the new selection stays in view. Wheel input becomes a velocity that decays
 * each frame and drives whichever list is open. Cancel steps back one level (dropdown to row, row
 * to tab button, panel to closed), and tabs pair a button with content that is previewed on hover
 * and committed on select.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class ExtrasPanel : SingletonInputListener<ExtrasPanel>
{

    [SerializeField]
    private SelectionManager selectionManager;

    [SerializeField]
    private RectTransform HighlightImage;

    [SerializeField]
    private GameObject animatronicsPanel;
    [SerializeField]
    private GameObject inventoryPanel;
    [SerializeField]
    private GameObject jumpscarePanel;
    [SerializeField]
    private GameObject alternativeMusicPanel;
    [SerializeField]
    private GameObject tracklistPanel;

    [SerializeField]
    private Button alternativeMusicButton;
    [SerializeField]
    private Button tracklistButton;
    [SerializeField]
    private Button jumpscareButton;

    /// <summary>
    /// OnBackEvent fires at the end of every started cancel, whichever level was closed.
    /// </summary>
    [SerializeField]
    private UnityEvent OnContinueEvent, OnBackEvent;

    // Scrollbar
    [SerializeField]
    private ScrollRect alternativeMusicScrollbar;
    /// <summary>
    /// Cached from the scroll rects in Awake and read by the snapping maths.
    /// </summary>
    private RectTransform alternativeMusicViewport, alternativeMusicContent;

    [SerializeField]
    private ScrollRect tracklistScrollbar;
    private RectTransform tracklistViewport, tracklistContent;

    /// <summary>
    /// Set by the mouse wheel, decayed toward zero in Update, and copied into the open list's
    /// ScrollRect velocity.
    /// </summary>
    private Vector2 scrollInputVelocity;

    /// <summary>
    /// Margin kept between a snapped item and the viewport edge in SnapScrollbar.
    /// </summary>
    [SerializeField]
    [Tooltip("For Snapping")]
    private float scrollOffsetY = 85f;

    /// <summary>
    /// Multiplies the raw wheel value; for example, a reading of 120 gives a velocity of 600
    /// straight down.
    /// </summary>
    [SerializeField]
    [Tooltip("For mouse scrolling")]
    private float scrollSpeed = 5f;

    // Blocker
    [SerializeField]
    private GameObject pointerBlocker;

    // Tabs
    [System.Serializable]
    class ExtrasTab
    {
        public Button TabButton;
        public GameObject Content;
    }

    [SerializeField]
    [Space]
    private List<ExtrasTab> extrasTabs = new List<ExtrasTab>();

    /// <summary>
    /// Committed tab. PreviewTab shows other content without changing it, and SelectTab replaces
    /// it.
    /// </summary>
    private ExtrasTab currentTab;



    /// <summary>
    /// Every input handler here returns true, so all input this listener receives is reported as
    /// consumed.
    /// </summary>
    public override int Priority => 900000;
    public override bool DefaultInputConsumption => true;

    // -------------------------------
    // -----------EXTRAS PANEL--------
    // -------------------------------

    // Misc Functions

    // Checks if the current selection is actually inside the given panel
    private bool IsSelectionInsidePanel(GameObject gameObject) => 
        gameObject.GetComponentsInChildren<Selectable>().Contains(selectionManager.Selected);

    /// <summary>
    /// Unlike the other panel checks, this one ignores the selection and relies on the pointer
    /// blocker, which cancel turns on when focus returns to jumpscareButton.
    /// </summary>
    private bool IsJumpscarePanelSelected() => 
        jumpscarePanel.activeInHierarchy && !pointerBlocker.activeSelf;

    private bool IsAlternativeMusicPanelSelected() => 
        alternativeMusicPanel.activeInHierarchy && IsSelectionInsidePanel(alternativeMusicPanel);

    private bool IsTracklistPanelSelected() => 
        tracklistPanel.activeInHierarchy && IsSelectionInsidePanel(tracklistPanel);

    /// <summary>
    /// The selection manager component is switched off while this panel drives it through direct
    /// calls to OnMoveInput and Select.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        selectionManager.enabled = false;
    }

    protected override void Awake()
    {
        base.Awake();

        alternativeMusicViewport = alternativeMusicScrollbar.viewport;
        alternativeMusicContent = alternativeMusicScrollbar.content;

        tracklistViewport = tracklistScrollbar.viewport;
        tracklistContent = tracklistScrollbar.content;
    }

    private void Update()
    {
        // Decays at 6000 units per second, so a velocity of 600 reaches zero in 0.1 seconds.
        scrollInputVelocity = Vector2.MoveTowards(scrollInputVelocity, Vector2.zero, 6000f * Time.deltaTime);

        // Only one list gets the velocity; if both are open, the music list wins.
        if (alternativeMusicPanel.activeInHierarchy)
        {
            alternativeMusicScrollbar.velocity = scrollInputVelocity;
            return;
        }

        if (tracklistPanel.activeInHierarchy)
        {
            tracklistScrollbar.velocity = scrollInputVelocity;
        }
    }


    // Input functions
    public override bool OnCancelInput(InputAction.CallbackContext ctx)
    {
        // Acts only in the started phase, so one press gives one step, but it returns true in
        // every phase so the later callbacks are consumed too.
        if (ctx.started)
        {
            HandleCancelInput();
        }

        return true;
    }

    public override bool OnMoveInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started)
        {
            HandleMoveInput(ctx);
        }
        return DefaultInputConsumption;
    }

    public override bool OnSelectInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started)
        {
            HandleSelectInput();
        }
        return DefaultInputConsumption;
    }

    public override bool OnMouseScrollInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started)
        {
            // The new velocity replaces the old one rather than adding to it, so fast wheel turns
            // don't stack.
            scrollInputVelocity = ctx.ReadValue<float>() * scrollSpeed * Vector2.down;
        }
        return true;
    }

    public void OnSelectableChanged(Selectable newSelectable)
    {
        HighlightImage.transform.position = newSelectable.transform.position;
    }

    private void HandleSelectInput()
    {
        // In the music list, selecting a row opens its dropdown and moves the selection onto the
        // Toggle inside it; buttons elsewhere just invoke onClick.
        if (selectionManager.Selected is Button button)
        {
            if (IsAlternativeMusicPanelSelected())
            { 
                selectionManager.Selected.GetComponentInChildren<TMP_Dropdown>().Show();
                selectionManager.Select(selectionManager.Selected.GetComponentInChildren<Toggle>());
            } else
            {
                button.onClick?.Invoke();
            }
            
            return;
        }

        // Selecting the toggle turns it on, returns the selection to its row button and hides the
        // dropdown.
        if (selectionManager.Selected is Toggle toggle)
        {
            if (IsAlternativeMusicPanelSelected())
            {
                toggle.isOn = true;
                selectionManager.Select(selectionManager.Selected.GetComponentInParent<Button>());
                selectionManager.Selected.GetComponentInChildren<TMP_Dropdown>().Hide();
                return;
            }
        }
    }

    private void HandleMoveInput(InputAction.CallbackContext ctx)
    {
        bool IsVerticalInput() => ctx.ReadValue<Vector2>().y != 0;


        // Prevent moving in Jumpscare panel
        if (IsJumpscarePanelSelected() && IsVerticalInput())
        {
            // Vertical input is dropped in the jumpscare panel, while horizontal input still
            // reaches the selection manager.
            return;
        }

        // Call Default Move Input
        selectionManager.OnMoveInput(ctx);

        // Snapping runs after the move so the new selection is measured. In the music list only
        // button rows snap, not toggles in an open dropdown.
        if (IsAlternativeMusicPanelSelected() && selectionManager.Selected is Button)
        {
            SnapAlternativeMusicScrollbar();
            return;
        }

        if (IsTracklistPanelSelected())
        {
            SnapTracklistScrollbar();
        }
    }

    private void HandleCancelInput()
    {
        // Cancel steps out one level: from a dropdown toggle back to its row, from a row to the
        // panel's tab button, or from the jumpscare panel to its button; with none of these
        // active, the whole panel closes.
        if (IsAlternativeMusicPanelSelected())
        {
            // If selected into submenu
            if (selectionManager.Selected is Toggle)
            {
                selectionManager.Select(selectionManager.Selected.GetComponentInParent<Button>());
                // Re-triggers Highlighted so the row looks selected again after leaving its
                // toggle.
                selectionManager.Selected.animator.SetTrigger("Highlighted");
                selectionManager.Selected.GetComponentInChildren<TMP_Dropdown>().Hide();
            }
            else if (selectionManager.Selected is Button)
            {
                selectionManager.Select(alternativeMusicButton);
            }
        } else if (IsTracklistPanelSelected())
        {
            selectionManager.Select(tracklistButton);
        }
        else if (IsJumpscarePanelSelected())
        {
            // With the blocker on, IsJumpscarePanelSelected turns false, so the next cancel falls
            // through to closing the whole panel.
            EnablePointerBlocker(true);
            selectionManager.Select(jumpscareButton);
        }
        else
        {
            // Every sub-panel is hidden before the extras panel itself is deactivated.
            animatronicsPanel.SetActive(false);
            inventoryPanel.SetActive(false);
            jumpscarePanel.SetActive(false);
            alternativeMusicPanel.SetActive(false);
            tracklistPanel.SetActive(false);

            gameObject.SetActive(false);
        }

        OnBackEvent?.Invoke();
    }


    // Utility functions

    public void SnapTracklistScrollbar()
    {
        SnapScrollbar(tracklistViewport, tracklistContent, tracklistScrollbar);
    }

    public void SnapAlternativeMusicScrollbar()
    {
        SnapScrollbar(alternativeMusicViewport, alternativeMusicContent, alternativeMusicScrollbar);
    }

    private void SnapScrollbar(RectTransform viewport, RectTransform content, ScrollRect scrollbar)
    {
        // Forces a layout pass so the positions read below reflect the newly changed selection.
        Canvas.ForceUpdateCanvases();
        RectTransform rectTransform = selectionManager.Selected.GetRectTransform();
        // The last child in its parent jumps the list to the bottom by setting the vertical
        // scrollbar to 0.
        if (selectionManager.Selected.GetSiblingIndex() == selectionManager.Selected.transform.parent.childCount - 1)
        {
            scrollbar.verticalScrollbar.value = 0f;
            return;
        }

        // The item's y is read in viewport space. Below 85% of the viewport height, the content is
        // shifted so the item sits near the bottom edge plus scrollOffsetY; above 15%, so it sits
        // near the top edge minus scrollOffsetY. For example, in a viewport 1000 tall, an item at
        // -900 is past -850 and takes the lower snap.
        if (viewport.InverseTransformPoint(rectTransform.position).y < -viewport.GetHeight() * 0.85f)
        {
            content.anchoredPosition = new Vector2(
                content.anchoredPosition.x,
                viewport.InverseTransformPoint(content.position).y - viewport.InverseTransformPoint(rectTransform.position).y - rectTransform.GetHeight() / 2f - viewport.GetHeight() + scrollOffsetY
            );
        }
        else if (viewport.InverseTransformPoint(rectTransform.position).y > -viewport.GetHeight() * 0.15f)
        {
            content.anchoredPosition = new Vector2(
                content.anchoredPosition.x,
                viewport.InverseTransformPoint(content.position).y - viewport.InverseTransformPoint(rectTransform.position).y - rectTransform.GetHeight() / 2f - scrollOffsetY
            );
        }

        // Keeps the scrollbar within 0 to 1 after the content was moved by hand.
        scrollbar.verticalScrollbar.value = Mathf.Clamp(scrollbar.verticalScrollbar.value, 0f, 1f);
    }

    /// <summary>
    /// If the jumpscare panel already holds focus, the selection goes to decoy; otherwise it goes
    /// to jumpscareButton.
    /// </summary>
    public void JumpscareTabChecker(Button decoy)
    {
        selectionManager.Select(IsJumpscarePanelSelected() ? decoy : jumpscareButton);
    }

    public void EnablePointerBlocker(bool condition)
    {
        pointerBlocker.SetActive(condition);
    }

    // Tab Management

    private bool IsActiveTab(Button selected) => GetNewTab(selected).Content.activeSelf;

    /// <summary>
    /// Linear search by button that returns null if no tab uses it. IsActiveTab, PreviewTab and
    /// SelectTab use the result without a check, so every button passed in must be listed in
    /// extrasTabs.
    /// </summary>
    private ExtrasTab GetNewTab(Button selected)
    {
        foreach (var tab in extrasTabs)
        {
            if (tab.TabButton == selected)
            {
                return tab;
            }
        }

        return null;
    }

    /// <summary>
    /// Hovering an inactive tab turns the blocker on if it is off. Hovering the active tab, or any
    /// tab while the blocker is already on, turns it off.
    /// </summary>
    public void OnPointerEnterTabButton(Button selected)
    {
        if (!IsActiveTab(selected) && !pointerBlocker.activeSelf)
        {
            EnablePointerBlocker(true);
        }
        else
        {
            EnablePointerBlocker(false);
        }
    }

    /// <summary>
    /// On exit, resets the active tab button's animation to Normal while the blocker is off.
    /// </summary>
    public void OnPointerExitTabButton(Button selected)
    {
        if (IsActiveTab(selected) && !pointerBlocker.activeSelf)
        {
            selected.animator.SetTrigger("Normal");
        }
    }

    /// <summary>
    /// Hides the committed tab's content when another tab is previewed, but currentTab stays
    /// unchanged.
    /// </summary>
    public void PreviewTab(Button selected)
    {
        if (currentTab != null && selected != currentTab.TabButton)
        {
            currentTab.Content.SetActive(false);
        }

        GetNewTab(selected).Content.SetActive(true);
    }

    /// <summary>
    /// Hides the old committed content and commits the new tab; re-selecting the same tab hides it
    /// and then shows it again.
    /// </summary>
    public void SelectTab(Button selected)
    {
        if (currentTab != null)
        {
            currentTab.Content.SetActive(false);
        }
        currentTab = GetNewTab(selected);
        currentTab.Content.SetActive(true);
    }
}
