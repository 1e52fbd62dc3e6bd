/*
 * Shared base for minigame scenes. Awake publishes the running minigame and resets the static
 * result fields, and subclasses report outcomes through the protected register and Minigame
 * helpers. EndMinigame picks the next scene, restores Bonnie's saved state and fades out. Results
 * are kept in static fields so they survive the scene change and can be read later through the
 * static getters. Two of those getters clear their flag as they read it.
 */
using NoxLibrary;
using MoreMountains.Feedbacks;
using UnityEngine;
using UnityEngine.InputSystem;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using LazyMagic;


/// <summary>
/// Use this component for special scenes that contains minigames and/or 
/// special scenes that are not available within the normal game flow.
/// </summary>
public class BaseMinigame : SingletonInputListener<BaseMinigame>
{
    /// <summary>
    /// Subclasses overwrite this static id in Start. EndMinigame and the success helper write it
    /// into the save's event and task lists.
    /// </summary>
    public static string EVENT_IDENTIFIER = "BaseMinigame";
    public static string QueuedCinematics = string.Empty;
    public static string OverrideRoom = string.Empty;
    /// <summary>
    /// These static result fields persist across scene loads. Awake resets hasWon and points and
    /// sets both played flags for each new minigame instance.
    /// </summary>
    private static bool hasWon = false;
    private static int points = 0;
    private static bool hasJustPlayed = false;
    private static bool wasArcadeGamePlayed = false;
    private static bool wasCanceled = false;

    /// <summary>
    /// An empty string means no stored return room. EndMinigame sets it back to empty after every
    /// use.
    /// </summary>
    public static string previousRoom = "";

    public static GameObject ActiveMinigame = null;
    public static bool ActiveMinigameSuccess = false;

    public MiniGameState gameState = MiniGameState.NotActive;
    public static bool SkipMinigame = false;
    public static string ActiveMinigameName = string.Empty;
    static string RecentMinigameName = string.Empty;
    public static string GetRecentMinigameName => RecentMinigameName;
    protected bool _isHeartbeatMinigameActive = false;
    public bool allowEarlyExit = false;

    public bool IsHeartbeatMinigameActive()
    {
        return _isHeartbeatMinigameActive;
    }

    [SerializeField]
    GameObject controlsUI;

    [SerializeField]
    protected ScoreType m_scoreType = ScoreType.Binary;
    public static ScoreType RecentScoreType = ScoreType.Binary;

    public UnityEvent OnGameEnd;

    private bool wasBonnieActive;
    private bool wasBonnieEnabled;

    // Debug mode means the minigame runs without a GameManager, e.g. when its scene is played on its own.
    protected bool IsDebugMode => !SingletonMB<GameManager>.Instance;

    // Ensure that minigames get priority for input handling.
    public override int Priority => 9000;
    public override bool DefaultInputConsumption => true;
    public enum MiniGameState
    {
        NotActive,
        Active,
        Paused,
        Success,
        Failure,
        PlayerDeath,
        /// <summary>
        /// These four aliases share NotActive's value, so comparisons and switches cannot tell them
        /// apart from NotActive.
        /// </summary>
        Inactive = NotActive, Start = NotActive, Loading = NotActive, OffScreen = NotActive
    }

    public enum ScoreType
    {
        Binary,
        Points
    }

    // The score types by what they are for: a binary score is all or nothing.
    public static class ScorePurpose
    {
        public const ScoreType AllOrNothing = ScoreType.Binary;
    }

