/*
 * Runs a cutscene scene as a high-priority input listener. Start hides the player characters and
 * HUD when a GameManager exists and can power the generator, then Update marks the controller
 * ready from ReadyTimer. Once ready, holding the skip input fills a progress image over
 * SkipHoldDuration seconds and calls EndCinematic when it reaches 1. EndCinematic runs once, waits
 * until it is ready, no scene is loading and the end is unlocked, then fades through SceneFader
 * either to the SkipInfo destination after a skip or to the configured next cinematic or room.
 * AutoInteraction dialogue is copied into the save's day dialogue when the cutscene becomes ready
 * and again on a skip.
 */
using LazyMagic.LazyClasses;
using Newtonsoft.Json.Linq;
using NoxLibrary;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


/// <summary>
/// Make a cinematic
/// </summary>
public class CinematicsController : SingletonInputListener<CinematicsController>
{
    public bool AutoFixGenerator = true;
    public bool FastTransition = false;
    /// <summary>
    /// Picks the branch EndCinematic takes when it is not skipping. Room and RoomVent both count as
    /// a room, and OnInvoke ends without any scene change.
    /// </summary>
    [SerializeField] NextSceneType nextSceneType = NextSceneType.Cinematic;    
    /// <summary>
    /// While true, Update drops any skip hold each frame and EndCinematic's deferred exit keeps
    /// waiting, so the cutscene cannot end until UnlockEndCinematic clears it.
    /// </summary>
    public bool LockedEndCinematic = false;
    [SerializeField] UnityEvent OnFixGenerator;
    [SerializeField] UnityEvent OnCinematicReady;
    [SerializeField] UnityEvent OnCinematicEnd;
    [SerializeField] string nextCinematic;
    [SerializeField] bool returnToCurrentRoom = false;
    [SerializeField] string nextRoom;
    /// <summary>
    /// Update polls this every frame, and IsReady is set on each frame where Run returns false.
    /// </summary>
    Timer ReadyTimer = new Timer(1, 1, false);
    bool IsReady = false;
    /// <summary>
    /// When true, a completed skip ignores skipInfo and follows the normal next-scene route
    /// instead.
    /// </summary>
    public bool SkipUseDefault = false;
    public bool DisableSkip = false;
    /// <summary>
    /// Destination and side effects that EndCinematic applies only when the end came from a
    /// completed skip hold.
    /// </summary>
    [SerializeField] SkipInfo skipInfo;
    
    // Skip
    bool SkipTriggered;
    bool OnSkipHold = false;
    float SkipHoldCurrent = 0;
    /// <summary>
    /// Set in Start to 1 / SkipHoldDuration. With the default duration of 2 the factor is 0.5, so
    /// SkipHoldCurrent reaches 1 after two seconds of holding.
    /// </summary>
    float SkipHoldDeltaFactor;    
    [SerializeField] float SkipHoldDuration = 2;
    [SerializeField] GameObject SkipButton;
    [SerializeField] GameObject SkipProgressContainer;
    float MaxRectLeftValue;
    [SerializeField] Image SkipProgress;
    [SerializeField] CanvasGroup SkipTextCanvas;
    [SerializeField] Animator SkipAnimation;
    /// <summary>
    /// SequenceDialogues are recorded when the cutscene becomes ready if skipping is allowed, while
    /// SkippedDialogues are recorded only when a skip ends the cutscene.
    /// </summary>
    [SerializeField] List<AutoInteraction> SequenceDialogues;
    [SerializeField] List<AutoInteraction> SkippedDialogues;

    // audio    
    [SerializeField] MixedAudioClip SkipStart;
    [SerializeField] MixedAudioClip SkipHold;
    [SerializeField] MixedAudioClip SkipCancel;
    [SerializeField] MixedAudioClip SkipDone;
    [SerializeField] List<AutoMusic> MusicToLoad;
    [SerializeField] UnityEvent onSkipSucess;

    /// <summary>
    /// Latched by EndCinematic so only the first call schedules an exit.
    /// </summary>
    bool IsEnding = false;
    /// <summary>
    /// Very near top priority, atop TextBox, Calibrations and Releveances.
    /// </summary>
    public override int Priority => 400000;
    /// <summary>
    /// Input handled here is reported as consumed unless a handler returns false.
    /// </summary>
    public override bool DefaultInputConsumption => true;
    bool IsNextSceneACinematic => nextSceneType.Equals(NextSceneType.Cinematic);
    bool IsNextSceneARoom => nextSceneType.Equals(NextSceneType.Room) || nextSceneType.Equals(NextSceneType.RoomVent);
    bool IsNextOnInvoke => nextSceneType.Equals(NextSceneType.OnInvoke);

