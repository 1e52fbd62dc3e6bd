using ZALRIVAN;
using AI = ZALRIVAN.AI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LazyMagic.LazyClasses;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.Rendering.Universal;

public class HeartbeatMinigameScript : BaseMinigame
{
    [SerializeField] private bool DontEnableHUDOnDestroy;
    [SerializeField] private GameObject GameCanvas;

    public Timer Duration = new(10, 1, false);
    public int AllowedMisses = 2;
    public float DecreaseElapsedPerMiss = 0.2f;

    [SerializeField] private float maxShakeMagnitude = 0.01f;
    [SerializeField, Range(0, 1)] private float minHeartbeatVolume = 0.5f;
    [SerializeField, Range(0, 1)] private float maxHeartbeatVolume = 1f;
    [SerializeField, Range(0, 1)] private float maxBackgroundFadeAlpha = 1f;
    private static readonly Dictionary<HeartBeatingState, HeartInfoValue> HeartBeatStateThreshold = new()
    {
        { HeartBeatingState.FAST, new(0.5f, 0.6f) },
        { HeartBeatingState.NORMAL, new(0.75f, 0.75f) },
        { HeartBeatingState.CALM, new(1f, 0.90000004f) },
    };
    private HeartBeatingState HeartBeatState = HeartBeatingState.UNINITIALIZED;

    [SerializeField] private AutoSpawner passiveHeart;
    [SerializeField] private HeartbeatComposer Composer;
    [SerializeField] private Transform HeartHolder;
    [SerializeField] private MixedAudioClip PassiveHeartSound;
    [SerializeField] private ECGMinigameVFX ECGFeedback;

    public bool InputReady = false;
    public int TotalMisses;
    public override int Priority => 700_000;
    public override bool DefaultInputConsumption => true;
    [SerializeField] private Camera currentCamera;
    [SerializeField] private CameraShake cameraShake;
    [SerializeField] private BackgroundFade backgroundFade;
    private struct HeartInfoValue
    {
        public float value;
        public float spawnInterval;
        public HeartInfoValue(float val1, float val2)
        {
            this.value = val1;
            this.spawnInterval = val2;
        }
    }
    private enum HeartBeatingState
    {
        UNINITIALIZED = 0,
        FAST = 1,
        NORMAL = 2,
        CALM = 3,
    }
    public HeartbeatComposer ActiveComposer => Composer;

    public void HeartMissed() => HeartMissed(1);
    public void HeartMissed(int count)
    {
        TotalMisses += count;
        Duration.SetElapsed(Mathf.Max(0, Duration.elapsedSeconds - (DecreaseElapsedPerMiss * count)));

        float t = Mathf.Clamp01((float)TotalMisses / AllowedMisses);

        cameraShake.Shake(Mathf.Clamp(t * this.maxShakeMagnitude, 0, this.maxShakeMagnitude), 100);
        this.PassiveHeartSound.PlayingSource.volume = this.minHeartbeatVolume + t * (this.maxHeartbeatVolume - this.minHeartbeatVolume);
        this.backgroundFade.SetAlpha(Mathf.Clamp(t * this.maxBackgroundFadeAlpha, 0f, this.maxBackgroundFadeAlpha), 1f);

        if (this.ECGFeedback)
        {
            this.ECGFeedback.PlayFailedVFX();
        }

    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

#if !UNITY_SERVER || UNITY_EDITOR
        SingletonMB<AudioManager>.Instance?.ClearChaseMusic();
        SingletonMB<AudioManager>.Instance?.StopLoopAudio("Growl Loop");
        if (SingletonMB<LocationManager>.Instance)
        {
            var room = SingletonMB<LocationManager>.Instance.VisibleRoom;
            if (room != null)
            {
                room.GlobalVolumeLight?.gameObject.SetActive(true);
                room.GlobalLight?.gameObject.SetActive(true);
            }
        }
#endif
    }
    public void StartMinigame()
    {
        _isHeartbeatMinigameActive = true;

        if (GameCanvas != null)
        {
            GameCanvas.SetActive(false);
        }
        GameObject[] interactables = GameObject.FindGameObjectsWithTag("InteractionPrompt");
        foreach (GameObject item in interactables)
        {
            item.SetActive(false);
        }

        if (SingletonMB<LocationManager>.Instance && SingletonMB<LocationManager>.Instance.VisibleRoom)
        {
            transform.position = SingletonMB<LocationManager>.Instance.VisibleRoom.transform.position;
            SingletonMB<LocationManager>.Instance.VisibleRoom.GlobalLight?.gameObject?.SetActive(false);
        }



        SingletonMB<GameManager>.Instance?.DisableHUD();
        StartCoroutine(ShowInstructions());
        SingletonMB<AudioManager>.Instance?.SetChaseMusic("Terror - Hiding");
        SingletonMB<AudioManager>.Instance?.StopLoopAudio("Black Heartbeat");

        var manager = SingletonMB<GameManager>.Instance;
        if (manager != null && manager.Oswald)
        {
            manager.Oswald.IsRunning = false;

        }

        cameraShake.Setup(this.currentCamera);
    }

