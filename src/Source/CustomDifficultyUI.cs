/*
 * Drives the custom-difficulty menu, which has a simple panel of preset difficulties and an
 * advanced panel of individual settings, and writes the chosen values into the current GameSave.
 * Input arrives through the SingletonInputListener overrides, is rate-limited by a shared cooldown
 * and blocked once editing has finished, and is then routed to panel switching, slider changes,
 * toggles or the two-step confirm and cancel flow. Whether the post-game star count is above zero
 * decides, at Start and again on every update and save, which rows are shown and which settings
 * are read and written. Presets come from the CustomDifficultySettingScriptableObject array, and
 * on confirm EvaluateDifficulty scores the settings into a difficulty level before SaveValue
 * stores everything and FinishEdit persists the game.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LazyMagic.LazyClasses;
using RenveDor.Localization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using UnityEngine.InputSystem;

public class CustomDifficultyUI : SingletonInputListener<CustomDifficultyUI>
{
    [SerializeField] private SelectionManager selectionManager;

    [SerializeField] private Button startButton;
    [SerializeField] private Button difficultyButton;
    [SerializeField] private Button advancedButton;

    [SerializeField] private CustomDifficultySettingScriptableObject[] customDifficultySettings;

    [Header("Main Panels")]
    [SerializeField] private GameObject difficultyPanel;
    [SerializeField] private GameObject advancedPanel;

    /// <summary>
    /// Index 0 and 1 are the two difficulty buttons that stay visible before the post game, and 2
    /// and 3 are hidden by Start in that case, so the order set in the inspector matters.
    /// </summary>
    [SerializeField, Tooltip("Make sure buttons are in order.")]
    private List<Button> difficultyButtons;

    [Header("Right Panel Texts")]
    [SerializeField] private TMP_Text difficultyDescription;
    [SerializeField] private TMP_Text rightPanelTitle;
    [SerializeField] private TMP_Text rightPanelDescription;

    [SerializeField] private Slider springBonnieAggression;
    [SerializeField] private Slider chicaAggression;
    [SerializeField] private Slider purpleBonnieChance;
    [SerializeField] private Slider freddyChance;
    [SerializeField] private TMP_Text hidingMinigameDifficultyText;
    [SerializeField] private TMP_Text frequentCheckpointsText;
    [SerializeField] private TMP_Text batteryQualityText;
    [SerializeField] private TMP_Text permaDeathText;
    [SerializeField] private TMP_Text noiseMakerBreakableText;
    [SerializeField] private TMP_Text hidingSpotsText;
    [SerializeField] private TMP_Text noiseMakersText;
    [SerializeField] private List<GameObject> hideAndNoisePanels;

    [SerializeField] private Scrollbar scrollBar;
    [SerializeField, Tooltip("Offset the selected position")]
    private float scrollOffsetY = 75f;

    [SerializeField] private RectTransform viewportRectTransform;
    [SerializeField] private RectTransform contentRectTransform;

    [SerializeField] private GameObject confirmationPrompt;
    [SerializeField] private TMP_Text confirmationDescription;

    [Header("Events")]
    [SerializeField] private UnityEvent OnNavigate;
    [SerializeField] private UnityEvent OnFinishEdit;

    /// <summary>
    /// UpdateAdvancedRightPanel reads the entry at Count - 2 for any hiding-spot row and the entry
    /// at Count - 1 for any noise-maker row, so this list needs at least two entries and those two
    /// must stay last.
    /// </summary>
    [Header("NOTE: Last 2 are reserved for hiding and noise maker panels.")]
    [SerializeField] private List<CustomDifficultyText> customDifficultyTexts;

    /// <summary>
    /// Every input override returns DefaultInputConsumption whether or not it acted on the input.
    /// </summary>
    public override int Priority => 500_000;
    public override bool DefaultInputConsumption => true;
    public List<CustomDifficultyText> CustomDifficultyTexts => customDifficultyTexts;

    /// <summary>
    /// AllowInput drops an input whenever Run reports true and resets the timer after each accepted
    /// input. Update also calls Run once per frame.
    /// </summary>
    private Timer inputCooldown = new(0.1f, 1f, true);

    private GameSave gameSave;
    private Selectable lastSelectedDifficulty;

    /// <summary>
    /// Set by FinishEdit. Once it is true, AllowInput and OnMouseScrollInput ignore all further
    /// input for the lifetime of this component.
    /// </summary>
    private bool isFinished;

    /// <summary>
    /// Only written by EvaluateDifficulty, which SaveValue calls just before it stores this as
    /// Difficulty_Level.
    /// </summary>
    private GameSave.CustomDifficulties currentDifficulty;
    /// <summary>
    /// Cast straight to GameSave.CustomDifficulties in ConfirmSimpleDifficulty, so button events
    /// must pass the enum's integer value.
    /// </summary>
    private int pickedDifficulty;
    /// <summary>
    /// Index 0, 1 or 2 shown as Low, Medium or High. It is only used before the post game, where it
    /// selects the preset whose enum value is 3 minus this index.
    /// </summary>
    private int currentPreHidingSpots;
    private int currentPreNoiseMakers;
    private bool isCheckpointFrequent;
    private bool isGoodBatteryQuality;
    private bool isPermadeath;
    private bool isBreakableNoiseMaker;
    /// <summary>
    /// Kept in the range 1 to 3 (Easy, Medium, Hard) by ChangeHidingMinigameDifficulty, and
    /// weighted by 5 in EvaluateDifficulty.
    /// </summary>
    private int currentHidingMinigameDifficulty;

    [SerializeField] private List<CustomDifficultyToggle> isHidingToggled; // 0-2 Locker Rooms, 3-5 Crawlspaces, 6-8 Ventilation Tunnels
    [SerializeField] private List<CustomDifficultyToggle> isNoiseMakerToggled; // 0 Locker, 1 Crawlspace, 2 Office, 3-4 Fuse Room

    /// <summary>
    /// Checked on every call instead of being cached, so a star count written to GlobalSave while
    /// the menu is open changes later branches, but not the layout built in Start.
    /// </summary>
    private bool IsPostGameUnlocked()
    {
        return GlobalSave.Current.GetInt("MaxStarsObtained") > 0;
    }

    /// <summary>
    /// Does the same as PickDifficulty but does not open the confirmation prompt.
    /// </summary>
    public void ChangePickedDifficulty(int value)
    {
        pickedDifficulty = value;
    }
    #region MonoBehaviour
    protected override void Awake()
    {
        gameSave = GameSave.Current;
        base.Awake();
    }

    /// <summary>
    /// Builds the layout once, based on post-game state. Before the post game it hides the extra
    /// rows and rewires navigation. After it, it hides the simplified Low/Medium/High rows and
    /// registers one toggle per hiding spot and noise maker.
    /// </summary>
    private void Start()
    {
        // Automatic navigation could land on rows that were hidden below, so each visible button
        // gets explicit up and down targets. A null target ends the chain at that edge.
        Navigation ExplicitUpdateNavigation(Navigation navigationToUpdate, Selectable selectOnUp, Selectable selectOnDown)
        {
            Navigation navigation = navigationToUpdate;
            navigation.mode = Navigation.Mode.Explicit;
            navigation.selectOnUp = selectOnUp != null ? selectOnUp : null;
            navigation.selectOnDown = selectOnDown != null ? selectOnDown : null;
            return navigation;
        }

        if (!IsPostGameUnlocked())
        {
            // Hide post-game unlocked difficulties
            difficultyButton.transform.parent.SetActive(false);
            difficultyButtons[2].gameObject.SetActive(false);
            difficultyButtons[3].gameObject.SetActive(false);

            // Hide advanced difficulty settings
            chicaAggression.transform.parent.parent.SetActive(false);
            purpleBonnieChance.transform.parent.parent.SetActive(false);
            freddyChance.transform.parent.parent.SetActive(false);
            permaDeathText.transform.parent.parent.SetActive(false);
            noiseMakerBreakableText.transform.parent.parent.SetActive(false);
            hideAndNoisePanels.ForEach(x => x.SetActive(false));

            // Explicitly assign navigation components
            Button difficultyButton0 = difficultyButtons[0];
            Button difficultyButton1 = difficultyButtons[1];
            // With only two difficulty buttons left, up and down both point to the other button,
            // so moving in either direction swaps between them.
            difficultyButton0.navigation = ExplicitUpdateNavigation(difficultyButton0.navigation, difficultyButton1, difficultyButton1);
            difficultyButton1.navigation = ExplicitUpdateNavigation(difficultyButton1.navigation, difficultyButton0, difficultyButton0);

            Button springButton = springBonnieAggression.GetComponentInParent<Button>(true);
            Button hidingButton = hidingMinigameDifficultyText.GetComponentInParent<Button>(true);
            Button checkpointButton = frequentCheckpointsText.GetComponentInParent<Button>(true);
            Button batteryButton = batteryQualityText.GetComponentInParent<Button>(true);
            Button hidingSpotsButton = hidingSpotsText.GetComponentInParent<Button>(true);
            Button noiseMakersButton = noiseMakersText.GetComponentInParent<Button>(true);

            // Chains the visible advanced rows top to bottom: spring aggression, hiding minigame,
            // checkpoints, battery, hiding spots, noise makers. The first row has no up target and
            // the last has no down target.
            springButton.navigation = ExplicitUpdateNavigation(springButton.navigation, null, hidingButton);
            hidingButton.navigation = ExplicitUpdateNavigation(hidingButton.navigation, springButton, checkpointButton);
            checkpointButton.navigation = ExplicitUpdateNavigation(checkpointButton.navigation, hidingButton, batteryButton);
            batteryButton.navigation = ExplicitUpdateNavigation(batteryButton.navigation, checkpointButton, hidingSpotsButton);
            hidingSpotsButton.navigation = ExplicitUpdateNavigation(hidingSpotsButton.navigation, batteryButton, noiseMakersButton);
            noiseMakersButton.navigation = ExplicitUpdateNavigation(noiseMakersButton.navigation, hidingSpotsButton, null);
        }
        else
        {
            hidingSpotsText.transform.parent.parent.SetActive(false);
            noiseMakersText.transform.parent.parent.SetActive(false);

            // Each TMP_Text named "Value" inside a panel becomes one toggle. Panels whose name
            // contains "Hiding" feed isHidingToggled and all other panels feed
            // isNoiseMakerToggled, which makes the panel and object names part of the setup
            // contract.
            foreach (GameObject panel in hideAndNoisePanels)
            {
                foreach (var value in panel.GetComponentsInChildren<TMP_Text>().Where(x => x.name == "Value"))
                {
                    if (panel.name.Contains("Hiding"))
                    {
                        isHidingToggled.Add(new CustomDifficultyToggle(value, false));
                    }
                    else
                    {
                        isNoiseMakerToggled.Add(new CustomDifficultyToggle(value, false));
                    }
                }
            }
        }

        // The text set in the scene is used as the localization key for the first prompt message.
        confirmationDescription.text = LocalizationManager.Get(confirmationDescription.text);
        difficultyButton.animator.SetTrigger("Highlighted");
    }

    private void Update()
    {
        inputCooldown.Run();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Subscribed only while enabled, so the right-hand description follows the selection only
        // while this menu is active.
        selectionManager.OnSelectionChanged.AddListener(UpdateAdvancedRightPanel);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        selectionManager.OnSelectionChanged.RemoveListener(UpdateAdvancedRightPanel);
    }
    #endregion

    #region Inputs
    /// <summary>
    /// Applied by the select, flashlight, move, tab and cancel handlers. The cooldown is reset only
    /// when an input is let through, so a burst of presses yields one action.
    /// </summary>
    private bool AllowInput()
    {
        if (isFinished || inputCooldown.Run()) return false;

        inputCooldown.Reset();
        return true;
    }

    public override bool OnSelectInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started && AllowInput())
        {
            Confirm();
        }

        return DefaultInputConsumption;
    }

    public override bool OnFlashlightInput(InputAction.CallbackContext ctx)
    {
        // Flips whatever Toggle is currently selected. It is disabled while the confirmation
        // prompt is open so the prompt's choice can't be changed underneath it.
        if (ctx.started && AllowInput() && !confirmationPrompt.activeInHierarchy)
        {
            if (selectionManager.Selected is Toggle toggle) toggle.isOn = !toggle.isOn;
        }

        return DefaultInputConsumption;
    }

    /// <summary>
    /// Horizontal movement adjusts a slider only on the started phase, only when the x component is
    /// larger than y, and only when the selected row contains a Slider. For example (0.9, 0.2) on a
    /// slider row adds 0.9 to it.
    /// </summary>
    public override bool OnMoveInput(InputAction.CallbackContext ctx)
    {
        if (AllowInput() && !confirmationPrompt.activeInHierarchy)
        {
            Debug.LogError($"Inputty {ctx.started} {ctx.canceled}");
            Vector2 inputVector = ctx.ReadValue<Vector2>();
            if (ctx.started && Mathf.Abs(inputVector.x) > Mathf.Abs(inputVector.y))
            {
                if (selectionManager.Selected?.HasComponentInChildren<Slider>() == true)
                {
                    MoveSliders(inputVector.x);
                }
            }
        }
        void NavigateButtons(InputAction.CallbackContext ctx)
        {
            selectionManager.OnMoveInput(ctx);
            SnapScrollbar();
            OnNavigate?.Invoke();
        }

        // Runs after the cooldown and prompt checks and outside them, so every move callback is
        // forwarded to the selection manager, followed by a scroll snap and OnNavigate.
        NavigateButtons(ctx);
        return DefaultInputConsumption; 
    }

    public void MoveSliders(float input)
    {
        // Adds the raw input to the slider value. Clamping and whole-number stepping are left to
        // the Slider's own settings.
        selectionManager.Selected.GetComponentInChildren<Slider>().value += input;

        OnNavigate?.Invoke();
    }

    /// <summary>
    /// Does not go through AllowInput, so wheel scrolling skips the cooldown. It still stops after
    /// FinishEdit or while the prompt is open. The scroll amount is passed as the y component of
    /// the move.
    /// </summary>
    public override bool OnMouseScrollInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started && !isFinished && !confirmationPrompt.activeInHierarchy)
        {
            selectionManager.Move(new Vector2 { x = 0, y = ctx.ReadValue<float>() });
            SnapScrollbar();
        }

        return DefaultInputConsumption;
    }

    public override bool OnTabNextInput(InputAction.CallbackContext ctx)
    {
        // Switching panels with tab only works after the post game, because before that the
        // advanced header is hidden by Start.
        if (ctx.started && AllowInput() && !advancedPanel.activeInHierarchy && !confirmationPrompt.activeInHierarchy && IsPostGameUnlocked())
        {
            GoToAdvancedPanel();
        }

        return DefaultInputConsumption;
    }

    public override bool OnTabPreviousInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started && AllowInput() && !difficultyPanel.activeInHierarchy && !confirmationPrompt.activeInHierarchy && IsPostGameUnlocked())
        {
            GoToDifficultyPanel();
        }
        return DefaultInputConsumption;
    }

    public override bool OnCancelInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started && AllowInput())
        {
            Cancel();
        }

        return DefaultInputConsumption;
    }
#endregion 

    /// <summary>
    /// Both panels use two steps: the first press opens the confirmation prompt and a second press
    /// while it is open commits. The panel that is active decides whether a preset or the advanced
    /// values are committed.
    /// </summary>
    public void Confirm()
    {
        if (difficultyPanel.activeInHierarchy)
        {
            if (confirmationPrompt.activeInHierarchy)
            {
                ConfirmSimpleDifficulty();
            }
            else if (!confirmationPrompt.activeInHierarchy)
            {
                confirmationPrompt.SetActive(true);
            }
        }
        else
        {
            if (confirmationPrompt.activeInHierarchy)
            {
                ConfirmAdvancedDifficulty();
            }
            else if (!confirmationPrompt.activeInHierarchy)
            {
                confirmationPrompt.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Backs out one level at a time: close the prompt, then leave the advanced panel, then return
    /// to the title scene.
    /// </summary>
    public void Cancel()
    {
        if (confirmationPrompt.activeInHierarchy)
        {
            CancelConfirmationPrompt();
        }
        else if (advancedPanel.activeInHierarchy)
        {
            GoToDifficultyPanel();
        }
        else if (difficultyPanel.activeInHierarchy)
        {
            SceneManager.LoadScene("ScreenTitle");
        }
    }

    /// <summary>
    /// Restores the difficulty button that was selected before entering the advanced panel, and
    /// swaps the prompt text to the reset wording.
    /// </summary>
    public void GoToDifficultyPanel()
    {
        if (!difficultyPanel.activeInHierarchy)
        {
            difficultyPanel.SetActive(true);
            advancedPanel.SetActive(false);

            // Selects the last selected difficulty
            selectionManager.Select(lastSelectedDifficulty);

            // Change confirmation prompt description
            confirmationDescription.text = LocalizationManager.Get("Are you sure you want to reset to default settings?");

            difficultyButton.animator.SetTrigger("Highlighted");
            advancedButton.animator.SetTrigger("Normal");
        }
    }

    /// <summary>
    /// Each entry reloads the preset that matches the remembered difficulty button, so changes from
    /// an earlier visit to the advanced panel are replaced.
    /// </summary>
    public void GoToAdvancedPanel()
    {
        if (!advancedPanel.activeInHierarchy)
        {
            // Stores which difficulty was selected
            lastSelectedDifficulty = selectionManager.Selected;

            difficultyPanel.SetActive(false);
            advancedPanel.SetActive(true);

            // Change confirmation prompt description
            confirmationDescription.text = LocalizationManager.Get("Are you sure you want to proceed with these difficulty settings?");

            // Reapplies presets
            difficultyButton.animator.SetTrigger("Normal");
            advancedButton.animator.SetTrigger("Highlighted");

            // The preset is chosen by the GameObject name of the remembered button. Any name other
            // than the three listed, including the Creepy button, falls through to Creepy.
            GameSave.CustomDifficulties targettedDifficulty = default;
            if (string.Equals(lastSelectedDifficulty.name, "Nightmare"))
            {
                targettedDifficulty = GameSave.CustomDifficulties.Nightmare;
            }
            else if (string.Equals(lastSelectedDifficulty.name, "Terrifying"))
            {
                targettedDifficulty = GameSave.CustomDifficulties.Terrifying;
            }
            else if (string.Equals(lastSelectedDifficulty.name, "Frightening"))
            {
                targettedDifficulty = GameSave.CustomDifficulties.Frightening;
            }
            else
            {
                targettedDifficulty = GameSave.CustomDifficulties.Creepy;
            }

            UpdateDifficultyValues(targettedDifficulty);

            // Refreshes the animatronic icons after the slider values have been changed by the
            // preset.
            foreach (var animatronicUpdate in advancedPanel.GetComponentsInChildren<AnimatronicIconUpdate>())
            {
                animatronicUpdate.IconChange();
            }

            selectionManager.Select(springBonnieAggression.GetComponentInParent<Button>(true));

            SnapScrollbar();
        }
    }

    /// <summary>
    /// Re-triggers the Highlighted animation on the header that matches the active panel.
    /// </summary>
    public void CheckHeaderButtons()
    {
        if (difficultyPanel.activeInHierarchy)
        {
            difficultyButton.animator.SetTrigger("Highlighted");
        }
        else if (advancedPanel.activeInHierarchy)
        {
            advancedButton.animator.SetTrigger("Highlighted");
        }
    }

    /// <summary>
    /// Stores the choice and opens the prompt. ConfirmSimpleDifficulty applies it only after a
    /// second confirmation.
    /// </summary>
    public void PickDifficulty(int value)
    {
        pickedDifficulty = value;
        if (!confirmationPrompt.activeInHierarchy)
        {
            confirmationPrompt.SetActive(true);
        }
    }

    /// <summary>
    /// Loads the picked preset into the fields and sliders, then re-selects the same button, then
    /// saves and finishes through FinishEdit.
    /// </summary>
    public void ConfirmSimpleDifficulty()
    {
        // Saves last selected button to be highlighted back
        lastSelectedDifficulty = selectionManager.Selected;

        GameSave.CustomDifficulties targettedDifficulty = (GameSave.CustomDifficulties)pickedDifficulty;
        UpdateDifficultyValues(targettedDifficulty);

        // Shows default
        selectionManager.Select(lastSelectedDifficulty);

        FinishEdit();
    }

    private void ConfirmAdvancedDifficulty()
    {
        FinishEdit();
    }

    /// <summary>
    /// On the advanced panel the selection manager re-selects its current item once the prompt
    /// closes, which puts focus back on the row that was being edited.
    /// </summary>
    private void CancelConfirmationPrompt()
    {
        confirmationPrompt.SetActive(false);

        if (advancedPanel.activeInHierarchy)
        {
            selectionManager.ReSelect();
        }
    }

    /// <summary>
    /// Finds the title and description keys for the new selection. Rows whose parent name contains
    /// "Hiding" or "NoiseMaker" share the reserved last two entries, and other rows are matched by
    /// their Selectable. If nothing matches, the panel keeps its previous text.
    /// </summary>
    private void UpdateAdvancedRightPanel(Selectable selected)
    {
        if (selected != null)
        {
            CustomDifficultyText currentDifficulty = null;

            if (selected.transform?.parent?.name.Contains("Hiding") == true)
            {
                currentDifficulty = customDifficultyTexts[customDifficultyTexts.Count - 2];
            }
            else if (selected.transform?.parent?.name.Contains("NoiseMaker") == true)
            {
                currentDifficulty = customDifficultyTexts[customDifficultyTexts.Count - 1];
            }
            else
            {
                currentDifficulty = customDifficultyTexts.Where(x => x.selectable == selected).FirstOrDefault();
            }

            if (currentDifficulty == null)
            {
                return; // Skip if not found
            }

            // The simple panel has only a description field, so the title is shown only on the
            // advanced panel.
            if (difficultyPanel.activeInHierarchy)
            {
                difficultyDescription.text = LocalizationManager.Get(currentDifficulty.description);
            }
            else
            {
                rightPanelTitle.text = LocalizationManager.Get(currentDifficulty.title);
                rightPanelDescription.text = LocalizationManager.Get(currentDifficulty.description);
            }
        }
    }

    /// <summary>
    /// Copies a preset into the sliders, fields and labels. customDifficultySettings must contain
    /// an asset for the requested difficulty, because the result of Array.Find is used without a
    /// null check.
    /// </summary>
    private void UpdateDifficultyValues(GameSave.CustomDifficulties targettedDifficulty)
    {
        CustomDifficultySettingScriptableObject targettedSetting = Array.Find(customDifficultySettings, x => x.customDifficulty == targettedDifficulty);
        if (IsPostGameUnlocked())
        {
            springBonnieAggression.value = targettedSetting.springBonnieAggression;
            chicaAggression.value = targettedSetting.chicaAggression;
            purpleBonnieChance.value = targettedSetting.purpleBonnieChance;
            freddyChance.value = targettedSetting.freddyChance;
            currentHidingMinigameDifficulty = targettedSetting.minigameDifficulty;
            isCheckpointFrequent = targettedSetting.frequentCheckpoints;
            isGoodBatteryQuality = targettedSetting.batteryQuality;
            isPermadeath = targettedSetting.permaDeath;
            isBreakableNoiseMaker = targettedSetting.noiseMakerDurability;

            frequentCheckpointsText.text = LocalizationManager.Get(isCheckpointFrequent ? "High" : "Low");
            batteryQualityText.text = LocalizationManager.Get(isGoodBatteryQuality ? "Name Brand" : "Generic");
            permaDeathText.text = LocalizationManager.Get(isPermadeath ? "On" : "Off");
            noiseMakerBreakableText.text = LocalizationManager.Get(isBreakableNoiseMaker ? "On" : "Off");

            // A step of 0 leaves the 1 to 3 value unchanged and only rewrites its label.
            ChangeHidingMinigameDifficulty(0);

            // A spot starts on only if the preset lists the key "{great-grandparent
            // name}_{grandparent name}" of its Value text. SaveValue builds the same key, so
            // renaming those objects breaks the match in both places.
            foreach (CustomDifficultyToggle hidingSpot in isHidingToggled)
            {
                if (targettedSetting.availableHidingSpots.Contains($"{hidingSpot.valueText.transform.parent.parent.parent.name}_{hidingSpot.valueText.transform.parent.parent.name}"))
                {
                    hidingSpot.isToggled = true;
                    hidingSpot.valueText.text = LocalizationManager.Get("On");
                }
                else
                {
                    hidingSpot.isToggled = false;
                    hidingSpot.valueText.text = LocalizationManager.Get("Off");
                }
            }
            foreach (CustomDifficultyToggle noiseMaker in isNoiseMakerToggled)
            {
                if (targettedSetting.availableNoiseMakers.Contains($"{noiseMaker.valueText.transform.parent.parent.parent.name}_{noiseMaker.valueText.transform.parent.parent.name}"))
                {
                    noiseMaker.isToggled = true;
                    noiseMaker.valueText.text = LocalizationManager.Get("On");
                }
                else
                {
                    noiseMaker.isToggled = false;
                    noiseMaker.valueText.text = LocalizationManager.Get("Off");
                }
            }
        }
        else
        {
            // Update only available properties
            springBonnieAggression.value = targettedSetting.springBonnieAggression;
            currentHidingMinigameDifficulty = targettedSetting.minigameDifficulty;
            isCheckpointFrequent = true;
            isGoodBatteryQuality = targettedDifficulty == GameSave.CustomDifficulties.Creepy;
            currentPreHidingSpots = 2;
            currentPreNoiseMakers = 2;

            frequentCheckpointsText.text = LocalizationManager.Get("High");
            batteryQualityText.text = LocalizationManager.Get(isGoodBatteryQuality ? "Name Brand" : "Generic");

            ChangeHidingMinigameDifficulty(0);
            ChangeHidingSpots(0);
            ChangeNoiseMakers(0);
        }
    }

    /// <summary>
    /// Adds a whole-number step to the slider in the selected row, if it has one.
    /// </summary>
    public void ChangeSliderValue(int x)
    {
        if (selectionManager.Selected.TryGetComponentInChildren(out Slider slider))
        {
            slider.value += x;
        }
    }

    /// <summary>
    /// Moves through Low, Medium and High with wraparound. Adding 3 keeps the modulo non-negative
    /// for a step of -1, so 0 + (-1) + 3 = 2 wraps Low to High.
    /// </summary>
    public void ChangeHidingSpots(int x)
    {
        currentPreHidingSpots = (currentPreHidingSpots + x + 3) % 3;
        if (currentPreHidingSpots == 0)
        {
            hidingSpotsText.text = LocalizationManager.Get("Low");
        }
        else if (currentPreHidingSpots == 1)
        {
            hidingSpotsText.text = LocalizationManager.Get("Medium");
        }
        else if (currentPreHidingSpots == 2)
        {
            hidingSpotsText.text = LocalizationManager.Get("High");
        }
    }

    public void ChangeNoiseMakers(int x)
    {
        currentPreNoiseMakers = (currentPreNoiseMakers + x + 3) % 3;
        if (currentPreNoiseMakers == 0)
        {
            noiseMakersText.text = LocalizationManager.Get("Low");
        }
        else if (currentPreNoiseMakers == 1)
        {
            noiseMakersText.text = LocalizationManager.Get("Medium");
        }
        else if (currentPreNoiseMakers == 2)
        {
            noiseMakersText.text = LocalizationManager.Get("High");
        }
    }


    /// <summary>
    /// Moves through 1 to 3 with wraparound. Shifting by 2 before the modulo and adding 1 after it
    /// maps back into 1 to 3: from 3 a step of +1 gives (3 + 1 + 2) % 3 + 1 = 1, and from 1 a step
    /// of -1 gives (1 - 1 + 2) % 3 + 1 = 3.
    /// </summary>
    public void ChangeHidingMinigameDifficulty(int x)
    {
        currentHidingMinigameDifficulty = ((currentHidingMinigameDifficulty + x + 2) % 3) + 1;
        if (currentHidingMinigameDifficulty == 1)
        {
            hidingMinigameDifficultyText.text = LocalizationManager.Get("Easy");
        }
        else if (currentHidingMinigameDifficulty == 2)
        {
            hidingMinigameDifficultyText.text = LocalizationManager.Get("Medium");
        }
        else if (currentHidingMinigameDifficulty == 3)
        {
            hidingMinigameDifficultyText.text = LocalizationManager.Get("Hard");
        }
    }

    public void ToggleCheckpointFrequency()
    {
        isCheckpointFrequent = !isCheckpointFrequent;
        frequentCheckpointsText.text = LocalizationManager.Get(isCheckpointFrequent ? "High" : "Low");
    }

    public void ToggleBatteryQuality()
    {
        isGoodBatteryQuality = !isGoodBatteryQuality;
        batteryQualityText.text = LocalizationManager.Get(isGoodBatteryQuality ? "Name Brand" : "Generic");
    }

    public void TogglePermadeath()
    {
        isPermadeath = !isPermadeath;
        permaDeathText.text = LocalizationManager.Get(isPermadeath ? "On" : "Off");
    }

    public void ToggleBrekableNoiseMaker()
    {
        isBreakableNoiseMaker = !isBreakableNoiseMaker;
        noiseMakerBreakableText.text = LocalizationManager.Get(isBreakableNoiseMaker ? "On" : "Off");
    }

    /// <summary>
    /// The row is matched through its first child text named "Value", which Start registered. A
    /// selectable without a registered Value text leaves target null. The selection is set again so
    /// focus stays on the toggled row.
    /// </summary>
    public void ToggleHidingSpot(Selectable selectable)
    {
        CustomDifficultyToggle target = isHidingToggled.Find(x => x.valueText == selectable.GetComponentsInChildren<TMP_Text>().Where(a => a.name == "Value").FirstOrDefault());
        target.isToggled = !target.isToggled;
        target.valueText.text = LocalizationManager.Get(target.isToggled ? "On" : "Off");

        selectionManager.Selected = selectable;
    }

    public void ToggleNoiseMaker(Selectable selectable)
    {
        CustomDifficultyToggle target = isNoiseMakerToggled.Find(x => x.valueText == selectable.GetComponentsInChildren<TMP_Text>().Where(a => a.name == "Value").FirstOrDefault());
        target.isToggled = !target.isToggled;
        target.valueText.text = LocalizationManager.Get(target.isToggled ? "On" : "Off");

        selectionManager.Selected = selectable;
    }

    /// <summary>
    /// EvaluateDifficulty has to run first so that currentDifficulty matches the values being
    /// saved.
    /// </summary>
    private void SaveValue()
    {
        EvaluateDifficulty();

        if (IsPostGameUnlocked())
        {
            gameSave.Difficulty_SpringBonnieAggression = (int)springBonnieAggression.value;
            gameSave.Difficulty_ChicaAggression = (int)chicaAggression.value;
            gameSave.Difficulty_PurpleBonnieChance = (int)purpleBonnieChance.value;
            gameSave.Difficulty_FreddyChance = (int)freddyChance.value;
            gameSave.Difficulty_Permadeath = isPermadeath;
            gameSave.Difficulty_BreakableNoiseMakers = isBreakableNoiseMaker;

            // The saved sets are rebuilt from the toggles that are on, using the same parent-name
            // keys the presets use.
            gameSave.Difficulty_AvailableHidingSpots.Clear();
            gameSave.Difficulty_AvailableNoiseMakers.Clear();

            foreach (var hidingSpot in isHidingToggled)
            {
                if (hidingSpot.isToggled)
                {
                    gameSave.Difficulty_AvailableHidingSpots.Add($"{hidingSpot.valueText.transform.parent.parent.parent.name}_{hidingSpot.valueText.transform.parent.parent.name}");
                }
            }

            foreach (var noiseMaker in isNoiseMakerToggled)
            {
                if (noiseMaker.isToggled)
                {
                    gameSave.Difficulty_AvailableNoiseMakers.Add($"{noiseMaker.valueText.transform.parent.parent.parent.name}_{noiseMaker.valueText.transform.parent.parent.name}");
                }
            }
        }
        else
        {
            // Save only available properties
            gameSave.Difficulty_SpringBonnieAggression = (int)springBonnieAggression.value;

            // Copies the preset lists that match the Low/Medium/High choice: High (2) uses the
            // preset with enum value 1 and Low (0) uses the one with enum value 3. The
            // advanced-only values are not written on this path.
            gameSave.Difficulty_AvailableHidingSpots = GetCustomDifficultySetting(x => (int)x.customDifficulty == 3 - currentPreHidingSpots)
                .availableHidingSpots.ToHashSet();
            gameSave.Difficulty_AvailableNoiseMakers = GetCustomDifficultySetting(x => (int)x.customDifficulty == 3 - currentPreNoiseMakers)
                .availableNoiseMakers.ToHashSet();
        }
        gameSave.Difficulty_HidingMinigames = currentHidingMinigameDifficulty;
        gameSave.Difficulty_FrequentCheckpoints = isCheckpointFrequent;
        gameSave.Difficulty_GoodBattery = isGoodBatteryQuality;
        gameSave.Difficulty_Level = currentDifficulty;
    }

    /// <summary>
    /// Blocks further input, stops the start button's animator, fills the save, persists it through
    /// GameLoader and only then raises OnFinishEdit.
    /// </summary>
    public void FinishEdit()
    {
        isFinished = true;
        startButton.GetComponent<Animator>().enabled = false;
        SaveValue();
        GameLoader.SaveGame(false, false);
        OnFinishEdit?.Invoke();
    }

    /// <summary>
    /// Returns null when no asset matches, as Array.Find does.
    /// </summary>
    private CustomDifficultySettingScriptableObject GetCustomDifficultySetting(Predicate<CustomDifficultySettingScriptableObject> predicate)
    {
        return Array.Find(customDifficultySettings, predicate);
    }

    /// <summary>
    /// Evaluates the difficulty based on properties and sets the <see cref="currentDifficulty"/>.
    /// <br />
    /// Note: Smaller the evaluation, easier the difficulty.
    /// </summary>
    private void EvaluateDifficulty()
    {
        #region Evaluate current difficulty level
        // Starts from a base of 13 × 2 + 19 × 1 = 45 and subtracts the weight of each available
        // spot. For example, spring 5, chica 4, purple 10, Freddy 10, Hard minigame, permadeath
        // and generic battery, with 9 hiding spots and 5 noise makers on, give 15 + 8 + 10 + 10 +
        // 15 + 30 + 15 + 45 − 18 − 5 = 125, which is Terrifying.
        float totalDifficulty = 0;
        int hidingSpotWeight = 2; // Higher the weight the easier the difficulty. Toggled off is easier if this is positive.
        int noiseMakerWeight = 1; // ^
        int hidingSpotAmount = 13; // The amount of hiding spots out of reach by the animatronics. by default.
        int noiseMakersAmount = 19; // ^
        if (IsPostGameUnlocked())
        {
            totalDifficulty += (int)springBonnieAggression.value * 3;
            totalDifficulty += (int)chicaAggression.value * 2;
            totalDifficulty += (int)purpleBonnieChance.value;
            totalDifficulty += (int)freddyChance.value;
            totalDifficulty += currentHidingMinigameDifficulty * 5;
            if (!isCheckpointFrequent)
            {
                totalDifficulty += 4;
            }
            if (!isGoodBatteryQuality)
            {
                totalDifficulty += 15;
            }
            if (isPermadeath)
            {
                totalDifficulty += 30;
            }
            if (isBreakableNoiseMaker)
            {
                totalDifficulty += 20;
            }
            totalDifficulty += hidingSpotAmount * hidingSpotWeight + noiseMakersAmount * noiseMakerWeight;
            foreach (var hidingSpot in isHidingToggled)
            {
                totalDifficulty -= hidingSpot.isToggled ? hidingSpotWeight : 0;
            }
            foreach (var noiseMaker in isNoiseMakerToggled)
            {
                totalDifficulty -= noiseMaker.isToggled ? noiseMakerWeight : 0;
            }
        }
        else
        {
            // Here the slider value is added without the int cast used in the other branch. For
            // example, spring 5, Medium minigame, generic battery, and presets listing 9 spots and
            // 5 noise makers give 15 + 10 + 15 + 45 − 18 − 5 = 62, which is Frightening.
            totalDifficulty += springBonnieAggression.value * 3;
            totalDifficulty += currentHidingMinigameDifficulty * 5;
            if (!isCheckpointFrequent)
            {
                totalDifficulty += 4;
            }
            if (!isGoodBatteryQuality)
            {
                totalDifficulty += 15;
            }
            totalDifficulty += hidingSpotAmount * hidingSpotWeight + noiseMakersAmount * noiseMakerWeight;
            totalDifficulty -= GetCustomDifficultySetting(x => (int)x.customDifficulty == 3 - currentPreHidingSpots).availableHidingSpots.Length * hidingSpotWeight;
            totalDifficulty -= GetCustomDifficultySetting(x => (int)x.customDifficulty == 3 - currentPreNoiseMakers).availableNoiseMakers.Length * noiseMakerWeight;
        }

        // The thresholds are checked from the highest down, so each score maps to exactly one
        // level: 170 and above, 105 to below 170, 30 to below 105, and anything lower.
        if (totalDifficulty >= 170)
        {
            currentDifficulty = GameSave.CustomDifficulties.Nightmare;
        }
        else if (totalDifficulty >= 105)
        {
            currentDifficulty = GameSave.CustomDifficulties.Terrifying;
        }
        else if (totalDifficulty >= 30)
        {
            currentDifficulty = GameSave.CustomDifficulties.Frightening;
        }
        else
        {
            currentDifficulty = GameSave.CustomDifficulties.Creepy;
        }

        Debug.Log($"[CustomDifficulty] Final Score: {totalDifficulty}");
        #endregion
    }

    /// <summary>
    /// Scrolls the advanced list only when the selected row leaves the middle band of the viewport.
    /// With a 500-unit viewport that means the row's local y is below -425 or above -75.
    /// </summary>
    private void SnapScrollbar()
    {
        if (!advancedPanel.activeInHierarchy || confirmationPrompt.activeInHierarchy)
        {
            return;
        }

        // Forces a layout pass first so that the row positions read below reflect the latest
        // navigation.
        Canvas.ForceUpdateCanvases();
        RectTransform targetRT = selectionManager.Selected.GetRectTransform();

        // When the row is near the bottom, the content is moved so the row's lower half sits
        // scrollOffsetY above the viewport's bottom edge.
        if (viewportRectTransform.InverseTransformPoint(targetRT.position).y < -viewportRectTransform.GetHeight() * 0.85f)
        {
            contentRectTransform.anchoredPosition = new Vector2(
            contentRectTransform.anchoredPosition.x,
            viewportRectTransform.InverseTransformPoint(contentRectTransform.position).y
            - viewportRectTransform.InverseTransformPoint(targetRT.position).y - targetRT.GetHeight() / 2
            - viewportRectTransform.GetHeight() + scrollOffsetY);
        }
        else if (viewportRectTransform.InverseTransformPoint(targetRT.position).y > -viewportRectTransform.GetHeight() * 0.15f)
        {
            contentRectTransform.anchoredPosition = new Vector2(
            contentRectTransform.anchoredPosition.x,
            viewportRectTransform.InverseTransformPoint(contentRectTransform.position).y
            - viewportRectTransform.InverseTransformPoint(targetRT.position).y - targetRT.GetHeight() / 2
            - scrollOffsetY);
        }
    }

    #region Helpers
    /// <summary>
    /// Links a selectable row to the localization keys shown in the right panel when that row is
    /// selected.
    /// </summary>
    [Serializable]
    public class CustomDifficultyText
    {
        public Selectable selectable;
        public string title;
        public string description;
    }

    /// <summary>
    /// One hiding-spot or noise-maker switch. The Value text is its display, the key used to find
    /// it in ToggleHidingSpot and ToggleNoiseMaker, and the anchor whose ancestor names form its
    /// save key.
    /// </summary>
    [Serializable]
    private class CustomDifficultyToggle
    {
        /// <summary>
        /// Textbox to toggle
        /// </summary>
        public TMP_Text valueText;
        public bool isToggled;

        public CustomDifficultyToggle(TMP_Text valueText, bool isToggled)
        {
            this.valueText = valueText;
            this.isToggled = isToggled;
        }
    }
    #endregion
}
