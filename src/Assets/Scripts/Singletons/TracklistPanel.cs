/*
 * Runs an alternate-music options list. On Start each dropdown is set to 1 or 0 from the audio
 * manager's matching enabled flag and its change event is raised; on disable, settings are saved
 * through GameLoader. As an input listener it consumes move, scroll and cancel input: moves and
 * scroll steps go to the selection manager, after which SnapScrollbar keeps the new selection
 * visible, while cancel raises OnBackEvent.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class TracklistPanel : SingletonInputListener<TracklistPanel>
{
    public int prioVal;
    [SerializeField] private SelectionManager selectionManager;
    [SerializeField] private RectTransform Content;
    [SerializeField] private RectTransform Viewport;
    [SerializeField] private ScrollRect ScrollRect;

    [SerializeField] private float scrollOffsetY = 85;

    public UnityEvent OnBackEvent;

    /// <summary>
    /// Scales with prioVal in steps of 100000; a prioVal of 0 gives 0.
    /// </summary>
    public override int Priority => 100000 * prioVal;

    public override bool DefaultInputConsumption => true;

    public TMP_Dropdown titleAltMusic;
    public TMP_Dropdown pizDiningFutureAltMusic;
    public TMP_Dropdown pizDiningPastAltMusic;
    public TMP_Dropdown schoolAltMusic;
    public TMP_Dropdown ep1ArcadeAltMusic;
    public TMP_Dropdown hatGameAltMusic;
    public TMP_Dropdown helpulesAltMusic;
    public TMP_Dropdown saveThemAltMusic;
    public TMP_Dropdown slideyPuzzleAltMusic;
    public TMP_Dropdown cometShooterAltMusic;
    public TMP_Dropdown spaceShooterAltMusic;
    public TMP_Dropdown roadCrossingAltMusic;
    public TMP_Dropdown skeeBallAltMusic;

    private void Start()
    {
        titleAltMusic.value = AudioManager.Instance.IsTitleAltMusicEnabled() ? 1 : 0;
        // Setting value raises the change event only when the value differs, so it is raised here
        // too so listeners run either way; the argument is always 0, not the new value.
        titleAltMusic.onValueChanged?.Invoke(0);

        pizDiningFutureAltMusic.value = AudioManager.Instance.IsDinAreaFutureAltMusicEnabled() ? 1 : 0;
        pizDiningFutureAltMusic.onValueChanged?.Invoke(0);

        pizDiningPastAltMusic.value = AudioManager.Instance.IsDinAreaPastAltMusicEnabled() ? 1 : 0;
        pizDiningPastAltMusic.onValueChanged?.Invoke(0);

        ep1ArcadeAltMusic.value = AudioManager.Instance.IsARCAltMusicEnabled() ? 1 : 0;
        ep1ArcadeAltMusic.onValueChanged?.Invoke(0);

        schoolAltMusic.value = AudioManager.Instance.IsSCHAltMusicEnabled() ? 1 : 0;
        schoolAltMusic.onValueChanged?.Invoke(0);

        hatGameAltMusic.value = AudioManager.Instance.IsHatGameAltMusicEnabled() ? 1 : 0;
        hatGameAltMusic.onValueChanged?.Invoke(0);

        helpulesAltMusic.value = AudioManager.Instance.IsHelpulesAltMusicEnabled() ? 1 : 0;
        helpulesAltMusic.onValueChanged?.Invoke(0);

        saveThemAltMusic.value = AudioManager.Instance.IsSaveThemAltMusicEnabled() ? 1 : 0;
        saveThemAltMusic.onValueChanged?.Invoke(0);

        slideyPuzzleAltMusic.value = AudioManager.Instance.IsSlideyPiecesAltMusicEnabled() ? 1 : 0;
        slideyPuzzleAltMusic.onValueChanged?.Invoke(0);

        cometShooterAltMusic.value = AudioManager.Instance.IsCometShooterAltMusicEnabled() ? 1 : 0;
        cometShooterAltMusic.onValueChanged?.Invoke(0);

        spaceShooterAltMusic.value = AudioManager.Instance.IsSpaceShooterAltMusicEnabled() ? 1 : 0;
        spaceShooterAltMusic.onValueChanged?.Invoke(0);

        roadCrossingAltMusic.value = AudioManager.Instance.IsRoadCrossingAltMusicEnabled() ? 1 : 0;
        roadCrossingAltMusic.onValueChanged?.Invoke(0);

        skeeBallAltMusic.value = AudioManager.Instance.IsSkeeBallAltMusicEnabled() ? 1 : 0;
        skeeBallAltMusic.onValueChanged?.Invoke(0);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        GameLoader.TrySaveSettings();
    }

    public override bool OnMoveInput(InputAction.CallbackContext ctx)
    {
        // Only the started phase moves, so holding a direction moves one step.
        if (ctx.started)
        {
            selectionManager.OnMoveInput(ctx);
            SnapScrollbar();
        }

        return DefaultInputConsumption;
    }

    public override bool OnMouseScrollInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started)
        {
            selectionManager.Move(new UnityEngine.Vector2()
            {
                x = 0,
                y = ctx.ReadValue<float>(),
            });
            SnapScrollbar();
        }

        return DefaultInputConsumption;
    }

    public override bool OnCancelInput(InputAction.CallbackContext ctx)
    {

        if (ctx.started)
        {
            HandleCancelInput();
        }

        return DefaultInputConsumption;
    }

    public void HandleCancelInput()
    {
        OnBackEvent?.Invoke();
    }

    public void SnapScrollbar()
    {
        // Layout is forced first so the positions read below reflect the selection just moved to.
        Canvas.ForceUpdateCanvases();

        RectTransform SelectedRect = selectionManager.Selected.GetRectTransform();
        // The selection's y in viewport space is compared with bands at 15% and 85% of the
        // viewport height below its origin: with a 1000-unit viewport, a selection below y = -850
        // scrolls the content down to it, one above y = -150 scrolls up to it, and one between is
        // left alone.
        if (Viewport.transform.InverseTransformPoint(SelectedRect.position).y < -(Viewport.GetHeight()) * 0.85f)
        {
            // Moves the content by minus the selection's viewport y, minus half its height and the
            // viewport height, plus scrollOffsetY, putting the selection roughly scrollOffsetY
            // above the viewport bottom.
            Content.anchoredPosition = new Vector2(Content.anchoredPosition.x, Viewport.transform.InverseTransformPoint(Content.transform.position).y - Viewport.transform.InverseTransformPoint(SelectedRect.position).y - SelectedRect.GetHeight() / 2f - (Viewport.GetHeight()) + scrollOffsetY);
        }
        else if (Viewport.transform.InverseTransformPoint(SelectedRect.position).y > -(Viewport.GetHeight()) * 0.15f)
        {
            // Same form without the viewport height, putting the selection roughly scrollOffsetY
            // below the viewport top.
            Content.anchoredPosition = new Vector2(Content.anchoredPosition.x, Viewport.transform.InverseTransformPoint(Content.transform.position).y - Viewport.transform.InverseTransformPoint(SelectedRect.position).y - SelectedRect.GetHeight() / 2f - scrollOffsetY);
        }

        // Keeps the scrollbar in its 0..1 range after the content was moved directly.
        ScrollRect.verticalScrollbar.value = Mathf.Clamp(ScrollRect.verticalScrollbar.value, 0, 1);
    }
}