    protected override void Awake()
    {
        base.Awake();

        ActiveMinigame = this.gameObject;
        ActiveMinigameName = RecentMinigameName = this.gameObject.scene.name;
        
        hasWon = false;
        points = 0;

        // This is copied to a static field so the score type can still be read after this minigame
        // object is gone.
        RecentScoreType = m_scoreType;

        hasJustPlayed = true;
        wasArcadeGamePlayed = true;

        MainHUDHandler.Instance?.SetObjectivesVisibility(false);

        // Bonnie's visibility and AI state are saved here so EndMinigame can restore them. Without
        // a BonnieController both fields keep their default of false.
        if(SingletonMB<BonnieController>.Instance)
        {
            wasBonnieActive = SingletonMB<BonnieController>.Instance.GetSpringBonnie.gameObject.activeInHierarchy;
            wasBonnieEnabled = SingletonMB<BonnieController>.Instance.AIEnabled;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        ActiveMinigameSuccess = false;
        // This falls back to false when no MinigameSettingScript instance exists.
        SkipMinigame = SingletonSO<MinigameSettingScript>.Instance ? SingletonSO<MinigameSettingScript>.Instance.SkipMinigame : false;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        MainHUDHandler.Instance?.SetObjectivesVisibility(true);
    }

    protected virtual void OnStartMinigame()
    {
        controlsUI.SetActive(true);
    }

    public virtual void EndMinigame()
    {
        // Destinations from lowest to highest priority are the LocationManager room, then
        // previousRoom, then OverrideRoom, and QueuedCinematics above all. For example, with
        // previousRoom "A", OverrideRoom "B" and no queued cinematic, the fade goes to "B".
        string nextRoom = string.Empty;
        if (SingletonMB<LocationManager>.Instance)
        {
            nextRoom = SingletonMB<LocationManager>.Instance.GetCurrentRoomScene();
        }

        if(previousRoom != "")
        {
            nextRoom = previousRoom;
        }

        // The null test matters because the end of this method sets QueuedCinematics and
        // OverrideRoom to null rather than to empty.
        if(QueuedCinematics != null && QueuedCinematics != string.Empty && QueuedCinematics != "")
        {
            nextRoom = QueuedCinematics;
        }

        else if(OverrideRoom != null && OverrideRoom != string.Empty && OverrideRoom != "")
        {
            nextRoom = OverrideRoom;
        }

        OnGameEnd?.Invoke();
        // SceneFader.Instance and GameSave.Current are used here without null checks, so both must
        // exist whenever a minigame ends.
        SingletonMB<SceneFader>.Instance.FadeToScene(nextRoom);
        GameSave.Current.EventsCompleted.Add(EVENT_IDENTIFIER);
        QuestObjectiveExporter.TryAddToList(JumpStateDebug.PopulateType.EventsCompleted, EVENT_IDENTIFIER);
    
        bool wasBonnieAIEnabled = wasBonnieEnabled;

        // This puts Bonnie back as Awake found her. AI is only re-enabled, never disabled,
        // depending on the saved flag.
        SingletonMB<BonnieController>.Instance?.GetSpringBonnie.gameObject.SetActive(wasBonnieActive);
        
        if(wasBonnieAIEnabled)
            SingletonMB<BonnieController>.Instance?.EnableAI();

        // Assumes that you've played a mini game, and need a reset.
        QueuedCinematics = null;
        OverrideRoom = null;
        previousRoom = "";
    }

    protected void MinigameSuccess(bool isArcade = true)
    {
        registerWin(isArcade);

        GameSave.Current?.TasksCompleted.Add(EVENT_IDENTIFIER);
        QuestObjectiveExporter.TryAddToList(JumpStateDebug.PopulateType.TasksCompleted, EVENT_IDENTIFIER);
    }

    protected void MinigameFailure(bool isArcade = true)
    {
        registerLoss(isArcade);
    }

    protected void PointsGameEnd(int finalPoints)
    {
        registerEndingPoints(finalPoints);
    }

    public override bool OnCancelInput(InputAction.CallbackContext ctx)
    {
        // Ignore right mouse clicks
        if(ctx.action.activeControl.ToString() == "Button:/Mouse/rightButton")
            return false;

        // Early exit only happens in the performed phase and only when allowEarlyExit is set. It
        // marks the run as canceled and unsuccessful before ending it. Every path returns false.
        if(ctx.performed && allowEarlyExit)
        {
            ActiveMinigameSuccess = false;
            wasCanceled = true;
            EndMinigame();
            Debug.Log("EarlyExit");
        }
       
        return false;
    }

    protected void registerEndingPoints(int finalPoints)
    {
        hasJustPlayed = true;
        points = finalPoints;
    }

    public static int getPoints()
    {
        return points;
    }

    protected void registerWin(bool arcade = true)
    {
        ActiveMinigameSuccess = true;
        hasWon = true;
        hasJustPlayed = true;
        wasArcadeGamePlayed = arcade;
    }

    protected void registerLoss(bool arcade)
    {
        ActiveMinigameSuccess = false;
        hasWon = false;
        hasJustPlayed = true;
        wasArcadeGamePlayed = arcade;
    }

    protected void SetWasArcadeGamePlayed(bool condition)
    {
        wasArcadeGamePlayed = condition;
    }

    public static bool getHasWon()
    {
        return hasWon;
    }

    /// <summary>
    /// Returns wasArcadeGamePlayed. Awake sets it to true, and registerWin, registerLoss and
    /// SetWasArcadeGamePlayed overwrite it.
    /// </summary>
    public static bool hasExitedArcadeGame()
    {
        return wasArcadeGamePlayed;
    }

    /// <summary>
    /// Read-once: it returns whether the last run ended through early exit and clears the flag. A
    /// second call returns false until the next cancel.
    /// </summary>
    public static bool getWasCanceled()
    {
        bool wasEarlyExit = wasCanceled;
        wasCanceled = false;
        return wasEarlyExit;
    }

    /// <summary>
    /// Read-once: it returns the played flag and clears it. Awake, registerWin, registerLoss and
    /// registerEndingPoints each set it again.
    /// </summary>
    public static bool getHasPlayed()
    {
        bool ret = hasJustPlayed;

        hasJustPlayed = false;
        return ret;
    }
}
