/*
 * Runs the lifecycle of the hiding heartbeat minigame. StartMinigame hides interaction prompts and
 * the HUD, moves this object to the visible room, turns off that room's global light, sets chase
 * music and sets Oswald.IsRunning false. Update counts down Duration and declares success when it
 * runs out, unless the game has already ended, and also advances InputDelay, which holds back
 * interact input. MinigameFailure and MinigameSuccess both record EVENT_IDENTIFIER as a completed
 * event (success also as a task) and raise their UnityEvents. CleanupMinigame and OnDestroy turn
 * room lighting back on. HeartPathSpawnerScript and HeartSlotV2Script call into this class to end
 * the game and read Duration.
 */
using System.Collections;
using System.Collections.Generic;
using LazyMagic.LazyClasses;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

public class HidingV2Script : BaseMinigame
{
    public override int Priority => 700000;
    public override bool DefaultInputConsumption => true;
    [SerializeField]
    GameObject GameCanvas;

    /// <summary>
    /// Replaced from settings in StartMinigame. HeartPathSpawnerScript stops spawning once
    /// timeRemaining is 5 or less.
    /// </summary>
    public Timer Duration = new Timer(30, 1);
    /// <summary>
    /// Advanced every Update. Until it expires, OnInteractInput swallows input without raising
    /// OnInteractEvent.
    /// </summary>
    public Timer InputDelay = new Timer(4, 1);
    /// <summary>
    /// Set only by failure, while hasGameEnded is set by both outcomes. Update checks both, so
    /// success is not declared after a failure or declared twice.
    /// </summary>
    bool isGameOver = false;
    bool hasGameEnded = false;
    public UnityEvent OnInteractEvent;
    public UnityEvent OnMinigameStart;
    public UnityEvent OnMinigameFailed;
    public UnityEvent OnMinigameWin;

    public TMP_Text debugTMP;

    public AudioClip heartBeatUpClip;
    public AudioClip heartBeatDownClip;
    AudioSource heartBeatAS;
    public AudioMixerGroup mixer;

    /// <summary>
    /// Called by HeartSlotV2Script when a heart whose isLeft is false leaves the slot.
    /// </summary>
    public void HidePrompt()
    {
        Prompt.SetActive(false);
    }

    [SerializeField]
    GameObject TargetForDestruction;
    [SerializeField]
    GameObject Prompt;

    public void StartMinigame()
    {
        _isHeartbeatMinigameActive = true;
        if(GameCanvas != null)
        {
        GameCanvas.SetActive(false);
        }

        // Hides every object tagged InteractionPrompt. Unity's tag search returns only active
        // objects.
        foreach(GameObject go in GameObject.FindGameObjectsWithTag("InteractionPrompt"))
        {
            go.SetActive(false);
        }

        // Duration is rebuilt here, so the countdown length comes from settings and not from the
        // field initializer.
        Duration = new Timer(SingletonMB<HeartbeatMinigameSettings>.Instance.duration, 1);

        // The move and light change happen only when a LocationManager with a visible room exists.
        if (SingletonMB<LocationManager>.Instance && SingletonMB<LocationManager>.Instance.VisibleRoom)
        {
            gameObject.transform.position = SingletonMB<LocationManager>.Instance.VisibleRoom.transform.position;

            var light = SingletonMB<LocationManager>.Instance.VisibleRoom.GlobalLight;
            if (!ReferenceEquals(light, null))
            {
                light?.gameObject?.SetActive(false);
            }
        }

        SingletonMB<GameManager>.Instance?.DisableHUD();
            SingletonMB<AudioManager>.Instance?.SetChaseMusic("Terror - Hiding");
        SingletonMB<AudioManager>.Instance?.StopLoopAudio("Black Heartbeat");

        // Stop Oswald
        var gameMgr = SingletonMB<GameManager>.Instance;
        if (!ReferenceEquals(gameMgr, null))
        {
            if (gameMgr.Oswald)
            {
                gameMgr.Oswald.IsRunning = false;
            }
        }
        
        if(GameCanvas != null)
        {
        GameCanvas.SetActive(true);
        }
        OnMinigameStart?.Invoke();
    }

    IEnumerator SetGameOverDelayed(float secs)
    {
        yield return new WaitForSeconds(secs);
        MinigameFailure();
    }

    IEnumerator SetWinDelayed(float secs)
    {
        yield return new WaitForSeconds(secs);
        MinigameSuccess();
    }

    /// <summary>
    /// Turns the visible room's volume light and global light back on, and clears chase music, even
    /// if CleanupMinigame never ran.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        SingletonMB<AudioManager>.Instance?.ClearChaseMusic();
        SingletonMB<AudioManager>.Instance?.StopLoopAudio("Growl Loop");

