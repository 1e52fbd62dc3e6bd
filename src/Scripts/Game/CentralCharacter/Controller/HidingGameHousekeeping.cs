/*
 * Prepares and tears down the hiding minigame scene around the player. Start hides the canvas,
 * active interaction prompts and the HUD. It moves this object into the visible room, turns off
 * the room's global light and stops the player running. Then it either fails at once through the
 * no-game timing when Bonnie is reported nearby, or shows the canvas, raises OnMinigameStart and
 * begins the timed animation. CleanupMinigame, which OnDestroy also runs, restores the HUD and
 * lighting and queues a chase stop.
 */
using ZALRIVAN.AI;
using LazyMagic.LazyClasses;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class HidingGameHousekeeping : SingletonMB<HidingGameHousekeeping>
{
    public Timer InputDelay = new Timer(4, 1, false);

    [SerializeField] [Tooltip("Unless this is the one breathing game, this should be assigned.")]
    MechanicHidingMinigame HideMechanic;
    [SerializeField] GameObject GameCanvas;
    public UnityEvent OnInteractEvent;
    public UnityEvent OnMinigameStart, OnMinigameFailed, OnMinigameWin;
    [SerializeField] GameObject TargetForDestruction;
    [SerializeField] HidingGameTiming AnimationTiming;
    [SerializeField] GameObject[] SearchGraphicsAndAudio;
    public UnityEvent OnBonnieOnScreenEnd;

    protected void OnEnable()
    {
        // These listeners hide the overworld vignette when a minigame starts and show it again on
        // a win. A failure leaves the vignette as it was.
        OnMinigameStart.AddListener(() => SetOverworldVignette(false));
        OnMinigameWin.AddListener(() => SetOverworldVignette(true));

        // Panning of the hiding camera is locked here and re-allowed in OnDestroy, so those two
        // calls form a pair.
        if (SingletonMB<PlayerController>.Instance is OswaldController OC)
            if (OC.hidingCamController != null)
            {
                OC.hidingCamController.DisablePanCamera();
            }
    }

    /// <summary>
    /// Start runs after the first OnEnable, so the vignette listeners are already attached when
    /// StartMinigame raises OnMinigameStart.
    /// </summary>
    void Start() => StartMinigame();

    void StartMinigame()
    {
        if (GameCanvas != null)
            GameCanvas.SetActive(false);

        // FindGameObjectsWithTag returns only active objects, so prompts that are already inactive
        // are not touched.
        GameObject[] checkForInteractionPrompts = GameObject.FindGameObjectsWithTag("InteractionPrompt");
        foreach (var item in checkForInteractionPrompts)
            item.SetActive(false);

        SingletonMB<GameManager>.Instance?.DisableHUD();

        // The new position keeps the room's y and z but takes x from the tracker control. For
        // example, a room at (20, 3, 0) with tracker x 24.5 gives (24.5, 3, 0).
        if (SingletonMB<LocationManager>.Instance && SingletonMB<LocationManager>.Instance.VisibleRoom)
        {
            var pos = SingletonMB<LocationManager>.Instance.VisibleRoom.transform.position;
            pos.x = SingletonMB<LocationManager>.Instance.VisibleRoom.Tracker.GetControl.position.x;
            transform.position = pos;

            Light2D light = SingletonMB<LocationManager>.Instance.VisibleRoom.GlobalLight;
            if (light != null)
                light?.gameObject?.SetActive(false);
        }


        SingletonMB<AudioManager>.Instance?.StopLoopAudio("Black Heartbeat");
        SingletonMB<AudioManager>.Instance?.StopLoopAudio("Growl Loop");

        GameManager GM = SingletonMB<GameManager>.Instance;
        if (GM != null && GM.Oswald)
        {
            GM.Oswald.IsRunning = false;
        }

        // When Bonnie is nearby no game is played. MinigameFailure closes the canvas and fires
        // OnMinigameFailed, then the timing component runs its no-game path. OnMinigameStart never
        // fires on this branch, so the vignette is not hidden.
        if (SingletonMB<HidingLocationManager>.Instance != null && SingletonMB<HidingLocationManager>.Instance.IsBonnieNearby())
        {
            this.MinigameFailure();
            AnimationTiming.NoGame();
        }
        else
        {
            if (GameCanvas != null)
                GameCanvas.SetActive(true);

            OnMinigameStart?.Invoke();

            AnimationTiming.BeginGame();
        }
    }

    void SetOverworldVignette(bool flag)
    {
        var vignetteEffect = FindObjectOfType<ChaseEffectManager>();
        if (vignetteEffect != null)
            vignetteEffect.postProcessProfile?.SetActive(flag);
    }

    /// <summary>
    /// The canvas is closed before OnMinigameFailed fires, so listeners already see it hidden. The
    /// heavy breathing loop is stopped afterwards.
    /// </summary>
    public void MinigameFailure()
    {
        if (GameCanvas != null)
            GameCanvas.SetActive(false);

        OnMinigameFailed?.Invoke();

        SingletonMB<AudioManager>.Instance?.StopLoopAudio("Minigame Heavy Breathing");
    }

    /// <summary>
    /// Raising OnMinigameWin also re-shows the overworld vignette through the listener added in
    /// OnEnable. After that, TargetForDestruction is destroyed if one is assigned.
    /// </summary>
    public void MinigameSuccess()
    {
        OnMinigameWin?.Invoke();

        if (TargetForDestruction)
        {
            Destroy(TargetForDestruction);
        }
    }

    public void ClearSearchFeedback()
    {
        foreach (var item in SearchGraphicsAndAudio)
        {
            item.SetActive(false);
        }
    }

    public void UpdateAI()
    {
        SingletonMB<BonnieController>.Instance?.QueueStopChase();
    }

    /// <summary>
    /// Reverses what StartMinigame changed: it re-enables the HUD, the room's global volume and its
    /// global light. It also redisplays the current text box entry, asks BonnieController to queue
    /// a chase stop, and stops coroutines started on this component.
    /// </summary>
    public void CleanupMinigame()
    {
        SingletonMB<AudioManager>.Instance?.ClearChaseMusic();
        SingletonMB<GameManager>.Instance?.EnableHUD();
        SingletonMB<TextBox>.Instance?.DisplayCurrent();

        if (SingletonMB<LocationManager>.Instance && SingletonMB<LocationManager>.Instance.VisibleRoom != null)
        {
            Volume volume = SingletonMB<LocationManager>.Instance.VisibleRoom.GlobalVolumeLight;
            if (volume != null)
                volume?.gameObject?.SetActive(true);

            Light2D light = SingletonMB<LocationManager>.Instance.VisibleRoom.GlobalLight;
            if (light != null)
                light?.gameObject?.SetActive(true);
        }

        UpdateAI();

        this.StopAllCoroutines();
    }

    /// <summary>
    /// Runs the full cleanup and then repeats the chase-music clear and the lighting restore, so
    /// teardown happens even if nothing called CleanupMinigame first. base.OnDestroy runs last.
    /// </summary>
    protected override void OnDestroy()
    {
        CleanupMinigame();
        Debug.Log("Noise: HidingV2Script OnDestroy");
        if (SingletonMB<PlayerController>.Instance is OswaldController OC)
            if (OC.hidingCamController != null)
            {
                OC.hidingCamController.AllowPanCamera();
            }

        SingletonMB<AudioManager>.Instance?.ClearChaseMusic();

        if (SingletonMB<LocationManager>.Instance)
        {
            Room visibleRoom = SingletonMB<LocationManager>.Instance.VisibleRoom;
            if (visibleRoom != null && visibleRoom != null)
            {
                Volume volume = visibleRoom.GlobalVolumeLight;
                if (volume != null)
                    volume.gameObject.SetActive(true);

                Light2D light = visibleRoom.GlobalLight;
                if (light != null)
                    light.gameObject.SetActive(true);
            }
        }

        OnMinigameStart.RemoveListener(() => SetOverworldVignette(false));
        OnMinigameWin.RemoveListener(() => SetOverworldVignette(true));
        base.OnDestroy();
    }
}
