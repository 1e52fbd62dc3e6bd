/*
 * Tracks the selected UI Selectable and moves it in response to navigation input. Each change
 * fires audio, highlight fades, select/deselect hooks and OnSelectionChanged. Move picks a
 * neighbour from the Selectable's navigation; for items with ExplicitHorizontalNavigation it hands
 * left/right input to HorizontalMovement, which fires the item's events and repeats while held.
 * The Select variants unwrap LayoutGroupNavigation containers and skip non-interactable buttons
 * before calling OnSelected. Input is refused while a ConfirmationPrompt is active, and selection
 * audio stays silent until the end of the frame after enabling.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Interactions;
using UnityEngine.UI;
using UnityEngine.Events;

public class SelectionManager : InputListener
{
    [Tooltip("This is the object that is selected by default when this is enabled")]
    public Selectable Selected;
    [Tooltip("If assigned, the selection frame will receive events when a selection has changed")]
    public SelectionFrame selectionFrame;
    [Tooltip("This will be invoked once whenever the selection changes")]
    public UnityEvent<Selectable> OnSelectionChanged;
    [SerializeField] public UnityEvent OnSelectionAudio;
    bool _FullyDisableMovementInput = false;

    /// <summary>
    /// Set at end of the frame after enabling; until then OnSelected plays no selection audio, so
    /// the initial selection is silent.
    /// </summary>
    public bool FirstFrameHasPassed;

    public void SetMovementDisabled(bool State)
    {
        _FullyDisableMovementInput = State;
    }
    public bool AllowInput
    {
        get => !ConfirmationPrompt.IsActive();
    }

    public override int Priority { get => 100000; }

    public override bool DefaultInputConsumption { get => false; }

    public static SelectionManager Instance { get; protected set; }

    protected override void OnEnable()
    {
        base.OnEnable();

        this.InvokeDelayed(new WaitForEndOfFrame(), () =>
        {
            Select(Selected);
            FirstFrameHasPassed = true;
        });
        Instance = this;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if (Instance == this)
            Instance = null;
    }

    protected void Start()
    {
        // Subscribes the frame's Selectable overload, so the frame tweens to each new selection.
        if (selectionFrame)
            OnSelectionChanged?.AddListener(selectionFrame.Select);
    }

    IEnumerator HoldMove(InputAction.CallbackContext ctx)
    {
        // These waits use scaled time, so the repeat stalls while Time.timeScale is 0.
        yield return new WaitForSeconds(0.5f);
        while (true)
        {
            var r_move = ctx.ReadValue<Vector2>();
            if (r_move == Vector2.zero)
                break;

            // Halving keeps the direction, which is all that Move compares.
            Move(r_move * 0.5f);
            yield return new WaitForSeconds(0.09f);
        }
    }
    public float horizontalMovementCooldown = 0.3f;

    public override bool OnUINavigationInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started && ctx.interaction is HoldInteraction)
        {
            // Stopping all coroutines also ends any running HorizontalMovement repeat.
            StopAllCoroutines();
            StartCoroutine(HoldMove(ctx));
        }

        return true;
    }
    public override bool OnMoveInput(InputAction.CallbackContext ctx)
    {
        if (!AllowInput)
        {
            return false;
        }

        Vector2 move = ctx.ReadValue<Vector2>();

        // Started moves once and restarts the horizontal repeat from the new input; any other
        // phase stops the repeat.
        if (ctx.started)
        {
            Move(move);

            if (horizontalCoroutine != null)
                StopCoroutine(horizontalCoroutine);

            horizontalCoroutine = StartCoroutine(HorizontalMovement(move));
        }
        else
        {
            StopCoroutine(horizontalCoroutine);
            horizontalCoroutine = null;
        }

        return true;
    }
    ExplicitHorizontalNavigation currentSelectedHoriNav = null;
    Coroutine horizontalCoroutine;
    public bool Move(Vector2 input)
    {
        if (!AllowInput || !gameObject.activeInHierarchy || _FullyDisableMovementInput)
            return false;

        if (!Selected)
        {
            Log.Error("SelectionManager.Selected is null");
            return true;
        }

        // The larger axis wins. On a tie such as (0.7, 0.7) the vertical branch runs, and a zero
        // input changes nothing.
        if (Mathf.Abs(input.x) > Mathf.Abs(input.y))
        {
            var horizontalNav = Selected.GetComponent<ExplicitHorizontalNavigation>();
            if (horizontalNav != null && horizontalNav != null)
            {
                // With a navigation delay, input that arrives while the timer runs is swallowed by
                // returning true; otherwise the timer restarts.
                if (horizontalNav.EnableNavigationDelay)
                {
                    if (horizontalNav.DelayTimer.isRunning)
                        return true;
                    horizontalNav.DelayTimer.Reset();
                }

                // Storing the component lets HorizontalMovement fire its left/right events; the
                // selection itself does not change.
                currentSelectedHoriNav = horizontalNav;
            }
            else
            {
                currentSelectedHoriNav = null;
                if (input.x > 0)
                    Select(Selected.navigation.selectOnRight);
                else if (input.x < 0)
                    Select(Selected.navigation.selectOnLeft);
            }

        }
        else if (input.y > 0)
        {
            Select(Selected.navigation.selectOnUp);
        }
        else if (input.y < 0)
        {
            Select(Selected.navigation.selectOnDown);
        }
        return true;
    }

    public IEnumerator HorizontalMovement(Vector2 input)
    {
        // input is the value from the press, so each repeat keeps the same direction until the
        // coroutine is stopped or the component disallows hold.
        while (currentSelectedHoriNav && input.x != 0)
        {
            if (!AllowInput)
                yield break;
            if (input.x > 0)
                currentSelectedHoriNav.OnRightEvent?.Invoke();
            else if (input.x < 0)
                currentSelectedHoriNav.OnLeftEvent?.Invoke();
            // The cooldown uses real time, so this repeat keeps working while the game is paused.
            yield return new WaitForSecondsRealtime(horizontalMovementCooldown);
            if (!currentSelectedHoriNav.AllowHold)
                yield break;
        }
        // Reached only when the loop ends on its own; the yield break exits leave the handle set.
        horizontalCoroutine = null;
    }

    public void Select(Selectable selectable)
    {
        if (selectable == null)
            return;

        // Each LayoutGroupNavigation hands over a child, chosen with the current selection passed
        // in, until a plain Selectable is reached.
        while (selectable && selectable.TryGetComponent(out LayoutGroupNavigation layoutGroup))
            selectable = layoutGroup.GetChild(Selected);

        // The else pairs with the inner if: a selectable is applied unless it is a
        // non-interactable Button, which is silently ignored.
        if (selectable)
            if (selectable is Button button && !button.interactable) { }
        else
        {
            selectable.Select();
            // Also calls the selectable's own OnSelect handler directly, passing no event data.
            selectable.OnSelect(null);
            OnSelected(selectable);
        }
    }
    public void SelectForce(Selectable selectable)
    {
        if (selectable == null)
            return;

        // Same as Select but without unwrapping LayoutGroupNavigation containers.
        if (selectable)
            if (selectable is Button button && !button.interactable) { }
        else
        {
            selectable.Select();
            selectable.OnSelect(null);
            OnSelected(selectable);
        }
    }
    public void SelectNextFrame(Selectable selectable)
    {
        if (selectable == null)
            return;

        UnityEngineExtensions.InvokeDelayed(this, new WaitForEndOfFrame(), () =>
        {
            // Container unwrapping happens at end of frame, against whatever is selected by then.
            while (selectable && selectable.TryGetComponent(out LayoutGroupNavigation layoutGroup))
                selectable = layoutGroup.GetChild(Selected);

            if (selectable)
                if (selectable is Button button && !button.interactable) { }
            else
            {
                selectable.Select();
                selectable.OnSelect(null);
                OnSelected(selectable);
            }
        });
    }
    public void OnSelected(Selectable selectable)
    {
        // Audio plays only after the first frame and only when the selection actually changes.
        if(FirstFrameHasPassed && selectable != Selected)
        {
            OnSelectionAudio?.Invoke();
        }

        // The outgoing item is faded and deselected before Selected is replaced.
        if (Selected && Selected.transform.TryFind("HighlightImage", out var highlightImage))
            Selected.transform.Find("HighlightImage").GetComponent<CanvasFader>()?.FadeOut();

        if (Selected && Selected.HasComponent<ExplicitSelectEvents>())
            Selected.GetComponent<ExplicitSelectEvents>().OnDeselected();

        // Selected is assigned inside the invoke, so listeners receive the new selection and
        // already see it in Selected.
        OnSelectionChanged?.Invoke(Selected = selectable);

        if (Selected && Selected.HasComponent<ExplicitSelectEvents>())
            Selected.GetComponent<ExplicitSelectEvents>().OnSelected();

        if (Selected.transform.TryFind("HighlightImage", out highlightImage))
        {
            // The incoming highlight is activated first so the fade-in runs on an active object.
            Selected.transform.Find("HighlightImage").gameObject.SetActive(true);
            Selected.transform.Find("HighlightImage").GetComponent<CanvasFader>()?.FadeIn();
        }
    }
    public void SelectWithoutAudio(Selectable selectable)
    {
        // Updates Selected and raises OnSelectionChanged only; it skips the OnSelect call, audio,
        // highlight fades and select/deselect hooks.
        while (selectable && selectable.TryGetComponent(out LayoutGroupNavigation layoutGroup))
            selectable = layoutGroup.GetChild(Selected);

        if (selectable && selectable)
            if (selectable is Button button && !button.interactable) { }
        else
        {
            selectable.Select();
            OnSelectionChanged?.Invoke(Selected = selectable);
        }
    }
    public void ReSelect()
    {
        // Unwraps containers in place, replacing Selected itself. OnSelected then runs with the
        // same object, so no audio plays, but the highlight fade and select hooks run again.
        while (Selected && Selected.TryGetComponent(out LayoutGroupNavigation layoutGroup))
            Selected = layoutGroup.GetChild(Selected);

        if (Selected && Selected)
            if (Selected is Button button && !button.interactable) { }
        else
        {
            Selected.Select();

            OnSelected(Selected);
        }
    }

    public void SubmitSelect()
    {
        // Submits with null event data, and only when this manager and the selection are both
        // active.
        if (gameObject.activeInHierarchy && Selected && Selected.IsActive() && Selected.TryGetComponent<ISubmitHandler>(out var submittable))
            submittable.OnSubmit(null);
    }

    public override bool OnSelectInput(InputAction.CallbackContext ctx)
    {
        // Not consumed while a confirmation prompt is open.
        if (ConfirmationPrompt.IsActive())
            return false;

        if (ctx.started && gameObject.activeInHierarchy && Selected)
        {
            // An inactive selection, or one without an ISubmitHandler, falls back to an
            // ExplicitSubmit event if present.
            if (Selected.IsActive() && Selected.TryGetComponent(out ISubmitHandler submittable))
                submittable.OnSubmit(null);
            else if (Selected.HasComponent<ExplicitSubmit>())
                Selected.GetComponent<ExplicitSubmit>().OnSubmit?.Invoke();
        }

        return true;
    }
}