        if (SingletonMB<LocationManager>.Instance)
        {
            Room room = SingletonMB<LocationManager>.Instance.VisibleRoom;
            if (room != null)
            {
                // Restore old light
                var volume = room.GlobalVolumeLight;
                if (!ReferenceEquals(volume, null))
                {
                    volume.gameObject.SetActive(true);
                }

                var light = room.GlobalLight;
                if (!ReferenceEquals(light, null))
                {
                    light.gameObject.SetActive(true);
                }
            }
        }
    }

    void Update()
    {
        // When Duration.Run() returns false, the player has survived the full duration, and this
        // counts as success.
        if (!Duration.Run() && !isGameOver && !hasGameEnded)
        {
            MinigameSuccess();
        }

        InputDelay.Run();

        if(debugTMP != null)
        {
        debugTMP.text = "Time: " + Duration.timeRemaining;
        }
    }

    /// <summary>
    /// Returns true on every path, so the input is consumed. OnInteractEvent fires only in the
    /// started phase, once per press.
    /// </summary>
    public override bool OnInteractInput(InputAction.CallbackContext ctx)
    {
        if (!InputDelay.isExpired) return true;
        if(ctx.started){
            OnInteractEvent?.Invoke();
        }
        return true;
    }

    /// <summary>
    /// Debug aid: after the game ends, with debug mode on, the jump input reloads the test scene
    /// additively.
    /// </summary>
    public override bool OnMinigameJumpInput(InputAction.CallbackContext ctx)
    {
        if (hasGameEnded && SingletonMB<HeartbeatMinigameSettings>.Instance.isDebugMode)
        {
            if(ctx.started){
                SceneManager.UnloadSceneAsync("Hiding_V2_Test");
                SceneManager.LoadScene("Hiding_V2_Test", LoadSceneMode.Additive);
            }
        }
        return true;
    }

    /// <summary>
    /// Can be reached from HeartPathSpawnerScript, HeartSlotV2Script or the delayed coroutine.
    /// HeartSlotV2Script guards its own call with failureSent.
    /// </summary>
    public void MinigameFailure()
    {
        _isHeartbeatMinigameActive = false;
        if (GameCanvas != null) GameCanvas.SetActive(false);
        hasGameEnded = true;
        isGameOver = true;
        SingletonMB<AudioManager>.Instance?.PausePlayingMusic();
        GameSave.Current.EventsCompleted.Add(EVENT_IDENTIFIER);
        QuestObjectiveExporter.TryAddToList(JumpStateDebug.PopulateType.EventsCompleted, EVENT_IDENTIFIER);
        OnMinigameFailed?.Invoke();
    }
    /// <summary>
    /// ActiveMinigameSuccess is set here, and HeartSlotV2Script checks it before sending a failure
    /// after a win.
    /// </summary>
    public void MinigameSuccess()
    {
        _isHeartbeatMinigameActive = false;
        hasGameEnded = true;
        ActiveMinigameSuccess = true;

        GameSave.Current.EventsCompleted.Add(EVENT_IDENTIFIER);
        QuestObjectiveExporter.TryAddToList(JumpStateDebug.PopulateType.EventsCompleted, EVENT_IDENTIFIER);
        GameSave.Current.TasksCompleted.Add(EVENT_IDENTIFIER);
        QuestObjectiveExporter.TryAddToList(JumpStateDebug.PopulateType.TasksCompleted, EVENT_IDENTIFIER);
        OnMinigameWin?.Invoke();
    }

    public void UpdateAI()
    {
        SingletonMB<BonnieController>.Instance?.QueueStopChase();
    }

    public void PlayHalfBeat(bool isUp)
    {
    }

    /// <summary>
    /// Restores music, HUD, text box and room lighting, then asks BonnieController to stop the
    /// chase. TargetForDestruction is destroyed last, if it is set.
    /// </summary>
    public void CleanupMinigame()
    {
        SingletonMB<AudioManager>.Instance?.ClearChaseMusic();

        SingletonMB<GameManager>.Instance?.EnableHUD();
        SingletonMB<TextBox>.Instance?.DisplayCurrent();

        if (SingletonMB<LocationManager>.Instance && SingletonMB<LocationManager>.Instance.VisibleRoom != null)
        {
            // Restore old light
            var volume = SingletonMB<LocationManager>.Instance.VisibleRoom.GlobalVolumeLight;
            if (!ReferenceEquals(volume, null))
            {
                volume?.gameObject?.SetActive(true);
            }

            var light = SingletonMB<LocationManager>.Instance.VisibleRoom.GlobalLight;
            if (!ReferenceEquals(light, null))
            {
                light?.gameObject?.SetActive(true);
            }
        }

        UpdateAI();

        if (TargetForDestruction)
        {
            Destroy(TargetForDestruction);
        }
    }
}