    private IEnumerator ShowInstructions()
    {
        bool isBonnieNearby = SingletonMB<HidingLocationManager>.Instance?.IsBonnieNearby() ?? false;

        if (!isBonnieNearby && GameCanvas != null) GameCanvas.SetActive(true);

        var waitUntilFade = new WaitForSeconds(0.77f);
        yield return waitUntilFade;

        var waitUntilBonnieDetects = new WaitForSeconds(1);
        yield return waitUntilBonnieDetects;

        InputReady = true;


        TotalMisses = 0;
        OnMinigameStart?.Invoke();

        if (isBonnieNearby)
        {
            bool shouldSpawn = SingletonMB<HidingLocationManager>.Instance?.RollInstantlyFound() ?? false;

            if (shouldSpawn)
            {
                bool instantlyFound = SingletonMB<HidingLocationManager>.Instance?.RollInstantlyFound() ?? false;

                if (!instantlyFound)
                {
                    yield break;
                }

                InputReady = false;
                yield return new WaitForSeconds(0);
                TotalMisses = int.MaxValue;
                EndMinigame();
                yield break;

            }

        }
        if (GameCanvas != null) GameCanvas.SetActive(true);
        TotalMisses = 0;
        InputReady = true;
        OnMinigameStart?.Invoke(); // For staring animations
    }

