/*
 * Runs the in-game pause menu: opening and closing it, switching between its tab panels, and
 * driving the four-option system page. Input handlers registered with GameInput gate themselves
 * with CanPress and the ready flag, then call TogglePausePanelCall. That call runs the
 * TogglePauseGame coroutine, which either opens the menu onto a tab or plays the exit animation
 * and tears the menu down. While the menu is open, a second set of handlers for tabbing, moving
 * and selecting is registered; it is removed when the menu closes or when a settings or
 * achievements page takes over. _ActivePanel, _SelectedAlternatePanel and the _PauseMenuPanelsD
 * lookup built in Start are the state every path reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LazyMagic.LazyClasses;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PauseMenu : SingletonMB<PauseMenu>
{
    /// <summary>
    /// Per-tab settings: the content object, the animator of its tab button, and flags read by
    /// TogglePanel and IterateThroughTabs.
    /// </summary>
    [System.Serializable]
    public class PausePanelData
    {
        public GameObject panel;
        public Animator panelButton;
        /// <summary>
        /// When true, TogglePanel selects the tab but leaves its content hidden unless it is called
        /// with Override.
        /// </summary>
        public bool shouldWaitForInput;
        /// <summary>
        /// Only decides whether speedrun checkpoints are hidden (true) or shown (false) while this
        /// tab is active.
        /// </summary>
        public bool pauseSpeedrunTimer;

        /// <summary>
        /// Tabs with this set are stepped over by IterateThroughTabs; EnablePanel and DisablePanel
        /// rewrite it at runtime.
        /// </summary>
        public bool shouldSkip;
    }

    /// <summary>
    /// Number of PausePanels values except None, computed in Start; with the seven values declared
    /// below it is 6, the modulus used for tab cycling.
    /// </summary>
    private int _TotalPanels;
    /// <summary>
    /// Gate read by CanPress; it is advanced every frame in Update and reset after each accepted
    /// press.
    /// </summary>
    private Timer inputCooldown = new (0.1f, 1, true);
    /// <summary>
    /// Root object of the whole menu; it is not in _PauseMenuPanelsD, and whether it is active
    /// decides open versus close.
    /// </summary>
    [SerializeField] private PausePanelData _PausePanel;
    [SerializeField] private PausePanelData _InventoryPanel;
    [SerializeField] private PausePanelData _MapPanel;
    [SerializeField] private PausePanelData _SketchPanel;
    [SerializeField] private PausePanelData _SettingsPanel;
    [SerializeField] private PausePanelData _LogBook;
    [SerializeField] private PausePanelData _Questlog;
    [SerializeField] private Button inventoryTabButton;
    [SerializeField] private GameObject _ExitPanelConfirmationScreen;
    /// <summary>
    /// Set from outside through OverrideDisableInput; blocks move and select handling.
    /// </summary>
    private bool _DisableInput;

    /// <summary>
    /// True while either exit prompt is showing; the tab, move and low-priority cancel handlers
    /// back off while it holds.
    /// </summary>
    private bool _ExitConfirmationActive()
    {
        return _ExitGamePrompt.gameObject.activeSelf || _ExitToMainMenuPrompt.gameObject.activeSelf;
    }
    /// <summary>
    /// True when the menu root is hidden; tab switching happens only while it is false.
    /// </summary>
    private bool pausePanelCleared;
    public bool IsPausePanelCleared => pausePanelCleared;
    /// <summary>
    /// Raised while a close is under way so ExitToMainMenu and ExitGame ignore requests made
    /// mid-close.
    /// </summary>
    private bool _PausePanelClosing;
    public bool pausePanelClosing => _PausePanelClosing;
    /// <summary>
    /// First set by SetReadyOnStart, then cleared for a short realtime window by ReadyDelay after
    /// each menu toggle.
    /// </summary>
    private bool ready;

    //Input Register System; Specific Inputs
    public Action OnPause;
    public Action OnUnPause;

    private Animator _Anim;

    /// <summary>
    /// The integer values matter: IterateThroughTabs cycles tabs by arithmetic on them, and
    /// TogglePanel(int) casts straight to this enum.
    /// </summary>
    public enum PausePanels
    {
        None,
        Inventory,
        Map,
        LogBook,
        Questlog,
        Sketchbook,
        System,
        
    }
    /// <summary>
    /// The tab currently shown, or None before any tab has been chosen.
    /// </summary>
    [SerializeField] private PausePanels _ActivePanel;
    private bool _WaitingOnSelectInput;
    
    /// <summary>
    /// Names that TryOpenPanel matches against incoming strings; the switch there relies on this
    /// order.
    /// </summary>
    public enum PausePanelUtilities
    {
        OpenInventory,
        OpenMap,
        OpenLogBook,
        OpenQuestlog,
        OpenSketchbook,
        OpenSettings
    }
    [SerializeField] private GameObject DisabledSettingPanel;
    //System Panel Button References
    [SerializeField] private RectTransform _Settings;
    [SerializeField] private RectTransform _Achievements;
    [SerializeField] private RectTransform _ExitToMainMenuPrompt;
    [SerializeField] private RectTransform _ExitGamePrompt;
    [SerializeField] private RectTransform _AlternativePanelSelector;
    /// <summary>
    /// The option slots of the system page, indexed 0 settings, 1 achievements, 2 exit to main
    /// menu, 3 quit, matching HandleSelectInput and HighlightAlternateOption.
    /// </summary>
    [SerializeField] private List<RectTransform> _AlternativePanels = new List<RectTransform>();
    [SerializeField] private List<SelectUISimulator> _AlternativePanelsSelectSimulator = new List<SelectUISimulator>();
    [SerializeField] private Animator _SettingsButton;
    [SerializeField] private Animator _AchievementsButton;
    [SerializeField] private Animator _MainMenuButton;
    [SerializeField] private Animator _ExitButton;
    [SerializeField] private GameObject _VFX_Vignette;
    /// <summary>
    /// Index into the two lists above of the highlighted system option; it is -1 after OnEnable
    /// until a highlight happens.
    /// </summary>
    [SerializeField] private int _SelectedAlternatePanel;
    [SerializeField] private SketchbookPanel _SketchbookScript;

    [SerializeField] private List<GameObject> objectsToDisableOnSettingsOpen;
    [SerializeField] private UnityEvent OnSettingOpen;
    [SerializeField] private UnityEvent OnAchievementsOpen;
    [SerializeField] private UnityEvent _OnMapOpen;
    [SerializeField] private UnityEvent _OnSketchbookpen;
    [SerializeField] private UnityEvent _OnInventoryOpen;
    [SerializeField] private UnityEvent _OnLogBookOpen;
    [SerializeField] private UnityEvent _OnQuestlogOpen;
    [SerializeField] private UnityEvent OnPauseEvent;
    [SerializeField] private UnityEvent _OnAlternatePanelHighlighted;
    [SerializeField] private UnityEvent _ExitToMainMenu;
    [SerializeField] private UnityEvent onTabChange;
    
    [SerializeField] private MixedAudioPlayer OnPauseSFX;
    /// <summary>
    /// Maps each tab to its data; filled once in Start, with no entry for None.
    /// </summary>
    private Dictionary<PausePanels, PausePanelData> _PauseMenuPanelsD = new Dictionary<PausePanels, PausePanelData>();

    /// <summary>
    /// Lets TogglePanel register the menu-open handlers only once per opening.
    /// </summary>
    private bool _HighPriorityRegistered;

    /// <summary>
    /// Unlocks the sketchbook tab if any owned item key contains "Sketchbook", schedules
    /// SetReadyOnStart through InvokeDelayedUnscaled with a 2-second delay, and builds the tab
    /// lookup. Because the animator does not keep its state when disabled, re-enabling it starts
    /// from the default state.
    /// </summary>
    protected void Start()
    {
        foreach (var item in GameSave.Current.GetOwnedItems())
        {
            if (item.Key.Contains("Sketchbook"))
            {
                EnableSketchbook();
            }
        }
        
        UnityEngineExtensions.InvokeDelayedUnscaled(EasyUnityInternals.EasySingleton.GetInstance, 2f, SetReadyOnStart);
        _Anim = GetComponent<Animator>();
        _Anim.keepAnimatorStateOnDisable = false;
        _PauseMenuPanelsD.Add(PausePanels.Inventory, _InventoryPanel);
        _PauseMenuPanelsD.Add(PausePanels.Map, _MapPanel);
        _PauseMenuPanelsD.Add(PausePanels.LogBook, _LogBook);
        _PauseMenuPanelsD.Add(PausePanels.Questlog, _Questlog);
        _PauseMenuPanelsD.Add(PausePanels.Sketchbook, _SketchPanel);
        _PauseMenuPanelsD.Add(PausePanels.System, _SettingsPanel);
        _ActivePanel = PausePanels.None;
        // Example: seven enum values minus None gives 6, which is also the highest tab value
        // (System).
        _TotalPanels = Enum.GetValues(typeof(PausePanels)).Length - 1;
    }

    private void Update()
    {
        // Runs every frame so the cooldown checked in CanPress keeps advancing even when no input
        // arrives.
        inputCooldown.Run();
    }
    
    private Coroutine _ReadyDelayCo;
    public Timer pauseDelay = new Timer(0.1f, disableAfterComplete:true);

    /// <summary>
    /// Sets ready only when no ReadyDelay coroutine is running, because that coroutine sets ready
    /// itself when it finishes.
    /// </summary>
    private void SetReadyOnStart()
    {
        if (_ReadyDelayCo == null)
        {
            ready = true;
        }
    }

    private bool _AlternativePanelOpen;
    public bool sketchbookActive;

    /// <summary>
    /// Resets per-activation state and registers the always-on handlers. The inventory tab button
    /// and its pointer events are disabled while a text box's content is visible.
    /// </summary>
    protected void OnEnable()
    {
        _DisableInput = false;
        RegisterInput();
        pausePanelCleared = !_PausePanel.panel.activeSelf;
        _SelectedAlternatePanel = -1;
        SceneManager.activeSceneChanged += SceneChanged;
        _AlternativePanelOpen = false;
        inventoryTabButton.interactable = TextBox.Instance == null || !TextBox.Instance.Content.activeInHierarchy;
        inventoryTabButton.gameObject.GetComponent<ButtonPointerEvent>().enabled = inventoryTabButton.interactable;
    }

  


    /// <summary>
    /// Removes both handler sets so none stay registered while the menu object is inactive.
    /// </summary>
    protected void OnDisable()
    {
        UnregisterInput();
        UnregisterHighPriority();
    }

    /// <summary>
    /// Calls OnDestroyInstance when the new active scene is named "ScreenTitle".
    /// </summary>
    private void SceneChanged(Scene previous, Scene current)
    {
        if (current.name == "ScreenTitle")
        {
            if (PauseMenu.Instance)
            {
                OnDestroyInstance();
            }
        }
    }

    /// <summary>
    /// Handler for Cancel, registered at int.MinValue, the smallest priority value used here. It
    /// returns false while settings are shown, while the sketchbook is active, or when CanPress
    /// fails. While not ready or while an exit prompt is up, it returns true without toggling.
    /// </summary>
    private bool OnLowPriorityCancelInput(InputAction.CallbackContext arg)
    {
        if (_Settings.gameObject.activeInHierarchy)
        {
            return false;
        }
        if (!CanPress() || !arg.started || SketchbookPanel.Instance != null && SketchbookPanel.Instance.gameObject.activeInHierarchy)
        {
            return false;
        }

        if (_Settings.gameObject.activeInHierarchy)
        {
            SetSettingsPanel(false);
            return true;
        }

        if (!ready || _ExitConfirmationActive())
        {
            return true;
        }

        // Passing System opens a closed menu on the system page; an open menu is closed by
        // TogglePauseGame whatever the tab.
        if (arg.started)
        {
            ReadyDelayCall(0.05f);
            TogglePausePanelCall(PausePanels.System, true);
        }

        return true;
    }
    
    private bool _AllowMoveInput = true;
    public float delayInSeconds = 0.3f;

    public void Settings()
    {
    }

    public void DisableIcons()
    {
    }
    
    public void IconsSetActivity(bool flag)
    {
        foreach (var obj in objectsToDisableOnSettingsOpen)
        {
            obj.SetActive(flag);
        }
    }

    /// <summary>
    /// Returns false if any blocking state holds (not ready, transition screen present,
    /// IsOswaldCaptured, phone opening, door opening, scene loading, confirmation prompt up) or if
    /// inputCooldown.Run reports true. Otherwise it resets the cooldown, so each accepted press
    /// starts a fresh one.
    /// </summary>
    private bool CanPress()
    {
        if (!ready || TransitionScreen.Instance || GameManager.IsOswaldCaptured ||
            MechanicPhoneDialing.IsOpeningPhone || 
            GameManager.Instance.Oswald.IsOpeningDoor || SceneFader.Instance.LoadingScene ||
            ConfirmationPrompt.IsActive() || inputCooldown.Run())
        {
            return false;
        }

        inputCooldown.Reset();
        return true;
    }


    /// <summary>
    /// Steps one tab forward while the menu is open and no exit prompt shows; OnTabPreviousInput
    /// below does the same with -1.
    /// </summary>
    public bool OnTabNextInput(InputAction.CallbackContext ctx)
    {
        if (_ExitConfirmationActive())
        {
            return false;
        }
        if (ctx.performed && CanPress())
        {
            if (!pausePanelCleared)
            {
                IterateThroughTabs(1);
            }
        }

        return true;
    }
    public bool OnTabPreviousInput(InputAction.CallbackContext ctx)
    {
        if (_ExitConfirmationActive())
        {
            return false;
        }
        if (ctx.performed && CanPress())
        {
            if (!pausePanelCleared)
            {
                IterateThroughTabs(-1);
            }
        }

        return true;
    }

    /// <summary>
    /// Passes System when no tab has been chosen yet, or when inventory is active while a text box
    /// is in view, and the current tab otherwise. TogglePauseGame opens onto that tab, or closes
    /// the menu if it is already open.
    /// </summary>
    public bool OnPauseInput(InputAction.CallbackContext ctx)
    {
        if (_Settings.gameObject.activeInHierarchy)
        {
            return false;
        }
        if (ctx.started && CanPress())
        {
            ReadyDelayCall(0.05f);

            if (_ActivePanel == PausePanels.None ||
                (_ActivePanel == PausePanels.Inventory && SingletonMB<TextBox>.Instance.IsInView))
            {
                TogglePausePanelCall(PausePanels.System, true);
            }

            else
            {
                TogglePausePanelCall(_ActivePanel, true);
            }
        }

        return true;
    }
    /// <summary>
    /// Each shortcut handler below toggles the menu onto its own tab; if the menu is already open,
    /// the call closes it instead, since TogglePauseGame ignores the panel when closing.
    /// </summary>
    public bool OnViewObjectivesInput(InputAction.CallbackContext ctx)
    {
        if (ctx.phase == InputActionPhase.Performed && CanPress())
        {
            ReadyDelayCall(0.05f);
            TogglePausePanelCall(PausePanels.Map);
        }

        return true;
    }

    public bool OnViewInventoryInput(InputAction.CallbackContext ctx)
    {
        // The inventory shortcut is ignored entirely while a text box is in view.
        if (ctx.phase == InputActionPhase.Performed && CanPress() && !SingletonMB<TextBox>.Instance.IsInView)
        {
            ReadyDelayCall(0.05f);
            TogglePausePanelCall(PausePanels.Inventory);
        }

        return true;
    }

    public bool OnViewSketchbookInput(InputAction.CallbackContext ctx)
    {
        // Needs both a sketch panel object and sketchbookActive, which EnableSketchbook sets.
        if (ctx.phase == InputActionPhase.Performed && _SketchPanel.panel && CanPress() && sketchbookActive)
        {
            ReadyDelayCall(0.05f);
            TogglePausePanelCall(PausePanels.Sketchbook);
        }

        return true;
    }

    public bool OnViewLogbookInput(InputAction.CallbackContext ctx)
    {
        if (ctx.phase == InputActionPhase.Performed && CanPress())
        {
            ReadyDelayCall(0.05f);
            TogglePausePanelCall(PausePanels.LogBook);
        }

        return true;
    }

    public bool OnViewQuestlogInput(InputAction.CallbackContext ctx)
    {
        if (ctx.phase == InputActionPhase.Performed && CanPress())
        {
            ReadyDelayCall(0.05f);
            TogglePausePanelCall(PausePanels.Questlog);
        }

        return true;
    }

    /// <summary>
    /// On the sketchbook tab, the stick value goes to page turning in every phase. On the system
    /// page, a started, mostly vertical push moves the highlight through the options with
    /// wrap-around, then blocks further moves for 0.1 realtime seconds.
    /// </summary>
    public bool OnMoveInput(InputAction.CallbackContext ctx)
    {
        if (_DisableInput || _ExitConfirmationActive())
        {
            return false;
        }

        if (_ActivePanel == PausePanels.Sketchbook)
        {
            _SketchbookScript.TurnPage(ctx.ReadValue<Vector2>());
            return false;
        }
        
        // Relies on _SelectedAlternatePanel already being a valid index; TogglePanel sets it by
        // highlighting option 0 whenever System becomes active.
        if (ctx.started && _ActivePanel == PausePanels.System &&  CanPress() && _AllowMoveInput)
        {
            Vector2 Value = ctx.ReadValue<Vector2>();
            // Pushes with a horizontal magnitude above 0.5 are ignored, so sideways input does not
            // change the option.
            if (Mathf.Abs(Value.x) > 0.5f)
            {
                return false;
            }
            _AlternativePanelsSelectSimulator[_SelectedAlternatePanel].SimulateDeselect();
            if (Value.y > 0)
            {
                // Example with four options: index 0 pushed up wraps to 3, and index 3 pushed down
                // wraps to 0; a y of exactly 0 counts as down.
                if (_SelectedAlternatePanel - 1 < 0)
                {
                    HighlightAlternateOption(_AlternativePanels.Count-1);
                }
                else
                {
                    HighlightAlternateOption(_SelectedAlternatePanel - 1);
                }
            }
            else
            {
                if (_SelectedAlternatePanel + 1 > _AlternativePanels.Count - 1)
                {
                    HighlightAlternateOption(0);
                }
                else
                {
                    HighlightAlternateOption(_SelectedAlternatePanel + 1);
                }
            }

            StartCoroutine(MoveInputCooldown());
        }

        return true;
    }

    /// <summary>
    /// Uses realtime so the cooldown still ends while the game is frozen for the pause.
    /// </summary>
    private IEnumerator MoveInputCooldown()
    {
        _AllowMoveInput = false;
        yield return new WaitForSecondsRealtime(0.1f);
        _AllowMoveInput = true;
    }

    /// <summary>
    /// Registered at both the base and the menu-open priority; acts only when the menu root is
    /// shown and settings are not.
    /// </summary>
    public bool OnSelectInput(InputAction.CallbackContext ctx)
    {
        if (_DisableInput || !_PausePanel.panel.activeSelf || _Settings.gameObject.activeInHierarchy)
        {
            return false;
        }

        if (ctx.started)
        {
            HandleSelectInput();
        }

        return true;
    }

    /// <summary>
    /// On the system page, opens the page or prompt for the highlighted option: 0 settings, 1
    /// achievements, 2 exit to main menu, 3 quit. Any other index opens nothing, though
    /// _AlternativePanelOpen is still set.
    /// </summary>
    public void HandleSelectInput()
    {
        if (CanPress() && _ActivePanel == PausePanels.System)
        {
            _AlternativePanelsSelectSimulator[_SelectedAlternatePanel].SimulateDeselect();
            switch (_SelectedAlternatePanel)
            {
                case 0:
                    SetSettingsPanel(true);
                    break;
                case 1:
                    SetAchievementsPanel(true);
                    break;
                case 2:
                    SetExitToMainMenuPrompt(true);
                    break;
                case 3:
                    SetExitGamePrompt(true);
                    break;
            }

            _AlternativePanelOpen = true;
        }
    }

    public void ExplicitClose()
    {
        TogglePausePanelCall();
    }

    /// <summary>
    /// Closes at once without the exit animation, snapping the animator back to its default pose.
    /// _PausePanelClosing stays raised for delayInSeconds, and Invoke counts that in scaled time.
    /// </summary>
    public void ForceClose()
    {
        _PausePanelClosing = true;
        _Anim.enabled = false;
        _Anim.Rebind();
        _Anim.Update(0f);
        pausePanelCleared = true;
        _PausePanel.panel.SetActive(false);
        _SettingsPanel.panel.SetActive(false);
        UnregisterHighPriority();
        SpeedrunTimerMB.Instance.Continue();
        UISpeechCommander.Instance?.OnUnpause();
        Invoke("ResetPausePanelClosing", delayInSeconds);
    }
    
    private void ResetPausePanelClosing()
    {
        _PausePanelClosing = false;
    }

    /// <summary>
    /// UI event entry points; each maps the content object back to its tab through GetPanel.
    /// </summary>
    public void TogglePanelEventCallOverride(GameObject Panel)
    {
        TogglePanel(GetPanel(Panel), true);
    }
    public void TogglePanelEventCall(GameObject Panel)
    {
        TogglePanel(GetPanel(Panel));
    }

    /// <summary>
    /// Linear search of the lookup by content object; returns None when nothing matches.
    /// </summary>
    private PausePanels GetPanel(GameObject Panel)
    {
        foreach(KeyValuePair<PausePanels, PausePanelData> pair in _PauseMenuPanelsD)
        {
            if(pair.Value.panel == Panel)
            {
                return pair.Key;
            }
        }
        return PausePanels.None;
    }
    
    
    
    
    /// <summary>
    /// Casts straight to PausePanels, so 1 is Inventory and 6 is System.
    /// </summary>
    public void TogglePanel(int Panel)
    {
        TogglePanel((PausePanels)Panel);
    }

    /// <summary>
    /// Registers the menu-open handlers on first use and closes any open system sub-page. It then
    /// resets the previous tab button to normal, hides that tab's content, and selects and shows
    /// the new tab. Switching to Sketchbook leaves the previous tab and its button untouched and
    /// selects no button.
    /// </summary>
    public void TogglePanel(PausePanels Panel, bool Override = false)
    {
        if (!_HighPriorityRegistered)
        {
            RegisterHighPriority();
        }

        if (_AlternativePanelOpen)
        {
            CloseAllAlternatePanels();
        }
        if(_ActivePanel != PausePanels.None &&  Panel != PausePanels.Sketchbook)
        {
            _PauseMenuPanelsD[_ActivePanel].panelButton.ResetTrigger("Selected");
            _PauseMenuPanelsD[_ActivePanel].panelButton.SetTrigger("Normal");
            _PauseMenuPanelsD[_ActivePanel].panelButton.GetComponent<PauseMenuButtonSelected>().SetSelected(false);
            _PauseMenuPanelsD[_ActivePanel].panel.SetActive(false);
        }

        if (Panel != PausePanels.Sketchbook)
        {
            _PauseMenuPanelsD[Panel].panelButton.ResetTrigger("Normal");
            _PauseMenuPanelsD[Panel].panelButton.SetTrigger("Selected");
            _PauseMenuPanelsD[Panel].panelButton.GetComponent<PauseMenuButtonSelected>().SetSelected(true);
        }
        // Override forces the content visible even when the tab waits for input; the
        // non-short-circuit | gives the same result as || here.
        if (!_PauseMenuPanelsD[Panel].shouldWaitForInput | Override)
        {
            _PauseMenuPanelsD[Panel].panel.SetActive(true);
        }
        else
        {
            _WaitingOnSelectInput = true;
        }

        if (_PauseMenuPanelsD[Panel].pauseSpeedrunTimer)
        {
            SpeedrunTimerMB.Instance.ChangeCheckpointsVisible(false);
        }
        else
        {
            SpeedrunTimerMB.Instance.ChangeCheckpointsVisible(true);
        }
        
        _ActivePanel = Panel;
        TriggerOnPanelEvents(_ActivePanel);
        // onTabChange is raised for every tab except the system page.
        if (_ActivePanel.ToString() != "System")
        {
            onTabChange?.Invoke();
        }

        if (_ActivePanel == PausePanels.System)
        {
            // Forced, so option 0 is highlighted again even when it is already the stored
            // selection.
            HighlightAlternateOption(0, true);
        }

        // Leaving for another tab deselects whichever system option was highlighted, when the
        // index is one of the four.
        if (_ActivePanel != PausePanels.System && (0 <= _SelectedAlternatePanel && _SelectedAlternatePanel <= 3))
        {
            _AlternativePanelsSelectSimulator[_SelectedAlternatePanel].SimulateDeselect();
        }
        MenuNotifyIcon.ToggleShow(Panel);
    }

    /// <summary>
    /// Moves Direction steps from the current tab with wrap-around. With 6 tabs, System (6) plus 1
    /// gives 13 % 6 = 1, Inventory; Inventory (1) minus 1 gives 6 % 6 = 0, which the branch below
    /// turns into System. A shouldSkip tab is passed by retrying from the same start with one more
    /// step, so from Map (2) with LogBook skipped, +1 retries as +2 and lands on Questlog (4).
    /// </summary>
    public void IterateThroughTabs(int Direction)
    {
        // Tab cycling is suspended while the sketchbook is active.
        if((SketchbookPanel.Instance != null && SketchbookPanel.Instance.isActiveAndEnabled)){ return; }
        PausePanels nextPanel = _ActivePanel;
        nextPanel = (PausePanels)(((int)nextPanel + Direction + _TotalPanels) % _TotalPanels);
        if ((int)nextPanel > _TotalPanels)
        {
            nextPanel = PausePanels.Inventory;
        }
        else if ((int)nextPanel < 1)
        {
            nextPanel = (PausePanels)_TotalPanels;
        }
        if(_PauseMenuPanelsD[nextPanel].shouldSkip)
        {
            if(Direction > 0)
            {
                IterateThroughTabs(Direction + 1);
                return;
            }
            else
            {
                IterateThroughTabs(Direction - 1);
                return;
            }
        }
        TogglePanel(nextPanel);
    }

    /// <summary>
    /// Opens the menu when the root is hidden, no minigame runs and the animator is disabled.
    /// Closes it when the root is shown and no minigame runs. Otherwise it does nothing, and a
    /// phone that refuses to close stops both paths.
    /// </summary>
    private IEnumerator TogglePauseGame(PausePanels PanelToInitialize = PausePanels.None, bool ClosePhone = true)
    {
        if (MechanicPhoneDialing.Instance && ClosePhone && !MechanicPhoneDialing.Instance.AttemptClose())
        {
            yield break;
        }
        
        // A disabled animator marks that the previous close has finished, since the close paths
        // disable it as their last animation step.
        if (!_PausePanel.panel.gameObject.activeInHierarchy && !BaseMinigame.ActiveMinigame && !_Anim.enabled)
        {
            OswaldControllerUtility.ToggleInputConsumptionState(false);
            _PausePanelClosing = false;
            _Anim.enabled = true;
            pausePanelCleared = false;
            _PausePanel.panel.SetActive(true);
            _VFX_Vignette?.SetActive(false);
            // Freezes the game and raises the pause events; opening onto System raises
            // OnPauseEvent, OnPause and UISpeechCommander.OnPause a second time through
            // TriggerOnPanelEvents.
            GameManager.FreezeGame(true, true);
            OnPauseEvent?.Invoke();
            OnPause?.Invoke();
            OnPauseSFX?.PlayAudio();
            UISpeechCommander.Instance?.OnPause();
            
            // The tab is chosen one frame later, after the root has become active.
            yield return new WaitForEndOfFrame();

            if(PanelToInitialize != PausePanels.None)
            {
                TogglePanel(PanelToInitialize);
            }
            // Each time the menu opens, the inventory tab is disabled and skipped while a text box
            // is in view, and re-enabled otherwise.
            if (TextBox.Instance.IsInView)
            {
                DisablePanel(_InventoryPanel);
            }
            else
            {
                EnablePanel(_InventoryPanel);
            }
        }

        else if (_PausePanel.panel.gameObject.activeInHierarchy && !BaseMinigame.ActiveMinigame)
        {
            _PausePanelClosing = true;
            UnregisterHighPriority();
            GameManager.UnfreezeGame(true);

            _Anim.SetTrigger("ExitPanel");

            // Waits 0.42 seconds of scaled time after the "ExitPanel" trigger; the game was
            // unfrozen just above, before the teardown below runs.
            yield return new WaitForSeconds(0.42f);

            OswaldControllerUtility.ToggleInputConsumptionState(true);

            _VFX_Vignette?.SetActive(true);
            _Anim.enabled = false;
            _Anim.Rebind();
            _Anim.Update(0f);
            OnUnPause?.Invoke();
            SpeedrunTimerMB.Instance.ChangeCheckpointsVisible(true);
            SpeedrunTimerMB.Instance.Continue();
            UISpeechCommander.Instance?.OnUnpause();

            pausePanelCleared = true;
            _PausePanel.panel.SetActive(false);
            _PausePanelClosing = false;
            CloseAllAlternatePanels();
        }
    }

    /// <summary>
    /// Forwards register or unregister to the phone dialing instance when one exists.
    /// </summary>
    private void CheckMenuInputs(bool register)
    {
        if (MechanicPhoneDialing.Instance)
        {
            if (register)
            {
                MechanicPhoneDialing.Instance.Register();
                return;
            }

            MechanicPhoneDialing.Instance.Unregister();
        }
    }
    
    /// <summary>
    /// Always-on handlers; Cancel sits at int.MinValue and the others at 100000.
    /// </summary>
    private void RegisterInput()
    {
        GameInput.Register(GameInput.KeyMap.Pause, 100000, OnPauseInput);
        GameInput.Register(GameInput.KeyMap.Select,100000, OnSelectInput);
        GameInput.Register(GameInput.KeyMap.ViewInventory, 100000, OnViewInventoryInput);
        GameInput.Register(GameInput.KeyMap.ViewObjectives, 100000, OnViewObjectivesInput);
        GameInput.Register(GameInput.KeyMap.ViewLogbook, 100000, OnViewLogbookInput);
        GameInput.Register(GameInput.KeyMap.ViewQuestlog, 100000, OnViewQuestlogInput);
        GameInput.Register(GameInput.KeyMap.Cancel, int.MinValue, OnLowPriorityCancelInput);
    }

    private void UnregisterInput()
    {
        GameInput.Deregister(GameInput.KeyMap.Pause, 100000, OnPauseInput);
        GameInput.Deregister(GameInput.KeyMap.Select,100000, OnSelectInput);
        GameInput.Deregister(GameInput.KeyMap.ViewInventory, 100000, OnViewInventoryInput);
        GameInput.Deregister(GameInput.KeyMap.ViewObjectives, 100000, OnViewObjectivesInput);
        GameInput.Deregister(GameInput.KeyMap.ViewLogbook, 100000, OnViewLogbookInput);
        GameInput.Deregister(GameInput.KeyMap.ViewQuestlog, 100000, OnViewQuestlogInput);
        GameInput.Deregister(GameInput.KeyMap.Cancel, int.MinValue, OnLowPriorityCancelInput);        
    }

    /// <summary>
    /// Menu-open handlers; Select, TabNext and TabPrevious use 1100000 and Move uses 100000.
    /// UnregisterHighPriority must pass the same arguments to remove them.
    /// </summary>
    private void RegisterHighPriority()
    {
         _HighPriorityRegistered = true;
         GameInput.Register(GameInput.KeyMap.Select,1100000, OnSelectInput);
         GameInput.Register(GameInput.KeyMap.TabNext, 1100000, OnTabNextInput);
         GameInput.Register(GameInput.KeyMap.TabPrevious, 1100000, OnTabPreviousInput);
        GameInput.Register(GameInput.KeyMap.Move, 100000, OnMoveInput);
    }

    private void UnregisterHighPriority()
    {
        _HighPriorityRegistered = false;
        GameInput.Deregister(GameInput.KeyMap.Select,1100000, OnSelectInput);
        GameInput.Deregister(GameInput.KeyMap.TabNext, 1100000, OnTabNextInput);
        GameInput.Deregister(GameInput.KeyMap.TabPrevious, 1100000, OnTabPreviousInput);
        GameInput.Deregister(GameInput.KeyMap.Move, 100000, OnMoveInput);
    }
    
    /// <summary>
    /// Holds ready false for Length realtime seconds, then clears the handle so SetReadyOnStart and
    /// ReadyDelayCall see no running delay.
    /// </summary>
    private IEnumerator ReadyDelay(float Length)
    {
        ready = false;
        yield return new WaitForSecondsRealtime(Length);
        ready = true;
        _ReadyDelayCo = null;
    }


    public void TogglePausePanelCall(PausePanels PanelToInitialize = PausePanels.None, bool ClosePhone = true)
    {
        StartCoroutine(TogglePauseGame(PanelToInitialize, ClosePhone));
    }

    /// <summary>
    /// Restarts rather than stacks: a running delay is stopped first, so ready turns true Length
    /// seconds after the latest call.
    /// </summary>
    public void ReadyDelayCall(float Length = 0.05f)
    {
        if (_ReadyDelayCo != null)
        {
            StopCoroutine(_ReadyDelayCo);
        }

        _ReadyDelayCo = StartCoroutine(ReadyDelay(Length));
    }

    /// <summary>
    /// Hover effects skip the animator of the active tab's button so its selected look is kept;
    /// both read the lookup entry for _ActivePanel.
    /// </summary>
    public void TryHighlightButton(Animator Anim)
    {
        if (Anim != _PauseMenuPanelsD[_ActivePanel].panelButton)
        {
            Anim.ResetTrigger("Normal");
            Anim.SetTrigger("Highlighted");
        }
    }

    public void TryResetButton(Animator Anim)
    {
        if (Anim != _PauseMenuPanelsD[_ActivePanel].panelButton)
        {
            Anim.ResetTrigger("Highlighted");
            Anim.SetTrigger("Normal");
        }
    }

    /// <summary>
    /// Matches the string exactly against the PausePanelUtilities names; for example, "OpenMap"
    /// gives index 1 and toggles onto Map. An unmatched string returns false and does nothing, and
    /// a match while the menu is open closes it.
    /// </summary>
    public bool TryOpenPanel(string Panel)
    {
        bool containsPanel = false;
        int panel_index = -1;
        string[] panelUtilityNames = Enum.GetNames(typeof(PausePanelUtilities));
        for(int i = 0; i < panelUtilityNames.Length; i++)
        {
            if (Panel == panelUtilityNames[i])
            {
                panel_index = i;
                containsPanel = true;
            }
        }
        if (containsPanel)
        {
            switch ((PausePanelUtilities)panel_index)
            {
                case PausePanelUtilities.OpenInventory:
                    TogglePausePanelCall(PausePanels.Inventory);
                    break;
                case PausePanelUtilities.OpenMap:
                    TogglePausePanelCall(PausePanels.Map);
                    break;
                case PausePanelUtilities.OpenSettings:
                    TogglePausePanelCall(PausePanels.System);
                    break;
                case PausePanelUtilities.OpenSketchbook:
                    TogglePausePanelCall(PausePanels.Sketchbook);
                    break;
                case PausePanelUtilities.OpenLogBook:
                    TogglePausePanelCall(PausePanels.LogBook);
                    break;
                case PausePanelUtilities.OpenQuestlog:
                    TogglePausePanelCall(PausePanels.Questlog);
                    break;
            }
            return true;
        }
        return false;
        
    }

    /// <summary>
    /// Raises the open event for the tab; System reuses the pause events rather than a tab-specific
    /// one.
    /// </summary>
    private void TriggerOnPanelEvents(PausePanels Panel)
    {
        switch (Panel)
        {
            case PausePanels.Inventory:
                _OnInventoryOpen?.Invoke();
                break;
            case PausePanels.Map:
                _OnMapOpen?.Invoke();
                break;
            case PausePanels.Sketchbook:
                _OnSketchbookpen?.Invoke();
                break;
            case PausePanels.System:
                OnPauseEvent?.Invoke();
                OnPause?.Invoke();
                UISpeechCommander.Instance?.OnPause();
                break;
            case PausePanels.LogBook:
                _OnLogBookOpen?.Invoke();
                break;
            case PausePanels.Questlog:
                _OnQuestlogOpen?.Invoke();
                break;
        }
    }

    /// <summary>
    /// Opening settings drops the menu-open handlers, so tab, move and select stay inert under it,
    /// and hides the system page. Closing restores both and reselects the highlighted option.
    /// SetAchievementsPanel below follows the same pattern.
    /// </summary>
    public void SetSettingsPanel(bool State)
    {
        if (State)
        {
            UnregisterHighPriority();
            OnSettingOpen?.Invoke();
        }
        else
        {
            RegisterHighPriority();
        }
        _SettingsPanel.panel.SetActive(!State);
        _Settings.gameObject.SetActive(State);
        _AlternativePanelOpen = State;
        _SettingsButton.Play("Highlighted");
        if (!State)
        {
            _AlternativePanelsSelectSimulator[_SelectedAlternatePanel].SimulateSelect();
        }
    }
    

    public void SetAchievementsPanel(bool State)
    {
        if (State)
        {
            UnregisterHighPriority();
            OnAchievementsOpen?.Invoke();
        }
        else
        {
            RegisterHighPriority();
        }
        _SettingsPanel.panel.SetActive(!State);
        _Achievements.gameObject.SetActive(State);
        _AlternativePanelOpen = State;
        _AchievementsButton.Play("Highlighted");
        if (!State)
        {
            _AlternativePanelsSelectSimulator[_SelectedAlternatePanel].SimulateSelect();
        }
    }

    /// <summary>
    /// Exit prompts keep the menu-open handlers registered, relying on those handlers to check
    /// _ExitConfirmationActive; hiding a prompt reselects the highlighted option.
    /// </summary>
    public void SetExitToMainMenuPrompt(bool State)
    {
        _ExitToMainMenuPrompt.gameObject.SetActive(State);
        
        if (State)
        {
            _AlternativePanelOpen = true;
        }
        if (!State)
        {
            _AlternativePanelsSelectSimulator[_SelectedAlternatePanel].SimulateSelect();
        }
    }

    public void SetExitGamePrompt(bool State)
    {
        _ExitGamePrompt.gameObject.SetActive(State);
        
        if (State)
        {
            _AlternativePanelOpen = true;
        }
        if (!State)
        {
            _AlternativePanelsSelectSimulator[_SelectedAlternatePanel].SimulateSelect();
        }
    }

    /// <summary>
    /// Hides every system sub-page and prompt without touching handler registration or the
    /// highlighted option.
    /// </summary>
    public void CloseAllAlternatePanels()
    {
        _AlternativePanelOpen = false;
        _ExitToMainMenuPrompt.gameObject.SetActive(false);
        _ExitGamePrompt.gameObject.SetActive(false);
        _Settings.gameObject.SetActive(false);
        _Achievements.gameObject.SetActive(false);
    }
    
    public void HighlightAlternateOption(int Index)
    {
        HighlightAlternateOption(Index, false);
    }

    /// <summary>
    /// Moves the selector frame under the option at Index, sets that option's button to highlighted
    /// and the other three to normal, and records the index. An index at or past the list length is
    /// ignored, as is reselecting the current index unless Override is set.
    /// </summary>
    public void HighlightAlternateOption(int Index, bool Override = false)
    {
        if (_AlternativePanels.Count <= Index || (_SelectedAlternatePanel == Index && !Override))
        {
            return;
        }

        _AlternativePanelSelector.parent = _AlternativePanels[Index];
        // Zeroing the anchored position after reparenting puts the frame on the new option's
        // anchor.
        _AlternativePanelSelector.anchoredPosition = Vector2.zero;
        switch (Index)
        {
            case 0:
                _SettingsButton.SetTrigger("Highlighted");
                _AchievementsButton.SetTrigger("Normal");
                _MainMenuButton.SetTrigger("Normal");
                _ExitButton.SetTrigger("Normal");
                break;
            case 1:
                _SettingsButton.SetTrigger("Normal");
                _AchievementsButton.SetTrigger("Highlighted");
                _MainMenuButton.SetTrigger("Normal");
                _ExitButton.SetTrigger("Normal");
                break;
            case 2:
                _SettingsButton.SetTrigger("Normal");
                _AchievementsButton.SetTrigger("Normal");
                _MainMenuButton.SetTrigger("Highlighted");
                _ExitButton.SetTrigger("Normal");
                break;
            case 3:
                _SettingsButton.SetTrigger("Normal");
                _AchievementsButton.SetTrigger("Normal");
                _MainMenuButton.SetTrigger("Normal");
                _ExitButton.SetTrigger("Highlighted");
                break;
        }
        _AlternativePanelsSelectSimulator[Index].SimulateSelect();
        _SelectedAlternatePanel = Index;
        _OnAlternatePanelHighlighted.Invoke();
    }

    

    /// <summary>
    /// An index outside 0 to 3, such as the -1 set in OnEnable, resets all four buttons.
    /// </summary>
    public void UnhighlightActive()
    {
        switch(_SelectedAlternatePanel)
        {
            case 0:
                _SettingsButton.SetTrigger("Normal");
                break;
            case 1:
                _AchievementsButton.SetTrigger("Normal");
                break;
            case 2:
                _MainMenuButton.SetTrigger("Normal");
                break;
            case 3:
                _ExitButton.SetTrigger("Normal");
                break;
            default:
                _SettingsButton.SetTrigger("Normal");
                _AchievementsButton.SetTrigger("Normal");
                _MainMenuButton.SetTrigger("Normal");
                _ExitButton.SetTrigger("Normal");
                break;
        }
    }

    public void ExitToMainMenu()
    {
        if (_PausePanelClosing)
        {
            return;
        }
        
        _ExitToMainMenu?.Invoke();
    }

    public void ExitGameCall()
    {
        StartCoroutine(ExitGame());
    }

    /// <summary>
    /// Does nothing during a close; otherwise waits for the end of the frame and then for any
    /// running save to finish before quitting.
    /// </summary>
    private IEnumerator ExitGame()
    {
        if (_PausePanelClosing)
        {
            yield break;
        }

        yield return new WaitForEndOfFrame();
        yield return new WaitUntil(() => !GameLoader.SaveRunning);
        Application.Quit();
    }

    public bool PausePanelActive => _PausePanel.panel.activeSelf;

    public void OverrideDisableInput(bool State)
    {
        _DisableInput = State;
    }

    public void EnableSketchbook()
    {
        EnablePanel(_SketchPanel);
        sketchbookActive = true;
    }
    
    /// <summary>
    /// Restores pointer events and full colour. Only the sketch panel gets shouldSkip true here, so
    /// it stays out of tab cycling even when enabled.
    /// </summary>
    private void EnablePanel(PausePanelData pausePanelData)
    {
        SetButtonActive(pausePanelData.panelButton.gameObject, true);
        pausePanelData.panelButton.transform.GetChild(1).GetChild(0).gameObject.SetActive(false);
        pausePanelData.panelButton.GetComponent<Image>().color = Color.white;
        pausePanelData.shouldSkip = pausePanelData == _SketchPanel;
    }

    /// <summary>
    /// Turns off pointer events, shows the nested child of the button's second child, tints the
    /// button, and removes the tab from cycling.
    /// </summary>
    private void DisablePanel(PausePanelData pausePanelData)
    {
        var button = pausePanelData.panelButton;
        SetButtonActive(button.gameObject, false);
        button.transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
        button.GetComponent<Image>().color = new Color(0.3962264f, 0.3962264f, 0.3962264f, 201f/255f);
        pausePanelData.shouldSkip = true;
    }
    
    /// <summary>
    /// Expects the button to carry PauseMenuButtonSelected and to have a second child that has a
    /// child of its own; that nested object is shown while the button is disabled.
    /// </summary>
    private void SetButtonActive(GameObject button, bool value)
    {
        var pointerEvents = button.GetComponents<ButtonPointerEvent>();
        foreach (var pointerEvent in pointerEvents)
        {
            pointerEvent.EnableDownEvent(value);
            pointerEvent.EnableEnterEvent(value);
            pointerEvent.EnableExitEvent(value);
        }
        button.GetComponent<PauseMenuButtonSelected>().disabled = !value;
        button.transform.GetChild(1).GetChild(0).gameObject.SetActive(!value);
    }

    private void SetButtonActiveWithColor(GameObject button, bool value)
    {
        if (value)
        {
            button.GetComponent<Image>().color = Color.white;
        }
        else
        {
         button.GetComponent<Image>().color = new Color(0.3961f, 0.3961f, 0.3961f, 1f);
        }

        SetButtonActive(button, value);
    }

    /// <summary>
    /// Only the system tab's button is affected.
    /// </summary>
    public void UpdateButtonsDuringSettings()
    {
        SetButtonActive(_SettingsPanel.panelButton.gameObject, false);
    }

    /// <summary>
    /// Closes at once, matching the end of TogglePauseGame's close path but skipping the exit
    /// animation and its wait; _PausePanelClosing is raised and lowered within this call.
    /// </summary>
    public void closePromptCommand()
    {
        _PausePanelClosing = true;
        UnregisterHighPriority();
        GameManager.UnfreezeGame(true);
        OswaldControllerUtility.ToggleInputConsumptionState(true);
        _Anim.enabled = false;
        _Anim.Rebind();
        _Anim.Update(0f);
        OnUnPause?.Invoke();

        pausePanelCleared = true;
        _PausePanel.panel.SetActive(false);
        _PausePanelClosing = false;
        CloseAllAlternatePanels();
        SpeedrunTimerMB.Instance.ChangeCheckpointsVisible(true);
        SpeedrunTimerMB.Instance.Continue();
        UISpeechCommander.Instance?.OnUnpause();
    }
}
