/*
 * Keeps a vertical ScrollRect's content positioned so the selected child stays visible, and routes
 * menu input while enabled. Move and mouse-scroll input first go to the SelectionManager. Then
 * SnapTo repositions the content around the newly selected child, or ScrollWithNoSnap nudges the
 * scroll position by a fixed step. Tab input cycles the SettingsPanel tabs, and the view and pause
 * inputs open PauseMenu panels unless the settings panel is showing. Start records initialY, the
 * band SnapTo tests against, and later the child count used to map scrollbar values to children;
 * OnEnable schedules a snap to the current selection one frame later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Samples.RebindUI;
using UnityEngine.UI;

public class ScrollToSelection : InputListener
{
    /// <summary>
    /// Extra margin above the selected child's top edge when UpdateScrollToSelected tests whether
    /// the child sits above the viewport.
    /// </summary>
    [SerializeField] float topPaddingVal;
    [Header("Required: Children must have a Y Pivot of 1!")]
    public float scrollSpeed = 10;
    [SerializeField] bool scrollSnapToNextItem = true;
    [SerializeField] ScrollRect scrollView;
    [SerializeField] RectTransform rectTransform;
    [SerializeField] RectTransform contentRectTransform;
    RectTransform selectedTransform;
    [SerializeField] Scrollbar scrollBar;
    /// <summary>
    /// True while the HoldMove coroutine runs, so a new press stops the previous repeat before
    /// starting another.
    /// </summary>
    bool isMoving = false;
    /// <summary>
    /// Child index derived from the scrollbar value; although serialized, it is overwritten on each
    /// ScrollValueChanged call.
    /// </summary>
    [SerializeField] int indexToSelect;
    /// <summary>
    /// Content child count, captured half a second after Start; it stays zero until then.
    /// </summary>
    int totalChildsInContent;
    [SerializeField] SelectionManager selectionManager;
    [SerializeField] SettingsPanel settingsPanel;

    public override int Priority { get => 1000000; }

    public static ScrollToSelection Instance { get; protected set; }


    public override bool DefaultInputConsumption { get => false; }


    void OnDragEvent()
    {
        ScrollValueChanged(scrollBar.value);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        Instance = this;
        // Waits one frame so the EventSystem has a current selection before snapping to it.
        StartCoroutine(LateSelect());
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // The static reference is cleared only if it still points here, so a newer enabled
        // instance is not dropped.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    float initialY;
    IEnumerator Start()
    {
        // Content pivot height in the scroll view's local space, scaled by 0.8; SnapTo leaves
        // targets within plus or minus initialY of that space's origin alone and uses 0.8*initialY
        // as its offset.
        initialY = scrollView.transform.InverseTransformPoint(contentRectTransform.position).y * 0.8f;
        // The child count is read after a half-second real-time wait, which is unaffected by
        // Time.timeScale; ScrollValueChanged sees zero children before then.
        yield return new WaitForSecondsRealtime(0.5f);
        totalChildsInContent = contentRectTransform.transform.childCount;
    }

    void ScrollValueChanged(float num)
    {
        // Maps a scrollbar value to a child index counted from the top, since value 1 is the top.
        // With 10 children, 0.25 gives floor(2.5)=2, then 10-2=8; value 0 gives 10, clamped to 9,
        // and value 1 gives 0.
        indexToSelect = Mathf.FloorToInt(totalChildsInContent * num);
        indexToSelect = totalChildsInContent - indexToSelect;
        if (indexToSelect < 0)
        {
            indexToSelect = 0;
        }
        else if (indexToSelect >= totalChildsInContent)
        {
            indexToSelect = totalChildsInContent - 1;
        }

        EventSystem.current.SetSelectedGameObject(contentRectTransform.transform.GetChild(indexToSelect).gameObject);
    }

    private void Update()
    {
    }

    void UpdateScrollToSelected()
    {
        GameObject selectedGameObject = EventSystem.current.currentSelectedGameObject;
        if (selectedGameObject == null)
        {
            return;
        }

        if (selectedGameObject.transform.parent != contentRectTransform.transform)
        {
            return;
        }

        selectedTransform = selectedGameObject.GetComponent<RectTransform>();

        // Height by which the content overhangs this RectTransform; normalized scroll positions
        // are converted to and from content-space heights through it.
        float contentHeightDifference = GetContentHeightDifference();

        // Child edges in content space, assuming a Y pivot of 1; the padding added to the top is
        // subtracted again, so the bottom is anchoredPosition.y minus the height.
        float selectedPositionTop = selectedTransform.anchoredPosition.y + topPaddingVal;
        float selectedPositionBottom = selectedPositionTop - selectedTransform.rect.height - topPaddingVal;

        // Viewport top in the same space: normalized 1 maps to 0 and 0 maps to minus the overhang,
        // e.g. overhang 600 at position 0.5 gives -300.
        float viewportTop = NormalizedToPosition(scrollView.verticalNormalizedPosition, contentHeightDifference);
        float viewportBottom = viewportTop - scrollView.viewport.rect.height;

        // Lerping by scrollSpeed*deltaTime moves only part of the way per call, so repeated calls
        // ease toward the target instead of jumping.
        if (selectedPositionTop > viewportTop)
        {
            float diff = selectedPositionTop;

            scrollView.verticalNormalizedPosition = Mathf.Lerp(
                scrollView.verticalNormalizedPosition,
                PositionToNormalized(diff, contentHeightDifference),
                scrollSpeed * Time.deltaTime);
        }
        else if (selectedPositionBottom < viewportBottom && !Mathf.Approximately(selectedPositionTop, selectedPositionBottom))
        {
            // Shifts the viewport top down by how far the child's bottom sticks out below it, then
            // converts that new top back to a normalized position.
            float diff = selectedPositionBottom - viewportBottom;
            diff = viewportTop + diff;

            scrollView.verticalNormalizedPosition = Mathf.Lerp(
                scrollView.verticalNormalizedPosition,
                PositionToNormalized(diff, contentHeightDifference),
                scrollSpeed * Time.deltaTime);
        }
    }

    float GetContentHeightDifference()
    {
        return contentRectTransform.rect.height - rectTransform.rect.height;
    }

    float NormalizedToPosition(float normPos, float contentHeightDifference)
    {
        // Inverse of PositionToNormalized: position = (normalized - 1) * overhang.
        return (normPos - 1) * contentHeightDifference;
    }

    float PositionToNormalized(float pos, float contentHeightDifference)
    {
        return (pos / contentHeightDifference) + 1;
    }

    public bool IsClippingTop()
    {
        // True whenever the scroll is not at its top, meaning content lies above the viewport.
        return scrollView.verticalNormalizedPosition < 1;
    }

    public override bool OnSelectInput(InputAction.CallbackContext ctx)
    {
        return false;
    }
    public override bool OnMouseScrollInput(InputAction.CallbackContext ctx)
    {
        // Only the started phase acts. The scroll value moves the selection one step through
        // SelectionManager.Move (positive moves up), then the view follows the new selection.
        if (ctx.started)
        {
            float power = ctx.ReadValue<float>();

            selectionManager.Move(new Vector2(0, power));

            if (scrollSnapToNextItem)
                SnapTo(selectionManager.Selected.GetComponent<RectTransform>());
            else
                ScrollWithNoSnap(power);
        }

        return true;
    }
    public void ScrollWithNoSnap(float power)
    {
        // Elasticity is zeroed and canvases are rebuilt, so the content size read below is current
        // and the directly set position is not pulled back elastically.
        scrollView.elasticity = 0.0f;
        Canvas.ForceUpdateCanvases();

        float d = scrollView.content.sizeDelta.y;
        // Only the sign is used, and zero counts as up. Each call moves scrollSpeed pixels: speed
        // 10 on content 500 high changes the normalized position by 0.02.
        power = power < 0 ? -1 : 1;

        float maxVertMoveInFrame = scrollSpeed * power;
        scrollView.verticalNormalizedPosition += maxVertMoveInFrame / d;
    }
    public void SnapTo(RectTransform target)
    {
        scrollView.elasticity = 0.0f;
        Canvas.ForceUpdateCanvases();

        // Both points are in the scroll view's local space; dist is how far the content must shift
        // to bring the target to that space's origin.
        float contentY = scrollView.transform.InverseTransformPoint(contentRectTransform.position).y;
        float selectY = scrollView.transform.InverseTransformPoint(target.position).y;
        float dist = contentY - selectY;

        // Targets inside the plus or minus initialY band return without moving. Outside it,
        // 0.8*initialY is added above the band and subtracted below it.
        if (selectY > initialY)
        {
            dist += (initialY * 0.8f);
        }
        else if (selectY < -initialY)
        {
            dist -= (initialY * 0.8f);
        }
        else
        {
            return;
        }

        // Clamped so the content's anchored Y stays between half the viewport height and the
        // content height minus half the viewport height.
        dist = Mathf.Clamp(dist, scrollView.viewport.sizeDelta.y / 2, contentRectTransform.sizeDelta.y - scrollView.viewport.sizeDelta.y / 2);

        contentRectTransform.anchoredPosition = new Vector2(contentRectTransform.anchoredPosition.x, dist);
    }
    public override bool OnChangeTabInput(InputAction.CallbackContext ctx)
    {
        return OnTabNextInput(ctx);
    }

    public override bool OnTabPreviousInput(InputAction.CallbackContext ctx)
    {
        // While a binding is being recorded, tab input is left unconsumed by this listener.
        if (RebindActionUI.IsRebinding)
            return false;

        // The current item's highlight fades on every phase of the tab input, before the tab
        // changes.
        if (selectionManager.Selected.transform.TryFind("HighlightImage", out var highlightImage))
            selectionManager.Selected.transform.Find("HighlightImage").GetComponent<CanvasFader>().FadeOut();

        if (ctx.started)
        {
            // Adding tabCount before the modulo keeps the index non-negative: with 4 tabs, index 0
            // goes to (0-1+4)%4 = 3.
            settingsPanel.SelectTab((settingsPanel.tabIndex - 1 + settingsPanel.tabCount) % settingsPanel.tabCount);
        }

        return true;
    }
    public override bool OnTabNextInput(InputAction.CallbackContext ctx)
    {
        if (RebindActionUI.IsRebinding)
            return false;

        if (selectionManager.Selected.transform.TryFind("HighlightImage", out var highlightImage))
            selectionManager.Selected.transform.Find("HighlightImage").GetComponent<CanvasFader>().FadeOut();

        if (ctx.started)
        {
            // Wraps forward: with 4 tabs, index 3 goes to (3+1+4)%4 = 0.
            settingsPanel.SelectTab((settingsPanel.tabIndex + 1 + settingsPanel.tabCount) % settingsPanel.tabCount);
        }

        return true;
    }

    public override bool OnMoveInput(InputAction.CallbackContext ctx)
    {
        // Input is refused while the settings panel blocks it; an unassigned panel does not block.
        if (settingsPanel && !settingsPanel.AllowInput)
        {
            return false;
        }
        // Move runs in every phase, but it snaps only on started.
        Move(ctx);

        if (ctx.started)
        {
            // The string overloads let StopCoroutine("HoldMove") find the running repeat, so a
            // second press restarts the repeat instead of running two.
            if (isMoving)
                StopCoroutine("HoldMove");

            isMoving = true;
            StartCoroutine("HoldMove", ctx);
        }

        if (ctx.canceled)
        {
            isMoving = false;
            StopCoroutine("HoldMove");
        }

        return true;
    }
    void Move(InputAction.CallbackContext ctx)
    {
        Vector2 vertVal = ctx.ReadValue<Vector2>();
        selectionManager.OnMoveInput(ctx);

        if (ctx.started)
        {
            if (scrollSnapToNextItem)
                SnapTo(selectionManager.Selected.GetComponent<RectTransform>());
            else
                ScrollWithNoSnap(vertVal.y);
        }
    }
    IEnumerator HoldMove(InputAction.CallbackContext ctx)
    {
        // After half a second of holding, the move repeats every 0.09 s of real time until the
        // vertical axis reads zero.
        var notAWhile = new WaitForSecondsRealtime(0.5f);
        var holdInterval = new WaitForSecondsRealtime(0.09f);

        yield return notAWhile;
        while (ctx.ReadValue<Vector2>().y != 0)
        {
            Move(ctx);
            yield return holdInterval;
        }
    }

    public override bool OnViewQuestlogInput(InputAction.CallbackContext ctx)
    {
        // While the settings panel is open, the view shortcuts are left unconsumed and open
        // nothing.
        if (settingsPanel.gameObject.activeInHierarchy)
        {
            return false;
        }

        // Acts on the performed phase, whereas pause acts on started.
        if (ctx.phase == InputActionPhase.Performed)
        {
            PauseMenu.Instance.ReadyDelayCall();
            PauseMenu.Instance.TogglePausePanelCall(PauseMenu.PausePanels.Questlog);
        }

        return true;
    }

    public override bool OnViewLogbookInput(InputAction.CallbackContext ctx)
    {
        if (settingsPanel.gameObject.activeInHierarchy)
        {
            return false;
        }

        if (ctx.phase == InputActionPhase.Performed)
        {
            PauseMenu.Instance.ReadyDelayCall();
            PauseMenu.Instance.TogglePausePanelCall(PauseMenu.PausePanels.LogBook);
        }

        return true;
    }

    public override bool OnViewInventoryInput(InputAction.CallbackContext ctx)
    {
        if (settingsPanel.gameObject.activeInHierarchy)
        {
            return false;
        }

        if (ctx.phase == InputActionPhase.Performed)
        {
            PauseMenu.Instance.ReadyDelayCall();
            PauseMenu.Instance.TogglePausePanelCall(PauseMenu.PausePanels.Inventory);
        }

        return true;
    }

    public override bool OnViewObjectivesInput(InputAction.CallbackContext ctx)
    {
        if (settingsPanel.gameObject.activeInHierarchy)
        {
            return false;
        }

        if (ctx.phase == InputActionPhase.Performed)
        {
            PauseMenu.Instance.ReadyDelayCall();
            PauseMenu.Instance.TogglePausePanelCall(PauseMenu.PausePanels.Map);
        }

        return true;
    }

    public override bool OnPauseInput(InputAction.CallbackContext ctx)
    {
        if (settingsPanel.gameObject.activeInHierarchy)
        {
            return false;
        }

        if (ctx.started)
        {
            PauseMenu.Instance.ReadyDelayCall();
            PauseMenu.Instance.TogglePausePanelCall(PauseMenu.PausePanels.System);
        }
        return true;
    }

    public override bool OnCancelInput(InputAction.CallbackContext ctx)
    {
        return false;
    }

    IEnumerator LateSelect()
    {
        // One frame's wait before snapping; the EventSystem must have a selected object by then.
        yield return null;
        SnapTo(EventSystem.current.currentSelectedGameObject.GetComponent<RectTransform>());
    }
}