    bool NotReturnToCurrentRoom => !returnToCurrentRoom;
    bool IsNotReady => !IsReady;

    /// <summary>
    /// The three setters override the inspector route at runtime. The first two clear
    /// returnToCurrentRoom, which EndCinematic checks before nextRoom.
    /// </summary>
    public void SetNextSceneCinematic(string cinematic)
    {
        nextSceneType = NextSceneType.Cinematic;
        nextCinematic = cinematic;
        returnToCurrentRoom = false;
    }
    public void SetNextSceneRoom(string room)
    {
        nextSceneType = NextSceneType.Room;
        nextRoom = room;
        returnToCurrentRoom = false;
    }
    /// <summary>
    /// Leaves nextRoom untouched, but EndCinematic ignores it while returnToCurrentRoom is true.
    /// </summary>
    public void SetNextSceneCurrentRoom()
    {
        nextSceneType = NextSceneType.Room;
        returnToCurrentRoom = true;
    }

    /// <summary>
    /// Every started press is counted into the save and reported to the "Impatient" achievement,
    /// even before the cutscene is ready. Before ready it returns false so the input is not
    /// claimed. Afterwards the press goes to a visible TextBox and is consumed.
    /// </summary>
    public override bool OnInteractInput(InputAction.CallbackContext ctx) {
        if (ctx.started) {
            GameSave.Current.CutsceneInteractionCount += 1;

            AchievementHook.SetAchievementAcquired("Impatient", GameSave.Current.CutsceneInteractionCount);
        }

        if (IsNotReady)
            return false;

        if (SingletonMB<TextBox>.Instance && SingletonMB<TextBox>.Instance.IsInView)
            SingletonMB<TextBox>.Instance.OnInteractInput(ctx);
        return true;
    }

    /// <summary>
    /// A started press begins a fresh hold from 0 unless skipping is disabled, and a cancel stops
    /// and resets it. Either way the input is consumed.
    /// </summary>
    public override bool OnSkipCutscenesInput(InputAction.CallbackContext ctx) {
        if (ctx.started && !DisableSkip) {
            OnSkipHold = true;
            SkipHoldCurrent = 0;
        }
        else if (ctx.canceled) {
            OnSkipHold = false;
            SkipHoldCurrent = 0;
        }
        return true;
    }

    IEnumerator Start() {        
        if (!SingletonMB<GameManager>.Instance) {
            // Without a GameManager, later fades load scenes in Single mode.
            SceneFader.LoadSceneMode = LoadSceneMode.Single;
        }
        else {
            if (SingletonMB<BonnieController>.Instance)
                SingletonMB<BonnieController>.Instance.enabled = false;

            SingletonMB<GameManager>.Instance.Oswald?.gameObject?.SetActive(false);
            SingletonMB<GameManager>.Instance.SpringBonnie?.gameObject?.SetActive(false);
            SingletonMB<GameManager>.Instance.ChicaController?.GetChica?.gameObject?.SetActive(false);
            SingletonMB<GameManager>.Instance.DisableHUD();

            if (AutoFixGenerator && SingletonMB<GeneratorSystem>.Instance)
            {
                SingletonMB<GeneratorSystem>.Instance.DoGeneratorPowered();
                OnFixGenerator?.Invoke();
            }
        }

        SkipHoldDeltaFactor = 1 / SkipHoldDuration;

        MaxRectLeftValue = SkipProgress.GetComponent<RectTransform>().GetWidth();

        if(DisableSkip)
        {
            SkipButton?.SetActive(false);
        }

        // Deferred until IsReady is set. It shows the skip button and records SequenceDialogues
        // unless the end is locked or skipping is disabled, then starts the first AutoMusic whose
        // condition holds.
        this.InvokeDelayed(new WaitUntil(() => { return IsReady; }), () =>
        {
            // Auto Show and Auto Hide
            if (!LockedEndCinematic && !DisableSkip)
            {
                SkipButton?.SetActive(true);
                AddSkippedDialogues(SequenceDialogues);
            }
                
            if(DisableSkip)
            {
                SkipButton?.SetActive(false);
            }

            AutoMusicHelper.ExecuteFirstFulfilled(MusicToLoad);
        });
        yield return null;
    }

