/*
 * Runs the settings menu as a high-priority input listener with four tabs (graphics, audio,
 * controls, accessibility). Navigation either nudges a selected slider or moves the selection, and
 * a held direction repeats through a coroutine. Tab input cycles the visible tab. Select and
 * cancel confirm or revert changes through the settings confirm event, and also answer the
 * reset-to-default and save prompts. The state that links these calls is tabIndex, fromPrompt,
 * canConfirm, confirmCooldown and an input gate that opens 0.2 seconds after OnEnable.
 */
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Interactions;
using UnityEngine.InputSystem.Samples.RebindUI;
using UnityEngine.UI;

public class SettingsPanel : SingletonInputListener<SettingsPanel>
{
    [field: SerializeField]
    public ContrastHandler ContrastHandler { get; private set; }
    [field: SerializeField]
    public SpriteSizeManager SpriteSizeManager { get; private set; }
    [field: SerializeField]
    public AudioModeToggle AudioModeToggle { get; private set; }
    /// <summary>
    /// While the confirmation prompt is active, this is false and most handlers return early
    /// without acting.
    /// </summary>
    public bool AllowInput => !ConfirmationPrompt.IsActive();
    /// <summary>
    /// Slider step per input: value grows by input.x times this speed, so full right at 0.5 adds
    /// 0.5 per step.
    /// </summary>
    [SerializeField, Range(0.1f, 1f)] public float audioSliderSpeed;
    /// <summary>
    /// Used as the modulus when cycling tabs, so it must be positive and should match the four
    /// content panels.
    /// </summary>
    [SerializeField] public int tabCount;
    /// <summary>
    /// Index 0 to 3 maps to graphics, audio, controls and accessibility in SelectTab, OnEnable and
    /// HighlighButton.
    /// </summary>
    [SerializeField] public int tabIndex;
    [SerializeField] private SelectionManager selectionManager;
    [SerializeField] private SettingsConfirmEvent settingConfirmEvent;
    [SerializeField] private GameObject resetToDefaultPanel;
    [SerializeField] private GameObject saveToDefaultPanel;
    [SerializeField] private GameObject graphicsContent;
    [SerializeField] private GameObject audioContent;
    [SerializeField] private GameObject controlContent;
    [SerializeField] private GameObject acessibilityContent;
    [SerializeField] private Selectable graphicsDefaultSelect;
    [SerializeField] private Selectable audioDefaultSelect;
    [SerializeField] private Selectable controlDefaultSelect;
    [SerializeField] private Selectable accessibilityDefaultSelect;
    [SerializeField] private Selectable accessibilitySecondSelect;
    [SerializeField] private GameObject graphicsTab;
    [SerializeField] private GameObject audioTab;
    [SerializeField] private GameObject controlTab;
    [SerializeField] private GameObject acessibilityTab;
    [SerializeField] private PauseMenu MenuManager;
    [SerializeField] private AudioHandler audioHandler;
    [SerializeField] private AccessibilityHandler accessibilityHandler;
    [SerializeField]
    private ScreenBrightnessExtender screenBrightness;
    public AudioHandler AudioHandler => audioHandler;
    [SerializeField]
    private ScreenModeHandler screenMode;
    public ResolutionHandler ResolutionHandler => screenResolution;
    public ScreenModeHandler ScreenModeHandler => screenMode;
    public ScreenBrightnessExtender ScreenBrightnessExtender => screenBrightness;
    [SerializeField]
    private ResolutionHandler screenResolution;
    [SerializeField]
    private SpeedrunTimerController speedrunTimerController;
    public SpeedrunTimerController SpeedrunTimerController => speedrunTimerController;
    public UnityEvent OnSelectRequest;
    public UnityEvent OnTabChanged;
    public UnityEvent OnCloseRequest;
    public UnityEvent OnConfirmCancel;
    [SerializeField] private CanvasGroup settingsCanvasGroup;
    [SerializeField] private Image settingsRayCastBlocker;
    [SerializeField] private ResetBindings[] resetBindingHandlers;
    /// <summary>
    /// Seconds between repeated moves once a held direction starts repeating in HoldMove.
    /// </summary>
    [SerializeField] public float holdInputDelay = 0.1f;
    /// <summary>
    /// When true, HandleSelect runs even during the 0.2 second gate after enabling.
    /// </summary>
    [SerializeField] public bool forceAcceptInputs = true;
    /// <summary>
    /// Counts down in Update. ConfirmButton refreshes the confirmation text only once this reaches
    /// zero, and OnEnable sets it back to 0.5.
    /// </summary>
    private float confirmCooldown = 0.5f;
    /// <summary>
    /// When false, the next ConfirmButton call does nothing except set this back to true.
    /// </summary>
    public bool canConfirm = true;
    /// <summary>
    /// Set when the reset prompt opens or when ClosePanel finds pending changes. While set,
    /// OnCloseRequest is not raised. Cancelling a prompt and OnEnable clear it.
    /// </summary>
    private bool fromPrompt;
    public override int Priority => 900000;
    public override bool DefaultInputConsumption => true;
    private bool _acceptInputs;
    /// <summary>
    /// Holds the running repeat coroutine so a new hold can stop it before starting another.
    /// </summary>
    private Coroutine HoldMoveRoutine;
    /// <summary>
    /// Waits 0.5 seconds of real time, then repeats every holdInputDelay while the action still
    /// reads a non-zero vector. It re-reads the same context on each pass and clears
    /// HoldMoveRoutine when the input returns to zero. Real-time waits keep it working when
    /// timeScale is zero.
    /// </summary>
    private IEnumerator HoldMove(InputAction.CallbackContext ctx)
    {
        yield return new WaitForSecondsRealtime(0.5f);
        Vector2 currentInput = ctx.ReadValue<Vector2>();
        while (currentInput != Vector2.zero)
        {
            var selected = selectionManager.Selected;
            // Horizontal-dominant input on a slider adjusts the slider. Any other input, or no
            // selection (the null check yields false), moves the selection.
            if (Mathf.Abs(currentInput.x) > Mathf.Abs(currentInput.y) && selected?.HasComponent<Slider>() == true)
            {
                MoveSliders(currentInput);
            }
            else
            {
                selectionManager.Move(currentInput);
            }
            yield return new WaitForSecondsRealtime(holdInputDelay);
            currentInput = ctx.ReadValue<Vector2>();
        }
        HoldMoveRoutine = null;
    }
    public override bool OnUINavigationInput(InputAction.CallbackContext ctx)
    {
        if (!AllowInput)
            return false;

        if (ctx.performed)
        {
            // Only hold interactions start the repeat. Any earlier repeat is stopped first so just
            // one runs.
            if (ctx.interaction is HoldInteraction)
            {
                if (HoldMoveRoutine != null)
                    StopCoroutine(HoldMoveRoutine);

                HoldMoveRoutine = StartCoroutine(HoldMove(ctx));
            }
        }

        return true;
    }
    public override bool OnMoveInput(InputAction.CallbackContext ctx)
    {
        if (!AllowInput)
            return false;

        Vector2 input = ctx.ReadValue<Vector2>();

        bool horizontalMovement = Mathf.Abs(input.x) > Mathf.Abs(input.y);
        var selected = selectionManager.Selected;

        // A slider changes only on the started phase, so one press gives one step. Vertical input,
        // non-slider selections and other phases go to NavigateButtons.
        if (horizontalMovement && selected?.HasComponent<Slider>() == true && ctx.started)
            MoveSliders(ctx.ReadValue<Vector2>());
        else
            NavigateButtons(ctx);

        return DefaultInputConsumption;
    }
    private void MoveSliders(Vector2 input)
    {
        selectionManager.Selected.GetComponent<Slider>().value += input.x * audioSliderSpeed;
    }
    /// <summary>
    /// Fades out the old highlight on press start, then lets the selection manager move and shows
    /// and fades in the new item's highlight. It reads Selected without a null check, so a
    /// selection must exist.
    /// </summary>
    private void NavigateButtons(InputAction.CallbackContext ctx)
    {
        if (!AllowInput)
            return;

        if (ctx.started)
        {
            if (selectionManager.Selected.transform.TryFind("HighlightImage", out var image))
                selectionManager.Selected.transform.Find("HighlightImage").GetComponent<CanvasFader>().FadeOut();
        }

        selectionManager.OnMoveInput(ctx);

        if (selectionManager.Selected.transform.TryFind("HighlightImage", out var image1))
        {
            selectionManager.Selected.transform.Find("HighlightImage").gameObject.SetActive(true);
            selectionManager.Selected.transform.Find("HighlightImage").GetComponent<CanvasFader>().FadeIn();
        }
    }
    public override bool OnSelectInput(InputAction.CallbackContext ctx)
    {
        // Only the performed phase counts, so a press confirms once.
        if (!ctx.performed)
            return false;

        HandleSelect();

        return DefaultInputConsumption;
    }
    /// <summary>
    /// Prompts take precedence. With the reset prompt open, select resets the current tab and
    /// confirms. With the save prompt open, it confirms. Otherwise the main confirm runs, but only
    /// if input is allowed and the object is active.
    /// </summary>
    public void HandleSelect()
    {
        if (!_acceptInputs && !forceAcceptInputs)
        {
            Debug.LogError("[SettingsPanel] Return");
            return;
        }

        if (resetToDefaultPanel.activeInHierarchy)
        {
            resetToDefaultPanel.SetActive(false);
            ResetToDefault();
            settingConfirmEvent.ConfirmSettingChanges();
            Debug.LogError("[SettingsPanel] Select");
        }
        else if (saveToDefaultPanel.activeInHierarchy)
        {
            saveToDefaultPanel.SetActive(false);
            settingConfirmEvent.ConfirmSettingChanges();
            Debug.LogError("[SettingsPanel] Saved");
        }
        else if (AllowInput && gameObject.activeSelf)
        {
            Debug.LogError("[SettingsPanel] Select");
            ConfirmButton();
        }
    }
    public void ConfirmButton()
    {
        if (!canConfirm)
        {
            canConfirm = true;
            return;
        }

        OnSelectRequest?.Invoke();

        // Inside the pause menu with nothing changed, it only schedules the menu's ready delay and
        // stops there.
        if (SingletonMB<PauseMenu>.Instance)
        {
            if (!settingConfirmEvent.CheckForChanges())
            {
                SingletonMB<PauseMenu>.Instance.ReadyDelayCall(0.1f);

                return;
            }
        }

        if (confirmCooldown <= 0)
            settingConfirmEvent.UpdateConfirmationText();
    }
    public override bool OnChangeTabInput(InputAction.CallbackContext ctx)
    {
        // Treated the same as moving to the next tab.
        return OnTabNextInput(ctx);
    }
    public override bool OnTabPreviousInput(InputAction.CallbackContext ctx)
    {
        if (!AllowInput)
            return false;

        if (ctx.started)
            MoveTab(-1);

        return DefaultInputConsumption;
    }
    public override bool OnTabNextInput(InputAction.CallbackContext ctx)
    {
        if (!AllowInput)
            return false;

        if (ctx.started)
            MoveTab(1);

        return DefaultInputConsumption;
    }
    public void MoveTab(int direction)
    {
        if (selectionManager.Selected.transform.TryFind("HighlightImage", out var image))
            selectionManager.Selected.transform.Find("HighlightImage").GetComponent<CanvasFader>().FadeOut();

        // Adding tabCount before the modulo keeps the index non-negative: from tab 0 going back
        // with 4 tabs gives (0 - 1 + 4) % 4 = 3.
        SelectTab((tabIndex + direction + tabCount) % tabCount);
    }
    public override bool OnCancelInput(InputAction.CallbackContext ctx)
    {
        // Ignored while a binding is being rebound, and acts only on the performed phase.
        if (!ctx.performed || RebindActionUI.IsRebinding)
            return false;

        StopCoroutine(HandleCancel());
        StartCoroutine(HandleCancel());

        return DefaultInputConsumption;
    }
    /// <summary>
    /// With the reset prompt open, it closes the prompt and shows the settings again without
    /// resetting anything. With the save prompt open, it waits for the revert to finish, then
    /// closes the prompt and reselects the current item. Otherwise it closes the panel.
    /// </summary>
    public IEnumerator HandleCancel()
    {
        if (resetToDefaultPanel.activeInHierarchy)
        {
            resetToDefaultPanel.SetActive(false);
            SettingMasking(true);
            fromPrompt = false;
            yield break;
        }

        else if (saveToDefaultPanel.activeInHierarchy)
        {
            OnSelectRequest?.Invoke();
            // Waiting here keeps the prompt up until the reverted values are in place.
            yield return settingConfirmEvent.RevertSettingChanges();
            saveToDefaultPanel.SetActive(false);
            selectionManager.Select(selectionManager.Selected);
            fromPrompt = false;
            yield break;
        }

        OnSelectRequest?.Invoke();
        ClosePanel();
    }
    public void OnBackButton()
    {
        StopCoroutine(HandleCancel());
        StartCoroutine(HandleCancel());
    }
    public override bool OnResetInput(InputAction.CallbackContext ctx)
    {
        // Returns false when unhandled, because DefaultInputConsumption is true.
        if (!AllowInput || !ctx.performed || !gameObject.activeSelf)
            return !DefaultInputConsumption;

        OpenResetDefaultPanel(open: true);

        return DefaultInputConsumption;
    }
    public void OpenResetDefaultPanel(bool open)
    {
        // A second request while the prompt is already visible changes nothing.
        if (resetToDefaultPanel.activeInHierarchy)
            return;

        fromPrompt = true;
        resetToDefaultPanel.SetActive(open);
        // Hides the settings contents and enables the raycast blocker while the prompt is shown.
        SettingMasking(!open);
    }
    public void ResetToDefault()
    {
        // From HandleSelect the prompt is already hidden, so this call sets fromPrompt and
        // restores the settings. OnCloseRequest is then skipped.
        OpenResetDefaultPanel(open: false);

        if (!fromPrompt)
            OnCloseRequest?.Invoke();

        // Passes the current tab index, so only that tab's reset is requested.
        FNAFSettings.ResetToDefault(tabIndex);
    }
    public void ResetAllBindings()
    {
        for (int i = 0; i < resetBindingHandlers.Length; i++)
        {
            resetBindingHandlers[i].ResetAllBindings();
        }
    }
    /// <summary>
    /// With no pending changes under the pause menu, it turns off the System panel and schedules
    /// the ready delay, leaving this object active. With no pending changes and no pause menu, it
    /// raises OnCloseRequest unless fromPrompt is set, then deactivates. With pending changes, it
    /// shows the confirmation text instead and marks fromPrompt.
    /// </summary>
    public void ClosePanel()
    {
        bool settingChanged = settingConfirmEvent.CheckForChanges();

        if (SingletonMB<PauseMenu>.Instance)
        {
            if (!settingChanged)
            {
                SingletonMB<PauseMenu>.Instance.TogglePanel(PauseMenu.PausePanels.System, false);

                SingletonMB<PauseMenu>.Instance.ReadyDelayCall(0.1f);

                return;
            }
        }

        if (!settingChanged)
        {
            if (!fromPrompt)
                OnCloseRequest?.Invoke();

            gameObject.SetActive(false);
        }
        else
        {
            settingConfirmEvent.UpdateConfirmationText();

            fromPrompt = true;
        }
    }
    /// <summary>
    /// Fades out the current highlight unless the same item is passed, then fades in the highlight
    /// on the given item.
    /// </summary>
    public void Highlight(Selectable selectable)
    {
        if (selectable != selectionManager.Selected)
        {
            if (selectionManager.Selected.transform.TryFind("HighlightImage", out var _))
                selectionManager.Selected.transform.Find("HighlightImage").GetComponent<CanvasFader>().FadeOut();
        }

        if (selectable.transform.TryFind("HighlightImage", out var _))
            selectable.transform.Find("HighlightImage").GetComponent<CanvasFader>().FadeIn();
    }
    /// <summary>
    /// Inputs stay blocked for 0.2 seconds after enabling. The stored tabIndex survives disabling,
    /// so the panel reopens on the last tab with its default selection and only that tab's content
    /// shown.
    /// </summary>
    protected override void OnEnable()
    {
        _acceptInputs = false;
        this.InvokeDelayed(0.2f, () => _acceptInputs = true);

        base.OnEnable();

        HighlighButton(tabIndex);
        SettingMasking(true);

        if (MenuManager != null)
            MenuManager.UpdateButtonsDuringSettings();

        graphicsContent.SetActive(tabIndex == 0);
        audioContent.SetActive(tabIndex == 1);
        controlContent.SetActive(tabIndex == 2);
        acessibilityContent.SetActive(tabIndex == 3);
        confirmCooldown = 0.5f;
        fromPrompt = false;
    }
    public void SelectTab(int index)
    {
        // Choosing the current tab again neither raises OnTabChanged nor resets the selection.
        if (tabIndex == index)
            return;

        tabIndex = index;

        graphicsContent.SetActive(tabIndex == 0);
        audioContent.SetActive(tabIndex == 1);
        controlContent.SetActive(tabIndex == 2);
        acessibilityContent.SetActive(tabIndex == 3);

        OnTabChanged?.Invoke();
        Debug.LogError("SelectTab");
        HighlighButton(tabIndex);
    }
    /// <summary>
    /// Resets all four tab animators to Normal, then highlights the chosen tab and selects its
    /// default item. Accessibility falls back to its second item when the default is inactive. An
    /// index outside 0 to 3 leaves every tab Normal and the selection unchanged.
    /// </summary>
    public void HighlighButton(int index)
    {
        graphicsTab.GetComponent<Animator>()?.Play("Normal");
        audioTab.GetComponent<Animator>()?.Play("Normal");
        controlTab.GetComponent<Animator>()?.Play("Normal");
        acessibilityTab.GetComponent<Animator>()?.Play("Normal");

        switch (index)
        {
            case 0:
                selectionManager.Select(graphicsDefaultSelect);
                graphicsTab.GetComponent<Animator>()?.Play("Highlighted");
                break;

            case 1:
                selectionManager.Select(audioDefaultSelect);
                audioTab.GetComponent<Animator>()?.Play("Highlighted");
                break;

            case 2:
                selectionManager.Select(controlDefaultSelect);
                controlTab.GetComponent<Animator>()?.Play("Highlighted");
                break;

            case 3:
                if (accessibilityDefaultSelect.gameObject.activeInHierarchy)
                    selectionManager.Select(accessibilityDefaultSelect);
                else
                    selectionManager.Select(accessibilitySecondSelect);
                acessibilityTab.GetComponent<Animator>()?.Play("Highlighted");
                break;
        }
    }
    public void ResetAccessibility()
    {
        accessibilityHandler.ResetToDefault();
    }
    /// <summary>
    /// Returns 0 when there is no GameManager, otherwise the sorting order of the parent Canvas.
    /// </summary>
    private int GetParentLayer()
    {
        if (!SingletonMB<GameManager>.Instance)
            return 0;

        return transform.parent.GetComponent<Canvas>().sortingOrder;
    }
    public void ApplySettings()
    {
        FNAFSettings.Run();
    }
    /// <summary>
    /// Unscaled time lets the cooldown run out even while the game is paused.
    /// </summary>
    private void Update()
    {
        if (confirmCooldown > 0)
            confirmCooldown -= Time.unscaledDeltaTime;
    }
    /// <summary>
    /// True shows the settings at full alpha and disables the blocker. False hides them and enables
    /// the blocker image.
    /// </summary>
    public void SettingMasking(bool active)
    {
        settingsRayCastBlocker.enabled = !active;
        settingsCanvasGroup.alpha = active ? 1 : 0;
    }
}
