/*
 * Runs the save-slot menu. LoadSaveData starts a coroutine that waits for GameLoader to load every
 * save, then fills each slot item with night, location, date and difficulty or an "Empty"
 * placeholder, reorders the slots newest first and links them with explicit up/down navigation. As
 * an input listener it forwards move and scroll input to the selection manager and snaps the
 * scroll view to the selection, or scrolls the difficulty preview's scrollbar while that preview
 * is open. Cancel, select, delete and flashlight input open and close the delete prompt and the
 * difficulty preview in layers, and focus returns to the remembered slot when the preview closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MoreMountains.Feedbacks;
using NoxLibrary;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class SaveSlotPanel : SingletonInputListener<SaveSlotPanel>
{
    UnityEvent OnSlotSelect;

    [SerializeField] private SelectionManager selectionManager;
    /// <summary>
    /// These are indexed by save slot number: a save whose key is N fills the button at index N.
    /// </summary>
    [SerializeField] private SaveSlotItem[] SaveSlotButtons;
    [SerializeField] private GameObject panel, deletePrompt, deleteButtonPrompt, customDifficultyPreview, customDifficultyPreviewButtonPrompt;

    /// <summary>
    /// The difficulty preview and its prompt are offered only once the global save records more
    /// than zero stars.
    /// </summary>
    private bool CanShowDifficulty => GlobalSave.Current.GetInt("MaxStarsObtained", 0) > 0;

    private SaveSlotItem selectedSaveSlot;
    /// <summary>
    /// This array runs parallel to SaveSlotButtons and stays null until the first load finishes.
    /// </summary>
    private ISaveSlot[] saveSlotInfos;

    [SerializeField]
    private Scrollbar scrollbar;
    [SerializeField]
    private ScrollRect scrollRect;
    [SerializeField]
    private RectTransform contentPanel;
    private Selectable lastSelectedSlot;

    public bool HasSaveInfo(int i)
    {
        if (saveSlotInfos == null)
        {
            LoadSaveData();
        }
        // A slot holding the disabled placeholder counts as empty. Because loading runs in a
        // coroutine, the array can still be null right after LoadSaveData is called, and then this
        // returns false. The index i must be below the slot count.
        return saveSlotInfos != null && saveSlotInfos[i] != null && saveSlotInfos[i] is not SaveSlotInfoDisabled;
    }

    public override int Priority => 400_000;
    public override bool DefaultInputConsumption => true;

    protected override void OnEnable()
    {
        base.OnEnable();
        LoadSaveData();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Both coroutine handles are cleared, not just stopped, because a stale _loading would
        // make LoadSaveData return early on the next enable and never reload.
        if (_loading != null)
        {
            StopCoroutine(_loading);
            _loading = null;
        }
        if (_gameLoaderLoadAll != null)
        {
            StopCoroutine(_gameLoaderLoadAll);
            _gameLoaderLoadAll = null;
        }
    }

    void Start()
    {
        if (selectionManager)
        {
            selectionManager.OnSelectionChanged.AddListener(OnSelectionChanged);
        }
        StartCoroutine(SelectFirstChild());
    }

    public IEnumerator SelectFirstChild()
    {
        // After a half-second delay, it falls back to the first content child only if the current
        // selection has been hidden, then refreshes the prompts for whatever is selected.
        yield return new WaitForSeconds(0.5f);

        if (selectionManager && !selectionManager.Selected.gameObject.activeInHierarchy)
        {
            selectionManager.Select(contentPanel.GetChild(0).GetComponent<Selectable>());
        }
        OnSelectionChanged(selectionManager.Selected);
    }

    Coroutine _loading, _gameLoaderLoadAll;
    public void LoadSaveData()
    {
        // Only one load runs at a time, and calls made while a load is running are dropped.
        if (_loading != null) { return; }

        _loading = StartCoroutine(LoadingSaveData());
    }
    private IEnumerator LoadingSaveData()
    {
        // The GameLoader load is kept in its own handle so that OnDisable can stop it as well.
        _gameLoaderLoadAll = StartCoroutine(GameLoader.LoadAllAsync());
        yield return new WaitUntil(() => GameLoader.LoadingComplete);
        _gameLoaderLoadAll = null;

        // The array is sized to the button count, or five if there is no button array. Every entry
        // starts as an "Empty" placeholder so that slots without a save still get info.
        saveSlotInfos = new ISaveSlot[SaveSlotButtons?.Length ?? 5];
        for (int i = 0; i < saveSlotInfos.Length; i++)
        {
            saveSlotInfos[i] = new SaveSlotInfoDisabled("Empty", "", "", "");
        }

        foreach (var button in SaveSlotButtons)
        {
            button.ClearSlot();
        }

        foreach (KeyValuePair<byte, GameSave> save in GameLoader.GameSaves)
        {
            // A null save restarts the load. The guard is cleared before LoadSaveData is called,
            // because otherwise that call would return at once, and then this run ends.
            if (save.Value == null)
            {
                StopCoroutine(_loading);
                _loading = null;
                LoadSaveData();
                yield break;
            }
            // Keys past the slot count are skipped rather than written out of range.
            if (save.Key < saveSlotInfos.Length)
            {
                var night = save.Value.TimePrefix + " " + save.Value.DayNumber;
                var location = save.Value.Location;
                var difficulty = save.Value.Difficulty_Level.ToString();
                saveSlotInfos[save.Key] = new SaveSlotInfo(night, location, save.Value.SaveDate.ToString(), difficulty);
                Log.Message(saveSlotInfos[save.Key].night + " " + saveSlotInfos[save.Key].location + " " + saveSlotInfos[save.Key].date);
            }

            if (save.Key < SaveSlotButtons.Length)
            {
                SaveSlotButtons[save.Key].DateTime = save.Value.SaveDate;
            }
        }

        SaveSlotItem[] sortedList = new SaveSlotItem[SaveSlotButtons.Length];
        for (int i = 0; i < SaveSlotButtons.Length; i++)
        {
            SaveSlotButtons[i].SetSaveSlotInfo(saveSlotInfos[i]);
            sortedList[i] = SaveSlotButtons[i];
        }

        // ***Sort the save button by newest date first
        Array.Sort(sortedList, (x, y) => DateTime.Compare(x.DateTime, y.DateTime));
        // Array.Sort above is ascending, so moving each slot to first sibling in turn leaves the
        // newest on top: dates 1, 2 and 3 give the sibling order 3, 2, 1.
        foreach (SaveSlotItem saveSlotButton in sortedList)
        {
            saveSlotButton.transform.SetAsFirstSibling();
        }

        // This picks buttons by name in their new hierarchy order and links neighbours without
        // wrapping, so the first button has no up target and the last has no down target.
        var selectableButtons = contentPanel.GetComponentsInChildren<Button>().Where(x => x.name.Contains("SaveButton")).ToArray();
        for (int i = 0; i < selectableButtons.Length; i++)
        {
            Navigation nav = new Navigation();
            nav.mode = Navigation.Mode.Explicit;

            if (i > 0) { nav.selectOnUp = selectableButtons[i - 1]; }
            if (i < selectableButtons.Length - 1) { nav.selectOnDown = selectableButtons[i + 1]; }

            selectableButtons[i].navigation = nav;
        }

        selectionManager.Select(contentPanel.GetChild(0).GetComponent<Selectable>());
        OnSelectionChanged(selectionManager.Selected);

        if (scrollbar)
        {
            IsOnTop = true;
        }

        // The guard is cleared last so that later LoadSaveData calls can start a new load.
        _loading = null;
    }

    public void SnapTo(RectTransform target)
    {
        // Elasticity is zeroed so the ScrollRect does not spring the content back, and the
        // canvases are updated so that the positions read below are current.
        scrollRect.elasticity = 0;
        Canvas.ForceUpdateCanvases();

        // This sets anchoredPosition.y to how far the content pivot sits above the target in
        // scroll-rect space, which places the target where the content pivot rests at
        // anchoredPosition zero. For example, content at y 100 and a target at y -200 give 300.
        contentPanel.anchoredPosition =
            new Vector2(contentPanel.anchoredPosition.x,
            (((Vector2)scrollRect.transform.InverseTransformPoint(contentPanel.position)).y
            - ((Vector2)scrollRect.transform.InverseTransformPoint(target.position)).y
            ));
    }

    /// <summary>
    /// These flags track whether the scrollbar was seen at its ends (value 1 is the top, 0 the
    /// bottom). Each flag is cleared when input moves away from that end, and SnapTo is skipped
    /// only while both flags are set.
    /// </summary>
    private bool IsOnTop,
    IsOnBottom;
    public override bool OnMoveInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started)
        {
            if (!customDifficultyPreview.activeInHierarchy)
            {
                selectionManager.OnMoveInput(ctx);

                if (scrollbar && scrollbar.value == 1)
                {
                    IsOnTop = true;
                }
                else if(scrollbar && scrollbar.value == 0){
                    IsOnBottom = true;
                }

                if (scrollbar && IsOnTop && ctx.ReadValue<Vector2>().y < 0)
                {
                    IsOnTop = false;
                }else if(scrollbar && IsOnBottom && ctx.ReadValue<Vector2>().y > 0){
                    IsOnBottom = false;
                }

                if(!IsOnBottom || !IsOnTop)
                SnapTo(selectionManager.Selected.GetComponent<RectTransform>());
            }
            else if (customDifficultyPreview.activeInHierarchy)
            {
                // Scroll through difficulty details
                if(selectionManager.Selected is Scrollbar selected)
                {
                    // This steps the preview scrollbar by a tenth per unit of vertical input and
                    // keeps it within 0..1, so 0.95 with an input of 1 becomes 1.
                    selected.value = Mathf.Clamp(selected.value += ctx.ReadValue<Vector2>().y * 0.1f, 0f, 1f);
                }
            }
            
        }
        return DefaultInputConsumption;
    }

    public override bool OnMouseScrollInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started)
        {
            if (!customDifficultyPreview.activeInHierarchy)
            {
                // The wheel value is fed to the selection manager as a vertical move, so scrolling
                // steps the selection the same way the move input does.
                selectionManager.Move(new Vector2
                {
                    x = 0,
                    y = ctx.ReadValue<float>()
                });

                if (scrollbar && scrollbar.value == 1)
                {
                    IsOnTop = true;
                }
                else if(scrollbar && scrollbar.value == 0){
                    IsOnBottom = true;
                }

                if (scrollbar && IsOnTop && ctx.ReadValue<float>() < 0)
                {
                    IsOnTop = false;
                }else if(scrollbar && IsOnBottom && ctx.ReadValue<float>() > 0){
                    IsOnBottom = false;
                }

                if(!IsOnBottom || !IsOnTop)
                SnapTo(selectionManager.Selected.GetComponent<RectTransform>());
            }
            else if (customDifficultyPreview.activeInHierarchy)
            {
                // Scroll through difficulty details
                if(selectionManager.Selected is Scrollbar selected)
                {
                    // The wheel delta is first clamped to -1..1, so any notch moves the scrollbar
                    // by at most 0.1; a delta of 120 starting from 0.5 gives 0.6.
                    selected.value = Mathf.Clamp(
                        selected.value += 
                        Mathf.Clamp(ctx.ReadValue<float>(), -1f, 1f) * 0.1f, 0f, 1f
                    );
                }
            }
        }
        return true;
    }

    public override bool OnCancelInput(InputAction.CallbackContext ctx)
    {
        // Cancel, delete and flashlight act on the performed phase, while select and move act on
        // started.
        if (ctx.performed)
        {
            HandleCancelInput();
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
    public override bool OnDeleteSaveInput(InputAction.CallbackContext ctx)
    {
        if (ctx.performed)
        {
            HandleDeleteSaveInput();
        }
        return DefaultInputConsumption;
    }

    public override bool OnFlashlightInput(InputAction.CallbackContext ctx)
    {
        if (ctx.performed)
        {
            if (CanShowDifficulty)
            {
                HandleDifficultyPreviewInput();
            }
        }
        return DefaultInputConsumption;
    }

    public void HandleCancelInput()
    {
        // Only the innermost open layer is closed: first the delete prompt, then the difficulty
        // preview, then the whole panel.
        if (deletePrompt.activeInHierarchy)
        {
            deletePrompt.SetActive(false);
        }
        else if(customDifficultyPreview.activeInHierarchy)
        {
            // Exit 
            customDifficultyPreview.SetActive(false);
            selectionManager.Select(lastSelectedSlot);
        }
        else
        {
            panel.SetActive(false);
        }
    }

    public void HandleSelectInput()
    {
        // Select a save slot
        if (selectionManager.Selected is Button button)
        {
            // The click is invoked before the delete check. Deletion happens only while the delete
            // prompt is open over a slot that has a save.
            button.onClick?.Invoke();
        }

        if (selectionManager.Selected.TryGetComponent(out SaveSlotItem saveSlotItem) && HasSaveInfo(saveSlotItem.SaveSlotNumber))
        {
            if (deletePrompt.activeInHierarchy)
            {
                // Delete selected save slot
                DeleteSelectedInput();
            }
        }
    }

    public void HandleDeleteSaveInput()
    {
        // Open Delete Savefile Confirmation
        if (selectionManager.Selected.TryGetComponent(out SaveSlotItem saveSlotItem) && HasSaveInfo(saveSlotItem.SaveSlotNumber))
        {
            // The prompt opens only for slots with a save, and an empty slot ignores the input.
            if (!deletePrompt.activeInHierarchy)
            {
                deletePrompt.SetActive(true);
            }
        }
    }

    public void SetSelectedButton(SaveSlotItem item)
    {
        // This is stored separately from the current selection, and DeleteSelectedInput deletes
        // this item, not whatever is currently selected.
        selectedSaveSlot = item;
    }

    public void DeleteSelectedInput()
    {
        if (selectedSaveSlot)
        {
            // The index is found by reference, so selectedSaveSlot must be one of SaveSlotButtons.
            var i = SaveSlotButtons.ToList().IndexOf(selectedSaveSlot);

            // Delete the selected index's save
            SaveSlotButtons[i].ClearSlot();
            // The slot is shown as empty before GameLoader deletes it, and re-raising the
            // selection change hides its delete and difficulty prompts.
            saveSlotInfos[i] = new SaveSlotInfoDisabled("Empty", "", "", "");
            SaveSlotButtons[i].SetSaveSlotInfo(saveSlotInfos[i]);
            selectionManager.OnSelectionChanged.Invoke(selectionManager.Selected);
            GameLoader.DeleteGame(i);
            Debug.Log($"Deleted Saved Game: index: {i}");
            deletePrompt.SetActive(false);
            // The data is reloaded so that slot order and navigation reflect the deletion.
            LoadSaveData();

            // Close the panel if all saves are deleted
            this.InvokeDelayed(new WaitUntil(() => GameLoader.LoadingComplete), () =>
            {
                if (GameLoader.HasAllSlotsEmpty())
                {
                    panel.SetActive(false);
                }
            });
        }
    }

    public void HandleDifficultyPreviewInput()
    {
        // Input is ignored while the delete prompt is open; otherwise this toggles the preview.
        if (deletePrompt.activeInHierarchy) return;
        if (!customDifficultyPreview.activeInHierarchy)
        {
            if (selectionManager.Selected.TryGetComponent(out SaveSlotItem slotItem) && HasSaveInfo(slotItem.SaveSlotNumber))
            {
                // The current slot is set before GameSave.Current is read for the preview. The
                // clamp allows 0..Length, so with five buttons a slot number of 9 becomes 5.
                GameLoader.CurrentSaveSlot = (byte)Mathf.Clamp(slotItem.SaveSlotNumber, 0, SaveSlotButtons.Length);
                customDifficultyPreview.SetActive(true);
                customDifficultyPreview.GetComponent<CustomDifficultyPreview>().UpdateUI(GameSave.Current);
                // The slot is remembered so that cancel or a second toggle can return focus to it.
                // Its Highlighted trigger keeps it looking selected while focus sits on the
                // preview scrollbar.
                lastSelectedSlot = selectionManager.Selected;
                selectionManager.Select(customDifficultyPreview.GetComponentInChildren<Scrollbar>());

                lastSelectedSlot.GetComponent<Button>().animator.SetTrigger("Highlighted");
            }
        }
        else
        {
            customDifficultyPreview.SetActive(false);
            selectionManager.Select(lastSelectedSlot);
        }
    }

    public virtual void OnSelectionChanged(Selectable selectable)
    {
        // Non-slot selectables leave both prompts as they were. The delete prompt needs a save,
        // and the difficulty prompt also needs CanShowDifficulty.
        if (selectable.TryGetComponent(out SaveSlotItem slot))
        {
            customDifficultyPreviewButtonPrompt.SetActive(HasSaveInfo(slot.SaveSlotNumber) && CanShowDifficulty);
            deleteButtonPrompt.SetActive(HasSaveInfo(slot.SaveSlotNumber));
        }
    }

    /// <summary>
    /// The value is clamped to 0..Length inclusive before narrowing to byte: 7 with five buttons
    /// becomes 5, and -2 becomes 0.
    /// </summary>
    public void SelectSlotInt(int slot) => SelectSlot((byte)Mathf.Clamp(slot, 0, SaveSlotButtons.Length));

    public void SelectSlot(byte slot)
    {
        // OnSlotSelect is raised only after the slot is set, so its listeners read the new
        // CurrentSaveSlot.
        GameLoader.CurrentSaveSlot = slot;
        OnSlotSelect?.Invoke();
        SpeedrunTimerMB.Instance.Display(false);
    }

    private string GetChapter(GameSave save)
    {
        return save.TimePrefix + " " + save.DayNumber;
    }
    private string GetLocation(GameSave save)
    {
        return save.Location;
    }
    private string GetDifficulty(GameSave save)
    {
        return save.Difficulty_Level.ToString();
    }
}

/// <summary>
/// This marks a real save. It differs from SaveSlotInfoDisabled only in disabled, and HasSaveInfo
/// tells the two apart by type.
/// </summary>
public struct SaveSlotInfo : ISaveSlot
{
    public SaveSlotInfo(string night, string location, string date, string difficulty)
    {
        this.night = night;
        this.location = location;
        this.date = date;
        this.difficulty = difficulty;
    }

    public bool disabled => false;
    public string night { get; }
    public string location { get; }
    public string date { get; }
    public string difficulty { get; }
}
/// <summary>
/// This is the placeholder for an empty slot, built here with "Empty" and blank strings.
/// </summary>
public struct SaveSlotInfoDisabled : ISaveSlot
{
    public SaveSlotInfoDisabled(string night, string location, string date, string difficulty)
    {
        this.night = night;
        this.location = location;
        this.date = date;
        this.difficulty = difficulty;
    }

    public bool disabled => true;
    public string night { get; }
    public string location { get; }
    public string date { get; }
    public string difficulty { get; }
}