    private void Update() {
        // A locked end cancels any hold every frame, so the skip bar cannot fill.
        if (LockedEndCinematic) OnSkipHold = false;

        if(!ReadyTimer.Run())
        {
            IsReady = true;
            OnCinematicReady?.Invoke();
        }

        if (OnSkipHold && IsReady) {
            // Polling the action directly ends the hold when the key is no longer pressed or the
            // window loses focus. The early return leaves this frame's fill in place, and the next
            // frame's else branch plays SkipCancel and resets it.
            if (!GameInput.GetPlayerInput.actions["SkipCutscene"].IsPressed() || !Application.isFocused) {
                OnSkipHold = false;
                return;
            }

            // The first frame of a hold plays the start sound. Later frames start the hold loop
            // only if it is not already playing.
            if (SkipHoldCurrent == 0 && !SkipTriggered)
                SkipStart?.PlayOneShot(transform);
            else  if(SkipHold != null && SkipHold.PlayingSource == null && !SkipTriggered)
                SkipHold?.PlayLoop(transform);
            
            SkipHoldCurrent += Time.deltaTime * SkipHoldDeltaFactor;
            SkipAnimation.Play("Stay");
            SkipProgress.fillAmount = SkipHoldCurrent;
            
            // SkipTriggered latches and is never cleared here, so EndCinematic and onSkipSucess
            // fire once, and further holding plays no sounds.
            if (SkipHoldCurrent >= 1 && !SkipTriggered) {
                SkipTriggered = true;                
                EndCinematic();
                onSkipSucess?.Invoke();
            }
        }
        else {
            // Whenever no hold is active, any partial progress plays the cancel sound once,
            // because the fill is zeroed right after.
            if (SkipProgress.fillAmount > 0 && !SkipTriggered)
                SkipCancel?.PlayOneShot(transform);
            SkipProgress.fillAmount = 0;            
            if (SkipHold != null && SkipHold.PlayingSource != null)
                SkipHold?.StopLoop();
        }
    }

    /// <summary>
    /// Prevents custscene from ending. In case something changes something and we need to know prior to continuing.
    /// </summary>
    public void LockEndCinematic() {
        LockedEndCinematic = true;
    }

    /// <summary>
    /// Allows the cutscene to end.
    /// </summary>
    public void UnlockEndCinematic() {
        LockedEndCinematic = false;
    }

    /// <summary>
    /// Transitions to the next ordered room/cinematic.
    /// </summary>
    public void EndCinematic() {
        if (IsEnding) return;       // prevent multiple exits!
        
        IsEnding = true;
        if(FastTransition)
        {
            SceneFader.FastTransition = true;
        }

        // The exit waits while the cutscene is not ready, SceneFader is loading a scene, or the
        // end is locked. IsReady is cleared once it proceeds.
        this.InvokeDelayed(new WaitWhile(() => { return (IsNotReady || SingletonMB<SceneFader>.Instance.LoadingScene || LockedEndCinematic); }), () =>
        {
            OnCinematicEnd?.Invoke();
            SingletonMB<TextBox>.Instance?.Hide();
            IsReady = false;

            // The skip route needs a completed hold, at least one of skipRoom, skipCinematic or
            // EndGame set, and SkipUseDefault off. Otherwise the normal route below is used.
            if (SkipTriggered && (skipInfo.skipRoom != string.Empty || skipInfo.skipCinematic != string.Empty || skipInfo.EndGame) && !SkipUseDefault)
            {
                AddSkippedDialogues(SkippedDialogues);
                SkipDone?.PlayOneShot(transform);
                SkipHold?.StopLoop();

                if (skipInfo.ClearOverrideMusic)
                    SingletonMB<AudioManager>.Instance?.SetChaseMusic(string.Empty);

                if (skipInfo.ClearCurrentMusic)
                    SingletonMB<AudioManager>.Instance?.SetCurrentMusic(string.Empty);

                skipInfo.skipEvent?.Invoke();

                // The skip event and EndGame run before any destination check, so they still
                // happen when skipSceneType is OnInvoke.
                if (skipInfo.EndGame)
                {
                    GameManagerCommands.EndGame();
                }

                if (skipInfo.IsSkipOnInvoke)
                {
                    return;
                }

                if (skipInfo.IsSkipToCinematic && skipInfo.skipCinematic != string.Empty) {
                    SingletonMB<SceneFader>.Instance.FadeToScene(skipInfo.skipCinematic);
                    return;
                }

                // The target position is written to the save before fading. Without a GameManager
                // the position is saved but no fade happens.
                if (skipInfo.IsSkipToRoom && SingletonMB<LocationManager>.Instance && skipInfo.skipRoom != string.Empty) {
                    GameSave.Current.SetPositionInScene(SingletonMB<LocationManager>.Instance.GetRoomScene(skipInfo.skipRoom), skipInfo.skipPositionGlobal);

                    if (!SingletonMB<GameManager>.Instance)
                        return;

                    SingletonMB<SceneFader>.Instance.FadeToScene(SingletonMB<LocationManager>.Instance.GetRoomScene(skipInfo.skipRoom));
                    return;
                }

                // Any other combination, such as a RoomVent skip type or a type whose name field
                // is empty, stops here, so a skip never falls through to the normal route.
                return;
            }

            if (IsNextOnInvoke)
                return;

            if (IsNextSceneACinematic && nextCinematic != string.Empty) {
                SingletonMB<SceneFader>.Instance.FadeToScene(nextCinematic);
                return;
            }
            
            // Room routes need both LocationManager and GameManager, otherwise nothing happens.
            if (IsNextSceneARoom && SingletonMB<LocationManager>.Instance) {
                if (!SingletonMB<GameManager>.Instance)
                    return;

                // SpawnPlayerToScenePosition is set before reloading the current room's scene.
                if (returnToCurrentRoom) {
                    LocationManager.SpawnPlayerToScenePosition = true;
                    SingletonMB<SceneFader>.Instance.FadeToScene(SingletonMB<LocationManager>.Instance.GetRoomScene(SingletonMB<LocationManager>.Instance.CurrentRoomName));

                    return;
                }
                
                // An empty nextRoom leaves the cutscene scene loaded with no transition.
                if (nextRoom != string.Empty)
                    SingletonMB<SceneFader>.Instance.FadeToScene(SingletonMB<LocationManager>.Instance.GetRoomScene(nextRoom));
            }
        });        
    }

