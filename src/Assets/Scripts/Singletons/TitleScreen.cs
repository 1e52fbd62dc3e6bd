/*
 * Drives the title menu: it turns navigation and select input into selection moves and button
 * clicks, and its public handlers start, load or leave the game. Held navigation repeats through a
 * coroutine that reads the direction last stored by the input callback, so the two share
 * holdInputDirection and holdRoutine. The selected flag blocks any second menu action until the
 * object is re-enabled or a continue finds no save. Start begins loading and music, and only after
 * two seconds hooks a raw input listener whose first detected press leaves the splash.
 */
using System.Collections;
using MoreMountains.Feedbacks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class TitleScreen : SingletonInputListener<TitleScreen>
{
    public static int visitCount = 0;
    [SerializeField] private SelectionManager selectionManager;
    [SerializeField] private RectTransform HighlightImage;
    [SerializeField] private CanvasGroup CanvasGroup;
    /// <summary>
    /// Gates select input: until SetReady is called, select presses do not click the selected
    /// button, though an active splash still gets its click.
    /// </summary>
    public bool IsReady = false;
    public void SetReady() => IsReady = true;
    /// <summary>
    /// Set by the first of the new game, continue, credits or exit handlers so later calls return
    /// early.
    /// </summary>
    private bool selected = false;
    private bool canContinue = false;
    [SerializeField] private GameObject ActiveSplash;
    [SerializeField] private GameObject ActiveBSplash;
    public override int Priority => 500000;
    public override bool DefaultInputConsumption => true;

    public override bool OnUINavigationInput(InputAction.CallbackContext ctx)
    {
        // While the selected element's parent is inactive, navigation is swallowed without moving
        // the selection or touching the hold routine.
        if (selectionManager.Selected && !selectionManager.Selected.gameObject.GetParent().activeInHierarchy)
        {
            return true;
        }

        // Stored on every phase so the hold coroutine sees the current direction; a canceled
        // action reads as zero, which ends the repeat loop.
        holdInputDirection = ctx.ReadValue<Vector2>();
        if (ctx.started)
        {
            selectionManager.Move(holdInputDirection * .5f);
            if (holdRoutine != null)
            {
                StopCoroutine(holdRoutine);
            }

            holdRoutine = StartCoroutine(HoldMove());
        }
        else if (ctx.canceled)
        {
            if (holdRoutine != null)
            {
                StopCoroutine(holdRoutine);
            }

            holdRoutine = null;
        }


        return base.OnUINavigationInput(ctx);
    }

    Coroutine holdRoutine;
    Vector2 holdInputDirection;

    /// <summary>
    /// Waits 0.5 s, then steps every 0.1 s while the stored direction is non-zero; holding for 1 s
    /// gives the immediate step plus about six repeats at 0.5, 0.6 … 1.0 s.
    /// </summary>
    IEnumerator HoldMove()
    {
        yield return new WaitForSeconds(.5f);
        while (holdInputDirection.sqrMagnitude != 0)
        {
            selectionManager.Move(holdInputDirection * .5f);
            yield return new WaitForSeconds(.1f);
        }

        holdRoutine = null;
    }

    public override bool OnSelectInput(InputAction.CallbackContext ctx)
    {
        if (ActiveSplash?.activeSelf ?? false)
        {
            ActiveSplash.GetComponent<Button>()?.onClick?.Invoke();
        }

        // Only the started phase clicks, so one press fires once; selectables that are not Buttons
        // are ignored.
        if (ctx.started && IsReady)
        {
            if (selectionManager.Selected is Button button)
            {
                button.onClick?.Invoke();
            }
        }

        return DefaultInputConsumption;
    }

    public void OnSelectableChanged(Selectable newSelectable)
    {
        HighlightImage.transform.position = newSelectable.transform.position;
    }

    public void OnNewGame()
    {
        if (selected)
            return;

        selected = true;
        GameManager.StartNewGame();
    }

    public void SelectDifficulty(int index)
    {
        GameSave.Current.DifficultyLevel = (GameSave.GameDifficulties)index;
    }

    [SerializeField] private UnityEngine.Events.UnityEvent OnContinueEvent;

    public void OnContinue()
    {
        if (selected)
            return;

        selected = true;
        // With no save, selected is cleared so another option can be picked; with one, the
        // speedrun timer is reset before loading and the event fires after LoadGame.
        if (GameSave.TryGetCurrent(out GameSave _save))
        {
            SpeedrunTimerMB.Instance.ResetTimer();
            GameManager.LoadGame();
            OnContinueEvent.Invoke();
        }
        else
        {
            selected = false;
        }
    }

    public void OnCredit()
    {
        if (selected)
            return;

        selected = true;

        if (CanvasGroup) LeanTween.alphaCanvas(CanvasGroup, 1, 1);

        this.InvokeDelayed(1, () =>
        {
            SceneFader.LoadScene("CreditsScene");
        });
    }

    public void OnExit()
    {
        if (selected)
            return;

        selected = true;

        if (CanvasGroup) LeanTween.alphaCanvas(CanvasGroup, 1, 1);

        // Exit order: audio cleanup and removal of the Cinematic key happen at once, the game
        // input object is destroyed after 0.2 s, and the application quits after 1 s while the
        // canvas fades.
        AudioManager.Cleanup();

        if (GlobalSave.Current.HasKey("Cinematic")) { GlobalSave.Current.DeleteKey("Cinematic"); }

        this.InvokeDelayed(0.2f, () =>
        {
            Destroy(GameInput.Instance.gameObject);
        });

        this.InvokeDelayed(1, () =>
        {
            Application.Quit();
        });
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        selected = false;
    }


    protected virtual void Start()
    {
        RichPresenceManager.Set_MainMenu();

        Debug.Log("RICH PRESENCE: MAIN MENU");

        Cursor.visible = true;

        StartCoroutine(GameLoader.LoadAllAsync());

        AudioManagerCommands.StopMusicAllInstantly();
        CCTVSystem.Cleanup();

        this.InvokeDelayed(1, () =>
        {
            if(AudioManager.Instance && AudioManager.Instance.IsTitleAltMusicEnabled())
            {
                AudioManager.Instance?.SetCurrentMusic("Alt Main Menu");
            }
            else
            {
                AudioManager.Instance?.SetCurrentMusic("Main Menu");
            }
               
            StartCoroutine(GameLoader.LoadAllAsync());
        });

        // Hooked two seconds in, so presses during that window do not leave the splash; OnDestroy
        // unhooks it.
        this.InvokeDelayed(2, () =>
        {
            InputSystem.onEvent += AnyKeyEventHandling;
        });

        AudioMixerReferenceScript.Instance.GetMainMixer.SetFloat("MusicMasterVolume", VolumeConversion.LinearToDecibel(1));
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        InputSystem.onEvent -= AnyKeyEventHandling;
    }

    public bool OnSplash = true;

    [SerializeField] private UnityEngine.Events.UnityEvent OnAnyKey;

    /// <summary>
    /// Called by the input system for every raw event on any device. It returns at once while
    /// ActiveBSplash is active, then scans every control of the device; each pressed button, d-pad
    /// or key control clears OnSplash and raises OnAnyKey, so several held controls raise the event
    /// several times.
    /// </summary>
    public void AnyKeyEventHandling(UnityEngine.InputSystem.LowLevel.InputEventPtr eventPtr, InputDevice device)
    {
        if (ActiveBSplash?.activeSelf ?? false)
        {
            return;
        }

        if (OnSplash && !eventPtr.IsA<UnityEngine.InputSystem.LowLevel.StateEvent>())
            return;

        foreach (InputControl i in device.allControls)
        {
            if (i is UnityEngine.InputSystem.Controls.ButtonControl || i is UnityEngine.InputSystem.Controls.DpadControl || i is UnityEngine.InputSystem.Controls.KeyControl)
            {
                if (i.IsPressed())
                {
                    OnSplash = false;
                    OnAnyKey?.Invoke();
                }
            }
        }
    }
}
