/*
 * Opens and closes prefab menus for the player. OpenMenu and CloseMenu only fill a one-slot buffer
 * holding a command, a prefab path and a callback. Update acts on that buffer: to open, it loads
 * the prefab by path, instantiates and tags it, runs the callback and raises OnMenuOpened; to
 * close, it raises OnMenuClosed and destroys the menu, possibly after an exit transition. Pause
 * events hide and show the open menu through its CanvasGroup.
 */
using System;
using LazyMagic.LazyHelpers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class MenuController : SingletonInputListener<MenuController>
{
    public GameObject MapCanvasPrefab;
    public GameObject InventoryCanvasPrefab;
    public GameObject SketchbookCanvasPrefab;
    public string MapMenuPath;
    public string InventoryMenuPath;
    public string SketchbookMenuPath;

    /// <summary>
    /// The live menu instance. Together with HasActiveMenu it gates new opens, and it is what the
    /// close path, the pause hiding and the open callbacks act on.
    /// </summary>
    private GameObject ActiveMenu;

    public bool HasActiveMenu;

    [SerializeField]
    private UnityEvent OnShowMinimap;

    public override int Priority { get { return 10000; } }

    /// <summary>
    /// Input is consumed only while a menu object exists.
    /// </summary>
    public override bool DefaultInputConsumption { get { return ActiveMenu != null; } }

    public static Action<string> OnMenuOpened;
    public static Action<string> OnMenuClosed;

    /// <summary>
    /// Only one command can be pending at a time; a later OpenMenu or CloseMenu made before the
    /// next Update overwrites the earlier one.
    /// </summary>
    private enum MenuCommandBuffer
    {
        None,
        Open,
        Close
    }

    private Action MenuCbkBuffer;
    private string MenuStrBuffer = string.Empty;
    private MenuCommandBuffer MenuCmdBuffer;

    protected override void Awake()
    {
        base.Awake();

        // Clearing the static actions here drops any handlers that were attached before this
        // instance woke.
        OnMenuOpened = null;
        OnMenuClosed = null;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // The pause hooks are attached only if a PauseMenu already exists when this is enabled.
        if (PauseMenu.Instance == null)
            return;

        PauseMenu.Instance.OnPause += HideActiveMenu;
        PauseMenu.Instance.OnUnPause += ShowActiveMenu;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if (PauseMenu.Instance == null)
            return;

        PauseMenu.Instance.OnPause -= HideActiveMenu;
        PauseMenu.Instance.OnUnPause -= ShowActiveMenu;
    }

    private async void Update()
    {
        switch (MenuCmdBuffer)
        {
            case MenuCommandBuffer.Open:
                // Reset before the await so that later frames do not start a second load while
                // this one is still pending.
                MenuCmdBuffer = MenuCommandBuffer.None;
                GameObject externalPrefab = await PrefabCollectionScript.Instance.TryGetPrefabAsync(MenuStrBuffer);
                // A missing prefab or a flashlight transition drops the request, and the buffers
                // are cleared below in either case.
                if (externalPrefab && !GameManager.Instance.Oswald.IsOnFlashlightTransition)
                {
                    Log.Error($"Opening Menu: {MenuStrBuffer}");

                    if ((ActiveMenu = Instantiate(externalPrefab)))
                    {
                        // Instantiate puts the object in the active scene, so it is moved into the
                        // scene that holds this controller.
                        SceneManager.MoveGameObjectToScene(ActiveMenu, this.gameObject.scene);
                    }
                    //Add a menu tag that describe the menu path
                    ActiveMenu.AddComponent<MenuTag>().menuID = MenuStrBuffer;

                    if (!GameManager.Instance.Oswald.IsWalkingToDoorknob && !GameManager.Instance.Oswald.IsTurningKnob && !GameManager.Instance.Oswald.IsWalkingIntoDoor && !SceneFader.Instance.LoadingScene)
                        AdventurePC.Instance?.Stop();

                    // The callback runs after ActiveMenu is set, which the input handlers'
                    // callbacks need in order to search its children for
                    // MenuControllerRequestEvent.
                    MenuCbkBuffer?.Invoke();

                    OnMenuOpened?.Invoke(MenuStrBuffer);
                    HasActiveMenu = true;
                }
                MenuCbkBuffer = null;
                MenuStrBuffer = string.Empty;
                MenuCmdBuffer = MenuCommandBuffer.None;
                break;
            case MenuCommandBuffer.Close:
                if (ActiveMenu)
                {
                    // OnMenuClosed is raised on every Close pass over a live menu, including a
                    // pass that only starts an exit transition.
                    OnMenuClosed?.Invoke(ActiveMenu.GetComponent<MenuTag>().menuID);

                    MenuExternalExitTag exitComponent;
                    // With a MenuExternalExitTag, the first Close invokes OnExit, Close passes
                    // during the transition do nothing, and only a Close processed after
                    // IsExitComplete is set destroys the menu. Without the tag the menu is
                    // destroyed at once.
                    if (ActiveMenu.TryGetComponent<MenuExternalExitTag>(out exitComponent))
                    {
                        if(!exitComponent.IsExitComplete && !exitComponent.IsExitTransition)
                        {
                            exitComponent.IsExitTransition = true;
                            exitComponent.OnExit?.Invoke();
                        }
                        else if(exitComponent.IsExitComplete)
                        {
                            HasActiveMenu = false;
                            Destroy(ActiveMenu);
                            ActiveMenu = null;
                        }
                    }
                    else
                    {
                        HasActiveMenu = false;
                        Destroy(ActiveMenu);
                        ActiveMenu = null;
                    }
                }

                // Once no menu remains and no door or scene-loading transition is running, the
                // fallback's MoveInput and PlayerRun are copied into the player controller and the
                // run flag.
                if (ActiveMenu == null && !GameManager.Instance.Oswald.IsWalkingToDoorknob && !GameManager.Instance.Oswald.IsTurningKnob && !GameManager.Instance.Oswald.IsWalkingIntoDoor && !SceneFader.Instance.LoadingScene)
                {
                    if (PlayerController.Instance is OswaldController oswaldController)
                    {
                        if (OswaldControllerFallback.Instance is OswaldControllerFallback fallback)
                        {
                            oswaldController.MoveInput = new AbsoluteDirection(fallback.MoveInput, AbsoluteDirectionType.Any);
                            GameManager.Instance.Oswald.IsRunning = fallback.PlayerRun;
                        }
                    }
                }

                MenuCbkBuffer = null;
                MenuStrBuffer = string.Empty;
                MenuCmdBuffer = MenuCommandBuffer.None;
                break;
        }
    }

    private void HideActiveMenu()
    {
        // Only menus with a CanvasGroup on their root are affected. Setting alpha to 0 and turning
        // off interaction and raycasts hides the menu while paused, and ShowActiveMenu restores
        // all three.
        if (ActiveMenu != null && ActiveMenu.GetComponent<CanvasGroup>() != null)
        {
            ActiveMenu.GetComponent<CanvasGroup>().alpha = 0;
            ActiveMenu.GetComponent<CanvasGroup>().interactable = false;
            ActiveMenu.GetComponent<CanvasGroup>().blocksRaycasts = false;
        }
    }

    private void ShowActiveMenu()
    {
        if (ActiveMenu != null && ActiveMenu.GetComponent<CanvasGroup>() != null)
        {
            ActiveMenu.GetComponent<CanvasGroup>().alpha = 1;
            ActiveMenu.GetComponent<CanvasGroup>().interactable = true;
            ActiveMenu.GetComponent<CanvasGroup>().blocksRaycasts = true;
        }
    }

    public bool OpenMenu(string menu)
    {
        return OpenMenu(menu, null);
    }
    /// <summary>
    /// If the open conditions fail but a menu is showing, the call queues a close instead, so the
    /// same key toggles the menu. It returns true when a command was queued and false when none
    /// was.
    /// </summary>
    public bool OpenMenu(string menu, Action callback = null)
    {
        // Opening a menu is valid when:
        // 1) There is not a currently open prefab menu
        // 2) There is not a menu in the process of starting to open
        // 3) Oswald is in control
        // 4) There is no minigame running
        if(PlayerController.Instance is OswaldController 
            && !HasActiveMenu && ActiveMenu == null 
            && !BaseMinigame.ActiveMinigame 
            && !MechanicPhoneDialing.Instance
            && ((TextBox.Instance && !TextBox.Instance.IsInView) || !TextBox.Instance)
            && !GameManager.Instance.Oswald.IsOnFlashlightTransition && !GameManager.Instance.Oswald.IsWalkingToDoorknob && !GameManager.Instance.Oswald.IsTurningKnob && !GameManager.Instance.Oswald.IsWalkingIntoDoor && !SceneFader.Instance.LoadingScene
            && LocationManager.Instance.VisibleRoom != null)
        {
            MenuCbkBuffer = callback;
            MenuStrBuffer = menu;
            MenuCmdBuffer = MenuCommandBuffer.Open;
            return true;
        }
        if (HasActiveMenu && ActiveMenu != null)
        {
            MenuCbkBuffer = null;
            MenuStrBuffer = string.Empty;
            MenuCmdBuffer = MenuCommandBuffer.Close;
            return true;
        }
        return false;
    }

    public bool CloseMenu()
    {
        if (HasActiveMenu && ActiveMenu != null)
        {
            MenuCbkBuffer = null;
            MenuStrBuffer = string.Empty;
            MenuCmdBuffer = MenuCommandBuffer.Close;
            return true;
        }
        return false;
    }

    public override bool OnViewObjectivesInput(InputAction.CallbackContext ctx)
    {
        // Only the started phase acts, so holding or releasing the key queues nothing more.
        if (ctx.started)
        {
            // Opens the inventory prefab and asks it to show its "map" page, which needs the
            // night's MapOpeningAllowed setting. A null path becomes an empty path.
            if(LocationManager.Instance && LocationManager.LoadedNightConfig.playerSettings.MapOpeningAllowed)
            {
                if(OpenMenu(InventoryMenuPath ?? "", () =>
                {
                    if(ActiveMenu.TryGetComponentInChildren(out MenuControllerRequestEvent request))
                        request.TryInvokeEvent("map");
                }))
                {
                    return true;
                }
            }
        }
        return false;
    }

    public override bool OnViewInventoryInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started)
        {
            if (LocationManager.Instance)
            {
                // Opens the same inventory prefab and asks for its "inventory" page, without the
                // map permission check.
                if (OpenMenu(InventoryMenuPath ?? "", () =>
                {
                    if (ActiveMenu.TryGetComponentInChildren(out MenuControllerRequestEvent request))
                        request.TryInvokeEvent("inventory");
                }))
                {
                    return true;
                }
            }
        }
        return false;
    }

    public override bool OnCancelInput(InputAction.CallbackContext ctx)
    {
        // Cancel and pause consume the input only when a close was queued.
        return ctx.started ? CloseMenu() : false;
    }

    public override bool OnPauseInput(InputAction.CallbackContext ctx)
    {
        return ctx.started ? CloseMenu() : false;
    }

    /// <summary>
    /// Opens the map page like the objectives input does, but needs no input event and ignores
    /// whether a command was queued.
    /// </summary>
    public void CallOpenMenuOnTutorial()
    {
        if (LocationManager.Instance)
        {
            if (LocationManager.LoadedNightConfig.playerSettings.MapOpeningAllowed)
            {
                OpenMenu(InventoryMenuPath ?? "", () =>
                {
                    if (ActiveMenu.TryGetComponentInChildren(out MenuControllerRequestEvent request))
                        request.TryInvokeEvent("map");
                });
            }
        }
    }
}