    /// <summary>
    /// Each AutoInteraction becomes one Dialogue holding the messages of all its interactions in
    /// order. For example, interactions with 2 and 3 messages yield one 5-message Dialogue, and a
    /// null list adds nothing.
    /// </summary>
    public void AddSkippedDialogues(List<AutoInteraction> autoInteractions) {
        if (autoInteractions == null)
            return;

        foreach (var autoInteraction in autoInteractions) {
            List<TextBox.Message> messages = new List<TextBox.Message>();
            
            foreach (var interaction in autoInteraction.Interactions) {
                messages.AddRange(interaction.Dialogue);
            }
            
            IEnumerable<TextBox.Message> BoxMessages = messages;

            GameSave.Current.AddDayDialogue(new TextBox.Dialogue(BoxMessages));
        }
    }

    /// <summary>
    /// Fades straight to the given cinematic and bypasses EndCinematic's wait, locks and events. An
    /// empty name does nothing.
    /// </summary>
    public void TransitionToNextCinematic(string nextCinematic) {
        if (nextCinematic != string.Empty) {
            SingletonMB<SceneFader>.Instance.FadeToScene(nextCinematic);
        }
    }

    /// <summary>
    /// Requires a GameManager, and reads LocationManager without checking it exists.
    /// </summary>
    public void TransitionBackToCurrentRoom() {        
        if (!SingletonMB<GameManager>.Instance)
            return;

        LocationManager.SpawnPlayerToScenePosition = true;
        SingletonMB<SceneFader>.Instance.FadeToScene(SingletonMB<LocationManager>.Instance.GetRoomScene(SingletonMB<LocationManager>.Instance.CurrentRoomName));
    }

    /// <summary>
    /// Skips SpawnPlayerToScenePosition, unlike TransitionBackToCurrentRoom, and does nothing for
    /// an empty name.
    /// </summary>
    public void TransitionBackToTargetRoom(string nextRoom) {
        if (!SingletonMB<GameManager>.Instance)
            return;

        if (nextRoom != string.Empty) {
            SingletonMB<SceneFader>.Instance.FadeToScene(SingletonMB<LocationManager>.Instance.GetRoomScene(nextRoom));
        }
    }

    /// <summary>
    /// Editor picker: dropping an object onto DragToCopyPosition copies its world position into
    /// skipPositionGlobal and then clears the field.
    /// </summary>
    private void OnValidate() {
        if (skipInfo.DragToCopyPosition) {
            skipInfo.skipPositionGlobal = skipInfo.DragToCopyPosition.transform.position;
            skipInfo.DragToCopyPosition = null;
        }
    }

    private enum NextSceneType {
        Cinematic,
        Room,
        OnInvoke,
        RoomVent
    }

    [System.Serializable]
    struct SkipInfo {
        /// <summary>
        /// Only Cinematic, Room and OnInvoke have predicates below, so a RoomVent skip type reaches
        /// no destination.
        /// </summary>
        public NextSceneType skipSceneType;

        [SerializeField] public string skipCinematic;

        [SerializeField] public string skipRoom;
        [SerializeField] public Vector3 skipPositionGlobal;
        public GameObject DragToCopyPosition;

        public UnityEvent skipEvent;
        public bool ClearOverrideMusic;
        public bool ClearCurrentMusic;
        public bool EndGame;

        public bool IsSkipToCinematic => skipSceneType.Equals(NextSceneType.Cinematic);
        public bool IsSkipToRoom => skipSceneType.Equals(NextSceneType.Room);
        public bool IsSkipOnInvoke => skipSceneType.Equals(NextSceneType.OnInvoke);
    }
}