    private void Update()
    {
        if (InputReady)
        {
            if (!Duration.Run() || TotalMisses >= AllowedMisses)
            {
                InputReady = false;
                EndMinigame();
            }

            float normalizedTime = Duration.normalizedElapsed;
            foreach (var item in HeartBeatStateThreshold)
            {
                if (normalizedTime >= item.Value.value)
                {
                    continue;
                }
                else
                {
                    if (HeartBeatState == item.Key) break;

                    Composer.ComposeInterval = new(item.Value.spawnInterval, 1, false);
                    HeartBeatState = item.Key;

                    string audioName = string.Empty;
                    switch (item.Key)
                    {
                        case HeartBeatingState.FAST:
                            audioName = "Heartbeat (Fast)";
                            Composer?.SetSpeedScale(2.1f * (SingletonMB<GameManager>.Instance?.Oswald?.Heartbeat ?? 1));
                            break;
                        default:
                        case HeartBeatingState.NORMAL:
                            audioName = "Heartbeat (Normal)";
                            Composer?.SetSpeedScale(1.6800001f * (SingletonMB<GameManager>.Instance?.Oswald?.Heartbeat ?? 1));
                            break;
                        case HeartBeatingState.CALM:
                            audioName = "Heartbeat (Calm)";
                            Composer?.SetSpeedScale(1.4f * (SingletonMB<GameManager>.Instance?.Oswald?.Heartbeat ?? 1));
                            break;
                    }

                    if (SoundDatabaseDataScript.TryGetAudioByType(AudioDatabaseType.HidingMinigame, audioName, out var audio, PlayMode.SingleFromMultipleRandomByWeight))
                    {
                        if (!this.PassiveHeartSound.PlayingSource)
                        {
                            this.PassiveHeartSound.Clip = audio;
                            this.PassiveHeartSound.PlayLoop(transform, SingletonSO<AudioMixerReferenceScript>.Instance?.GetSFXGroup, 1.0f, false);
                            this.PassiveHeartSound.PlayingSource.volume = this.minHeartbeatVolume;
                        }
                        else
                        {
                            this.PassiveHeartSound.PlayingSource.clip = audio;
                            this.PassiveHeartSound.PlayingSource.Play();
                            this.PassiveHeartSound.PlayingSource.volume = this.minHeartbeatVolume;
                        }
                    }

                    // Set heart spawn rate
                    if (passiveHeart)
                    {
                        passiveHeart.interval = item.Value.spawnInterval;
                        passiveHeart.elapsed = passiveHeart.interval;
                        if (!passiveHeart.enabled)
                        {
                            passiveHeart.enabled = true;
                        }
                    }
                    break;
                }
            }
        }
    }
    public UnityEvent OnDPadUpEvent, OnDPadDownEvent, OnDPadLeftEvent, OnDPadRightEvent;
    public UnityEvent OnDPadUpReleaseEvent, OnDPadDownReleaseEvent, OnDPadLeftReleaseEvent, OnDPadRightReleaseEvent;
    public UnityEvent OnButtonNorthEvent, OnButtonSouthEvent, OnButtonWestEvent, OnButtonEastEvent;
    public override bool OnMinigameLNorthInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started)
        {
            OnDPadUpEvent?.Invoke();
        }
        else if (ctx.canceled)
        {
            OnDPadUpReleaseEvent?.Invoke();
        }
        return true;
    }
    public override bool OnMinigameLSouthInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started)
        {
            OnDPadDownEvent?.Invoke();
        }
        else if (ctx.canceled)
        {
            OnDPadDownReleaseEvent?.Invoke();
        }
        return true;
    }
    public override bool OnMinigameLEastInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started)
        {
            OnDPadRightEvent?.Invoke();
        }
        else if (ctx.canceled)
        {
            OnDPadRightReleaseEvent?.Invoke();
        }
        return true;
    }
    public override bool OnMinigameLWestInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started)
        {
            OnDPadLeftEvent?.Invoke();
        }
        else if (ctx.canceled)
        {
            OnDPadLeftReleaseEvent?.Invoke();
        }
        return true;
    }

    public override bool OnMinigameRNorthInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started)
        {
            OnButtonNorthEvent?.Invoke();

        }
        return true;
    }
    public override bool OnMinigameRSouthInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started)
        {
            OnButtonSouthEvent?.Invoke();
        }
        return true;
    }
    public override bool OnMinigameREastInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started)
        {
            OnButtonEastEvent?.Invoke();
        }
        return true;
    }
    public override bool OnMinigameRWestInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started)
        {
            OnButtonWestEvent?.Invoke();
        }
        return true;
    }

    public override void EndMinigame()
    {
        if (TotalMisses < AllowedMisses)
        {
            MinigameSuccess();
        }
        else
        {
            MinigameFailure();
        }

        WaitUntil waitUntilHeartsCleared = new WaitUntil(() => this.HeartHolder.childCount < 1);
        this.InvokeDelayed(waitUntilHeartsCleared, () =>
        {
            OnMinigameEnded?.Invoke();
        });
    }
    public UnityEvent OnMinigameStart, OnMinigameWin, OnMinigameEnded, OnMinigameFailed;

    public void UpdateAI()
    {
        SingletonMB<BonnieController>.Instance?.QueueStopChase();
    }
    public void GoNearPlayerAndUpdateAI()
    {
        SingletonMB<BonnieController>.Instance?.AddPriorityAction(new AIActionInfo(AI.AIActions.GoToPlayerProximity, AIActionEndType.EndOfAction, 4f), true);
        UpdateAI();
    }

    [SerializeField] private GameObject TargetForDestruction;
    public void CleanupWhenBonnieProximityEnded()
    {
        EasyUnityInternals.EasySingleton.GetInstance.InvokeDelayed(new WaitUntil(() => SingletonMB<BonnieController>.Instance && !SingletonMB<BonnieController>.Instance.IsCurrentAction(AI.AIActions.GoToPlayerProximity)), () =>
        {
            if (!DontEnableHUDOnDestroy) SingletonMB<GameManager>.Instance?.EnableHUD();
            if (SingletonMB<LocationManager>.Instance && SingletonMB<LocationManager>.Instance.VisibleRoom != null)
            {
                SingletonMB<LocationManager>.Instance.VisibleRoom.GlobalVolumeLight?.gameObject?.SetActive(true);
                SingletonMB<LocationManager>.Instance.VisibleRoom.GlobalLight?.gameObject?.SetActive(true);
            }

            if (TargetForDestruction)
                Object.Destroy(TargetForDestruction);
        });
    }

    public void CleanupMinigame()
    {
        EasyUnityInternals.EasySingleton.GetInstance.InvokeDelayed(new WaitForSeconds(2f), () =>
        {
            if (!DontEnableHUDOnDestroy) SingletonMB<GameManager>.Instance?.EnableHUD();

            if (SingletonMB<LocationManager>.Instance && SingletonMB<LocationManager>.Instance.VisibleRoom != null)
            {
                SingletonMB<LocationManager>.Instance.VisibleRoom.GlobalVolumeLight?.gameObject?.SetActive(true);
                SingletonMB<LocationManager>.Instance.VisibleRoom.GlobalLight?.gameObject?.SetActive(true);
            }

            if (TargetForDestruction)
                Object.Destroy(TargetForDestruction);
        });
    }

    public void CleanupWhenBonnieIsOutside()
    {
        this.InvokeDelayed(new WaitUntil(() => !SingletonMB<BonnieController>.Instance.IsSameRoom && SingletonMB<BonnieController>.Instance.IsPatrollingMode), () =>
        {
            CleanupMinigame();
        });
    }

    public void CleanupWhenHeartsCleared()
    {
        this.InvokeDelayed(new WaitUntil(() => HeartHolder.childCount <= 0), () =>
        {
            CleanupMinigame();
        });
    }

    public void CleanupAfterSeconds(float delay)
    {
        this.InvokeDelayed(delay, () =>
        {
            CleanupMinigame();
        });
    }

    protected virtual void MinigameSuccess()
    {
        _isHeartbeatMinigameActive = false;

        UpdateAI();
        ActiveMinigameSuccess = true;

#if !UNITY_SERVER || UNITY_EDITOR
        SingletonMB<AudioManager>.Instance?.ClearChaseMusic();
#endif

        GameSave.Current.EventsCompleted.Add(EVENT_IDENTIFIER);
        QuestObjectiveExporter.TryAddToList(JumpStateDebug.PopulateType.EventsCompleted, EVENT_IDENTIFIER);
        GameSave.Current.TasksCompleted.Add(EVENT_IDENTIFIER);
        QuestObjectiveExporter.TryAddToList(JumpStateDebug.PopulateType.TasksCompleted, EVENT_IDENTIFIER);

        OnMinigameWin?.Invoke();
    }

    protected virtual void MinigameFailure()
    {
        _isHeartbeatMinigameActive = false;
        if (GameCanvas != null) GameCanvas.SetActive(false);

#if !UNITY_SERVER || UNITY_EDITOR
        SingletonMB<AudioManager>.Instance?.ClearChaseMusic();
#endif
        GameSave.Current.EventsCompleted.Add(EVENT_IDENTIFIER);
        QuestObjectiveExporter.TryAddToList(JumpStateDebug.PopulateType.EventsCompleted, EVENT_IDENTIFIER);

        OnMinigameFailed?.Invoke();
    }
}
