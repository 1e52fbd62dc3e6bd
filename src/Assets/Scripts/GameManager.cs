/*
 * Runs one gameplay session as a scene singleton and connects the title screen, the level scenes
 * and the end of a run. The static entry points StartNewGame, InitiateExtraMinigame, LoadGame and
 * DebugLoadRoom reset static state, prepare or keep a save in GameLoader.GameSaves, and then load
 * the level's main scene through SceneFader once saving or loading has finished. When the scene's
 * instance starts, it loads the location for GameSave.Current.LevelID. Each frame it then checks
 * whether SpringBonnie has reached Oswald, which leads to GameEnd, the capture animation, a delay
 * timer and QueueForJumpscare. PlayGameOver then shows the game-over scene or moves on to the next
 * level. Static flags such as OswaldCaptured, HasBonnieJumpscare and BonnieController.Captured
 * outlive scene loads, so the entry points and Start reset the ones they rely on.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.SceneManagement;
using LazyMagic.LazyClasses;
using EasyUnityInternals;



using UnityEngine.InputSystem;
using UnityEngine.Rendering.Universal;




public class GameManager : SingletonMB<GameManager>
{
    #region PUBLIC STATIC FIELDS
    #region DEBUG PROPS
    public static Room.RoomLoadInfo DEBUG_RoomLoadInfo = null;
    #endregion
    /// <summary>Has Bonnie Jumpscare</summary>
    public static bool HasBonnieJumpscare = true;
    /// <summary>The Location To Load at Start</summary>
    public static string LocationToLoadAtStart { get; set; }

    /// <summary>The Night Number</summary>
    public static int NightNumber { get; set; }
    public const int MAX_NIGHT = 5;
    public const int MAX_EPISODES = 2;

    /// <summary>
    /// GlobalSave key. Update shows its debug overlay text only when the stored int is 1; a missing
    /// key reads as 0.
    /// </summary>
    public const string CONST_DEBUG_OVERLAY = "FNAFSettings/Debugging/Overlay";
    /// <summary>
    /// While true, Update skips the whole capture check, so SpringBonnie can never end the game by
    /// reaching Oswald.
    /// </summary>
    public static bool IsGodeMode = false;

    public static float DevPlayerSpeed = 1.0f;

    /// <summary>
    /// Invoked at the end of every QueueForJumpscare call, on the success, retry and failure paths
    /// alike.
    /// </summary>
    public static System.Action OnJumpscare;


    #endregion

    #region PRIVATE STATIC FIELDS
    /// <summary>
    /// Static, so it survives scene loads. Start resets it to false, and TryCaptureOswald and
    /// SetOswaldCapturedNoBonnie set it. Once it is true, later TryCaptureOswald calls skip the
    /// capture sequence and Update's capture check stops matching.
    /// </summary>
    private static bool OswaldCaptured;
    #endregion

    #region SERIALIZED FIELDS
    /// <summary>
    /// Gate for TestLocation: when false, TestLocation returns null and HasTestLocation is false,
    /// whatever m_testLocationName holds.
    /// </summary>
    [SerializeField]
    private bool m_loadTestLocation;
    [SerializeField]
    private string m_testLocationName;
    private LocationConfigScript m_testLocationDragHere;
    /// <summary>
    /// Half-width of the square capture zone. IsInRangeXandZ needs both the X and the Z distance to
    /// be strictly below this value.
    /// </summary>
    [SerializeField]
    private float m_acceptableCaptureRange;
    /// <summary>
    /// Length of the m_delayEnd timer, which is created in Start and again in GameEnd. Update
    /// queues the jumpscare once that timer stops running.
    /// </summary>
    [SerializeField]
    private float m_endDelayInSeconds;
    /// <summary>
    /// Raised by TryCaptureOswald on the first capture, and only when no BaseMinigame instance
    /// exists.
    /// </summary>
    [SerializeField]
    private UnityEvent m_onOswaldCapture;
    /// <summary>
    /// Read through TestCrawling to choose between the crawling and the standing grab and idle
    /// animations during capture.
    /// </summary>
    [SerializeField]
    private bool m_doCrawling;
    [SerializeField]
    private Oswald m_oswald;
    [SerializeField]
    private LocationManager m_locationManager;
    [SerializeField]
    private SpringBonnie m_springBonnie;
    [SerializeField]
    private Chica m_Chica;
    [SerializeField]
    private PurpleBonnie m_purpleBonnie;
    /// <summary>
    /// FormerlySerializedAs makes Unity load values that were saved under the field name
    /// m_aiController into this field.
    /// </summary>
    [SerializeField]
    [FormerlySerializedAs("m_aiController")]
    private BonnieController m_bonnieController;
    [SerializeField]
    private ChicaController m_chicaController;
    [SerializeField]
    private FreddyController m_freddyController;
    [SerializeField]
    private PurpleBonnieController m_purpleBonnieController;
    [SerializeField]
    private GameObject m_hud;
    [SerializeField]
    private GameObject m_pauseMenu;
    [SerializeField]
    private GameObject m_hidingCanvas;
    [SerializeField]
    private GameObject m_breathingIconIndicator;
    [SerializeField]
    private GameObject m_gameoverEffectPrefab;
    [SerializeField]
    private GameObject m_insanityIndicator;
    [SerializeField]
    private GameObject m_ecgIndicator;
    #endregion

    #region PRIVATE FIELDS
    /// <summary>
    /// Recreated in GameEnd, so the end delay counts from the moment of capture rather than from
    /// Start.
    /// </summary>
    private Timer m_delayEnd;
    /// <summary>
    /// Guards the capture animation setup in TryCaptureOswald so it runs at most once per instance;
    /// Start resets it to false.
    /// </summary>
    private bool m_endInit;
    /// <summary>
    /// Set at the start of QueueForJumpscare so that Update queues the jumpscare only once. Nothing
    /// in this class clears it again.
    /// </summary>
    private bool gameOverCalled;
    /// <summary>
    /// Allows a single retry through DelayGameEnd when the jumpscare prefab cannot be loaded.
    /// </summary>
    private bool jumpscareRetried;
    #endregion

    #region PUBLIC STATIC PROPERTIES
    /// <summary>Is Oswald Captured</summary>
    public static bool IsOswaldCaptured { get => OswaldCaptured; }

    /// <summary>
    /// Initiates capture of Oswald.
    /// </summary>
    public static void TryCaptureOswald()
    {
        // If the save records an interaction with OswaldTag, capture is refused: the method only
        // re-enables SpringBonnie's child sprite and returns, and the captured flag stays false.
        if (GameSave.Current.InteractedObjects.Contains("OswaldTag"))
        {
            SingletonMB<GameManager>.Instance.SpringBonnie.GetComponentInChildren<SpriteRenderer>().enabled = true;
            Debug.LogError("Don't Try Capture");
            return;
        }
        if (!GameManager.IsOswaldCaptured)
        {

            // This return happens before the flag is set, so with no GameManager in the scene the
            // captured state stays false.
            if (!SingletonMB<GameManager>.Instance)
                return;

            // The flag is set before the animation work, so any later call falls through the outer
            // check and skips everything up to the TextBox step.
            OswaldCaptured = GameManager.OswaldCaptured = true;

            if (!SingletonMB<GameManager>.Instance.m_endInit)
            {
                SingletonMB<GameManager>.Instance.Oswald.StopAutoMove();
                // This flips m_endInit, which is false inside this branch, to true, so the block
                // does not repeat for this instance.
                SingletonMB<GameManager>.Instance.m_endInit = !SingletonMB<GameManager>.Instance.m_endInit;

                // Base Game Mode
                if (SingletonMB<BaseMinigame>.Instance == null)
                    SingletonMB<GameManager>.Instance.m_onOswaldCapture?.Invoke();

                // The crawling variant uses its own stop animation name. The idle that is queued
                // further down is chosen by the same flag.
                if (SingletonMB<GameManager>.Instance.TestCrawling)
                {
                    SingletonMB<GameManager>.Instance. SpringBonnie.StopAnimName = "default_crawlinggraboswaldspriteanimation";
                }
                else
                {
                    SingletonMB<GameManager>.Instance.SpringBonnie.StopAnimName = "default_graboswald";
                }

                SingletonMB<GameManager>.Instance.SpringBonnie.CaughtOswald();
                // On frame 15 of default_graboswald the animator switches to the combined action,
                // starting it at that same frame 15. It then hides Oswald and queues the strangle
                // animation. The loop enqueued further down is added right away, before this
                // callback fires.
                SingletonMB<GameManager>.Instance.SpringBonnie.GetCustomAnimator.OnFrameExtend("default_graboswald", 15, () =>
                {
                    SingletonMB<GameManager>.Instance.SpringBonnie.GetCustomAnimator.SetAction("default_graboswaldcombined");
                    SingletonMB<GameManager>.Instance.SpringBonnie.GetCustomAnimator.Frame = 15;
                    SingletonMB<GameManager>.Instance.SpringBonnie.GetCustomAnimator.UpdateSprite();
                    SingletonMB<GameManager>.Instance.Oswald.gameObject.SetActive(false);
                    SingletonMB<GameManager>.Instance.SpringBonnie.GetCustomAnimator.Enqueue("default_strangleoswald");
                });
                global::Oswald.CleanInteractables();

               
                (SingletonMB<PlayerController>.Instance as OswaldController).SetProcess(false);
                if (SingletonMB<GameManager>.Instance.TestCrawling)
                {
                        SingletonMB<GameManager>.Instance.SpringBonnie.GetCustomAnimator.Enqueue("default_crawlinggraboswaldidle");
                }
                else
                {
                    SingletonMB<GameManager>.Instance.SpringBonnie.GetCustomAnimator.Enqueue("default_struggleloopcombined");
                }
            }

            // Waits until a TextBox instance exists and then hides it. This runs on every first
            // capture, even when m_endInit was already set.
            EasySingleton.GetInstance.InvokeDelayed(new WaitUntil(() => SingletonMB<TextBox>.Instance), () =>
           {

               SingletonMB<TextBox>.Instance.Hide();
           });
        }
    }
    /// <summary>Is the game running without a GameManager</summary>
    public static bool IsTestMode { get => !SingletonMB<GameManager>.Instance; }

    /// <summary>has a location to test</summary>
    public bool HasTestLocation { get => TestLocation != null; }

    /// <summary>Name of the location to test</summary>
    public string TestLocation
    {
        get
        {
            // Returns null when the toggle is off, which makes HasTestLocation false.
            if (!m_loadTestLocation)
                return null;

            return m_testLocationName;
        }
    }

    /// <summary>Whether the crawling capture animations are used</summary>
    public bool TestCrawling
    {
        get
        {
            return m_doCrawling;
        }
    }

        /// <summary>The GameObject for Oswald</summary>
        public Oswald Oswald { get => m_oswald; }

    /// <summary>The GameObject for SpringBonnie</summary>
    public SpringBonnie SpringBonnie { get => m_springBonnie; }

    public Chica Chica { get => m_Chica; }
    public PurpleBonnie PurpleBonnie { get => m_purpleBonnie; }

    /// <summary>The GameObject for the HUD</summary>
    public GameObject HUD { get => m_hud; }

    /// <summary>The GameObject for the PauseMenu</summary>
    public GameObject PauseMenu { get => m_pauseMenu; }

    /// <summary>The gameobject for the camera canvas</summary>
    public GameObject MinigameCanvas { get => m_hidingCanvas; }

    /// <summary>The gameobject for the linens breathing</summary>
    public GameObject BreathingIconIndicator { get => m_breathingIconIndicator; }

    /// <summary>The AIController for that animatronic</summary>
    public BonnieController BonnieController { get => m_bonnieController; }

    /// <summary>The AIController for that animatronic</summary>
    public ChicaController ChicaController { get => m_chicaController; }

    /// <summary>The AIController for that animatronic</summary>
    public FreddyController FreddyController { get => m_freddyController; }

    /// <summary>The AIController for that animatronic</summary>
    public PurpleBonnieController PurpleBonnieController{ get => m_purpleBonnieController; }


    /// <summary>The GameObject for Insanity Indicator</summary>
    public GameObject InsanityIndicator { get => m_insanityIndicator; }
    /// <summary>The GameObject for ECG Indicator</summary>
    public GameObject ECGIndicator { get => m_ecgIndicator; }

    /// <summary>
    /// The amount of range that both animatronic and the player must be from each other (Y axis discluded) before conditions can be met.
    /// </summary>
    public float AcceptableCaptureRange { get => m_acceptableCaptureRange; }
    #endregion

    #region STATIC METHODS

    /// <summary>
    /// Builds a fresh save and resets static leftovers from earlier runs: chase permission, noise
    /// values, scream listeners and active controllers. BonnieController.Captured is reset to -1,
    /// and GameComplete later grants its stealth achievement while that count is at most 0.
    /// </summary>
    public static void StartNewGame(int difficulty = 0)
    {
        CreateNewGame(difficulty);
        Oswald.CanBeChased = true;
        BonnieController.Captured = -1;
        NoiseSystem.ResetStaticPersistentNoiseValues();
        ResetAnimatronicEvents();

        TransitionScreen.TransitionFromTitle = true;
        LocationManager.ACTIVE_ANIMATRONIC_CONTROLLERS.Clear();


        SingletonMB<AudioManager>.Instance?.ClearCurrentMusic();

        GameSaveHandler.ConsumeGameSaveHandler = false;

        // The level is looked up by the new save's LevelID. The scene load waits for
        // GameLoader.SaveRunning to clear and then a further 2 seconds. If the lookup fails, only
        // an error is logged.
        if (SingletonSO<LevelInfoCollectionScript>.Instance && SingletonSO<LevelInfoCollectionScript>.Instance.TryGetLevel(GameSave.Current.LevelID, out NightInfoDataScript levelData))
        {
            EasySingleton.GetInstance.InvokeDelayed(new WaitUntil(() => !GameLoader.SaveRunning), () =>
            {
                EasySingleton.GetInstance.InvokeDelayed(2f, () =>
                {
                    SceneFader.LoadScene(levelData.mainScene);
                });
            });
        }
        else Log.Error("There is no LevelinfoCollection in the Assets/Resources");
    }

    /// <summary>
    /// Both branches leave exactly one new GameSave, stamped with Application.version, for
    /// GameLoader.CurrentSaveSlot. Any existing save in that slot is replaced. The int difficulty
    /// is cast directly to GameDifficulties.
    /// </summary>
    public static void CreateNewGame(int difficulty)
    {
        if (GameLoader.GameSaves.TryGetValue(GameLoader.CurrentSaveSlot, out var savedata))
        {
            GameLoader.GameSaves[GameLoader.CurrentSaveSlot] = new GameSave(Application.version);
        }
        else
        {
            GameLoader.GameSaves.Add(GameLoader.CurrentSaveSlot, new GameSave(Application.version));
        }
        GameSave.Current.DifficultyLevel = (GameSave.GameDifficulties)difficulty;
    }

    /// <summary>
    /// Sets up a standalone run: Oswald cannot be chased, and unlike StartNewGame the capture
    /// counter and noise values are not reset. The run uses fixed slot 99 at Creepy difficulty and
    /// the level whose prefix is PIZ_Night99.
    /// </summary>
    public static void InitiateExtraMinigame()
    {
        Oswald.CanBeChased = false;

        ResetAnimatronicEvents();
        LocationManager.ACTIVE_ANIMATRONIC_CONTROLLERS.Clear();

        TransitionScreen.TransitionFromTitle = true;
        TransitionScreen.TransitionSkip = false;


        SingletonMB<AudioManager>.Instance?.ClearCurrentMusic();

        GameSaveHandler.ConsumeGameSaveHandler = false;

        // Slot 99 is overwritten on every call, replacing any save already stored there.
        GameLoader.CurrentSaveSlot = 99;
        // hard set it 
        if (GameLoader.GameSaves.TryGetValue(GameLoader.CurrentSaveSlot, out var savedata))
        {
            GameLoader.GameSaves[GameLoader.CurrentSaveSlot] = new GameSave(Application.version);
        }
        else
        {
            GameLoader.GameSaves.Add(GameLoader.CurrentSaveSlot, new GameSave(Application.version));
        }

        // If this lookup fails, nothing is loaded and the new slot 99 save remains. On success the
        // scene loads after saving ends plus 1 second.
        if (SingletonSO<LevelInfoCollectionScript>.Instance && SingletonSO<LevelInfoCollectionScript>.Instance.TryGetLevel("PIZ_Night99", out var id, out NightInfoDataScript levelData))
        {
            GameSave.Current.LevelID = id;
            GameSave.Current.DifficultyLevel = GameSave.GameDifficulties.Creepy;

            EasySingleton.GetInstance.InvokeDelayed(new WaitUntil(() => !GameLoader.SaveRunning), () =>
            {
                EasySingleton.GetInstance.InvokeDelayed(1f, () =>
                {
                    SceneFader.LoadScene(levelData.mainScene);
                });
            });
        }
    }

    /// <summary>
    /// Keeps the loaded save instead of creating one. Once GameLoader.LoadingComplete is true, and
    /// only if the current save loaded successfully and its LevelID maps to a level, it waits 2
    /// seconds, sets ConsumeGameSaveHandler to true and loads the scene. Music is paused here, not
    /// cleared.
    /// </summary>
    public static void LoadGame(bool reloadSave = true)
    {
        Oswald.CanBeChased = true;
        BonnieController.Captured = -1;
        NoiseSystem.ResetStaticPersistentNoiseValues();
        ResetAnimatronicEvents();

        TransitionScreen.TransitionFromTitle = true;
        LocationManager.ACTIVE_ANIMATRONIC_CONTROLLERS.Clear();


        // note: Run This after loading the save from title screen
        SingletonMB<AudioManager>.Instance?.PausePlayingMusic();
        EasySingleton.GetInstance.InvokeDelayed(new WaitUntil(() => GameLoader.LoadingComplete), () =>
        {

            if (GameSave.TryGetCurrent(out var data) && data.Successful)
            {
                if (SingletonSO<LevelInfoCollectionScript>.Instance && SingletonSO<LevelInfoCollectionScript>.Instance.TryGetLevel(GameSave.Current.LevelID, out NightInfoDataScript levelData))
                {
                    EasySingleton.GetInstance.InvokeDelayed(2f, () =>
                    {
                        GameSaveHandler.ConsumeGameSaveHandler = true;
                        SceneFader.LoadScene(levelData.mainScene);
                    });
                }
            }
        });
    }

    /// <summary>
    /// Requires LocationManager.DEBUG_RoomLoadInfo to be set beforehand, because its sceneRoom is
    /// read first. The run uses slot 50 at Creepy difficulty.
    /// </summary>
    public static void DebugLoadRoom()
    {
        Oswald.CanBeChased = true;

        var sceneName = LocationManager.DEBUG_RoomLoadInfo.sceneRoom;
        ResetAnimatronicEvents();
        LocationManager.ACTIVE_ANIMATRONIC_CONTROLLERS.Clear();

        TransitionScreen.TransitionFromTitle = true;
        TransitionScreen.TransitionSkip = true;


        SingletonMB<AudioManager>.Instance?.ClearCurrentMusic();

        GameSaveHandler.ConsumeGameSaveHandler = false;

        GameLoader.CurrentSaveSlot = 50;
        if (GameLoader.GameSaves.TryGetValue(GameLoader.CurrentSaveSlot, out var savedata))
        {
            GameLoader.GameSaves[GameLoader.CurrentSaveSlot] = new GameSave(Application.version);
        }
        else
        {
            GameLoader.GameSaves.Add(GameLoader.CurrentSaveSlot, new GameSave(Application.version));
        }
        // The level prefix is the first two underscore-separated parts of the scene name: for
        // A_B_C it is A_B. A name without any underscore gives a single-element array, so indexing
        // [1] throws.
        var sceneSplice = sceneName.Split('_')[0] + "_" + sceneName.Split('_')[1];
        if (SingletonSO<LevelInfoCollectionScript>.Instance &&
            SingletonSO<LevelInfoCollectionScript>.Instance.TryGetLevel(sceneSplice, out var id, out NightInfoDataScript levelData))
        {
            GameSave.Current.LevelID = id;
            GameSave.Current.DifficultyLevel = GameSave.GameDifficulties.Creepy;
            // The save is written here. The nested delay waits for that save to finish, then 1
            // more second, before the scene is loaded.
            GameLoader.SaveGame(false, false);

            EasySingleton.GetInstance.InvokeDelayed(new WaitUntil(() => !GameLoader.SaveRunning), () =>
            {
                EasySingleton.GetInstance.InvokeDelayed(1f, () =>
                {
                    SceneFader.LoadScene(levelData.mainScene);
                });
            });
        }
        else Log.Error("There is no LevelinfoCollection in the Assets/Resources");
    }




    /// <summary>
    /// Only the listeners on ChicaController.OnChicaScream are removed. It is a static event that
    /// outlives scene loads, so without this, listeners from a previous run would still fire.
    /// </summary>
    static void ResetAnimatronicEvents()
    {
        ChicaController.OnChicaScream.RemoveAllListeners();
    }

    /// <summary>
    /// Returns 1 when there is no save or when LevelID is below 2. Otherwise it uses the last
    /// character of the level's prefix as the night, so a prefix ending in 3 gives 3. It returns 0
    /// when the prefix lookup fails or that character is not a digit.
    /// </summary>
    public static int GetCurrentNight()
    {
        if (GameSave.Current == null) { 
            return 1; 
        }
        if (GameSave.Current.LevelID < 2)
        {
            return 1;
        }

        if (SingletonSO<LevelInfoCollectionScript>.Instance.TryGetPrefix(GameSave.Current.LevelID, out var prefix))
        {
            if (int.TryParse(prefix.ToCharArray().Last().ToString(), out int res))
            {
                return res;
            }
        }
        return 0;
    }

    /// <summary>
    /// Does nothing until a night config is loaded. It compares GetCurrentNight with the last
    /// character of the loaded config's prefix.
    /// </summary>
    public static void ClearLogData()
    {
        if (LocationManager.LoadedNightConfig == null)
        {
            return;
        }
        var prefix = LocationManager.LoadedNightConfig.prefixData;
        // char.GetNumericValue returns -1 for a non-digit. GetCurrentNight never returns -1, so
        // such a prefix always counts as a different night.
        var night = (int)char.GetNumericValue(prefix.ToCharArray()[prefix.Length - 1]);

        // DayNumber is updated every time. The logbook and quest log are cleared only when the
        // nights differ and the active scene name does not contain Episode.
        Logbook.DayNumber = GetCurrentNight();
        if (Logbook.DayNumber != night && !SceneManager.GetActiveScene().name.Contains("Episode"))
        {
            ClearLogBookDataInstant();
            ClearQuestlogDataInstant();
        }
    }
    public static void ClearLogBookDataInstant()
    {
        // Both clear calls are null-conditional, so they do nothing when there is no current save.
        GameSave.Current?.ClearDayDialogues();
        GameSave.Current?.ClearNightDialogues();
    }
    public static void ClearQuestlogDataInstant()
    {
        GameSave.Current?.ClearQuestlogs();
    }
    #endregion

    #region UNITY EVENTS

    /// <summary>
    /// Restores a usable state first: it re-enables the TextBox canvas, unfreezes time and audio,
    /// and unlocks all doors. It then resets the capture state and the end timer before loading the
    /// location.
    /// </summary>
    void Start()
    {
        m_endInit = false;

        if (SingletonMB<TextBox>.Instance)
        {
            var canvas = SingletonMB<TextBox>.Instance.transform.parent.GetComponent<Canvas>();
            if (canvas != null) canvas.enabled = true;
        }

        UnfreezeGame();

        InteractableDoor.UnlockAll();

        Log.Message("[GameManager] Starting the game!");
        Log.Message("[GameManager] Initializing properties...");

        OswaldCaptured = false;
        m_delayEnd = new Timer(m_endDelayInSeconds);



        // GameSave.Current is dereferenced without a null check, so a save must already be current
        // when the scene starts. The location comes from the save's LevelID; LocationToLoadAtStart
        // appears only in the log messages.
        int levelId = GameSave.Current.LevelID;

        // Load The selected Location
        Log.Message("[GameManager] Loading location \"" + LocationToLoadAtStart + "\"");

        // The inventory is restored from the save only after the location loads successfully and
        // InventorySystem reports IsReady.
        if (LocationManager.TryLoadLocation(levelId))
        {
            Log.Message("[GameManager] Loading the location \"" + LocationToLoadAtStart + "\" was a success!");
            this.InvokeDelayed(new WaitUntil(() => (SingletonMB<InventorySystem>.Instance?.IsReady == true)), () =>
            {
                InventorySystem.InitializeFromGameSave();
            });
        }
    }

    private void DisableOswald() => Oswald.gameObject.SetActive(false);
    /// <summary>
    /// Runs three steps each frame: debug overlay text, the delayed end sequence after a capture,
    /// and the check for whether SpringBonnie can capture Oswald.
    /// </summary>
    void Update()
    {
        #region DEBUG CODE

        if (GlobalSave.Current.GetInt(CONST_DEBUG_OVERLAY, 0) == 1 && (IsGodeMode))
        {
            DebugTextOverlay.ShowTextL("GOD MODE ON", Color.cyan);
        }

        if (GlobalSave.Current.GetInt(CONST_DEBUG_OVERLAY, 0) == 1 && !Oswald.CanBeChased)
        {
            DebugTextOverlay.ShowTextL("UNCHASEABLE", Color.cyan);
        }
        #endregion

        #region END GAME SEQUENCE

        // once confirmed to be true that oswald was captured
        if (IsOswaldCaptured && HasBonnieJumpscare && !SingletonMB<GameManager>.Instance.gameOverCalled)
        {
            // If the Delay Timer has lapsed Load Game Over instantly
            if (!SingletonMB<GameManager>.Instance.m_delayEnd.Run())
            {
                // gameOverCalled is set inside QueueForJumpscare, so this fires once even though
                // Update keeps running. SetOswaldCapturedNoBonnie clears HasBonnieJumpscare, which
                // skips this branch entirely.
                SingletonMB<GameManager>.Instance.QueueForJumpscare();
            }
        }
        #endregion

        // Every condition must hold: not in god mode, Oswald chaseable, SpringBonnie in Oswald's
        // room and active, a SceneFader present and not loading, Oswald not hiding or already
        // captured, and the purple Bonnie controller missing, inactive or not blocking capture.
        if (!IsGodeMode && Oswald.CanBeChased && SpringBonnie.CurrentRoom == SingletonMB<GameManager>.Instance.Oswald.currentRoom && m_springBonnie.isActiveAndEnabled && SingletonMB<SceneFader>.Instance && ( !SingletonMB<SceneFader>.Instance.LoadingScene && !this.Oswald.IsHiding && !GameManager.OswaldCaptured ) && (!PurpleBonnieController || !PurpleBonnieController.gameObject.activeSelf || !PurpleBonnieController.IsBlockingCapture))
        {
            if (IsInRangeXandZ())
            {
                // Within range, the game ends only if Bonnie's current action is GoToPlayer.
                // Otherwise Bonnie is set to Alerted and turned toward Oswald instead.
                if (SingletonMB<BonnieController>.Instance.IsCurrentAction(ZALRIVAN.AI.AIActions.GoToPlayer))
                {
                    GameEnd();
                }
                else
                {
                    SingletonMB<BonnieController>.Instance.SetState(AnimatronicState.Alerted);
                    // A negative X offset means Oswald is to Bonnie's west. With Oswald at x=2 and
                    // Bonnie at x=5 the offset is -3, so Bonnie faces W.
                    this.SpringBonnie.SetFacingDirection(Oswald.Position.x - this.SpringBonnie.transform.position.x < 0 ? "W" : "E");
                }

            }
        }
    }

    /// <summary>
    /// Square test on the XZ plane that ignores height. With a range of 1.5, offsets of (1.0, any,
    /// 1.4) pass, while (1.5, any, 0) fails because the comparison is strict.
    /// </summary>
    bool IsInRangeXandZ()
    {
        float xDist = Mathf.Abs(Oswald.Position.x - SpringBonnie.Position.x);
        float zDist = Mathf.Abs(Oswald.Position.z - SpringBonnie.Position.z);
        return xDist < m_acceptableCaptureRange && zDist < m_acceptableCaptureRange;
    }

    /// <summary>
    /// async void, so callers cannot await it, and the code after the prefab load runs on a later
    /// frame. gameOverCalled is set before the await so Update cannot queue a second call while the
    /// load is pending.
    /// </summary>
    public async void QueueForJumpscare()
    {
        gameOverCalled = true;
        var jumpscarePrefab = await SingletonSO<PrefabCollectionScript>.Instance.TryGetPrefabAsync("GameOverJumpscare");
        if (jumpscarePrefab)
        {
            if (SingletonMB<LocationManager>.Instance)
            {
                var room = SingletonMB<LocationManager>.Instance.CurrentRoom;
                if (room != null && room != default && room.LightingContainer != default)
                {
                    room.LightingContainer?.SetActive(false);
                }
            }
            // The prefab is placed 10 units along world +Z from the main camera, not along the
            // camera's own facing. The room lighting was turned off just before, and the TextBox
            // is then made fully transparent.
            Instantiate(jumpscarePrefab, Camera.main.transform.position + (Vector3.forward * 10), Quaternion.identity);
            Debug.Log("[GameManager] Hide");
            SingletonMB<TextBox>.Instance.setAplphaValue(0);
        }
        else if (!jumpscareRetried)
        {
            Debug.Log("[GameManager] Jumpscare not found. Retrying..");
            // The single retry goes through DelayGameEnd with win false. That calls
            // SetOswaldCaptured, which increments BonnieController.Captured, before this method
            // runs again.
            DelayGameEnd(0.1f, win: false);
            jumpscareRetried = true;
        }
        else {
            Debug.Log("[GameManager] Jumpscare still not found after retry.");
        }
        OnJumpscare?.Invoke();
    }
    /// <summary>
    /// Mirrors Start's restoration of the TextBox canvas, time scale and mixer volumes, so a freeze
    /// or hidden canvas does not outlast this object. It then cleans up the AudioManager.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (SingletonMB<TextBox>.Instance)
        {
            var canvas = SingletonMB<TextBox>.Instance.transform.parent.GetComponent<Canvas>();
            if (canvas != null) canvas.enabled = true;
        }

        UnfreezeGame();

        AudioManager.Cleanup();
    }


    #endregion

    /// <summary>
    /// Disables HUD
    /// </summary>
    public void DisableHUD()
    {
        Log.Message("[GameManager] HUD disabled");
        m_hud.SetActive(false);
        // Any open menu is closed along with the HUD.
        SingletonMB<MenuController>.Instance?.CloseMenu();
    }

    /// <summary>
    /// Enables HUD
    /// </summary>
    public void EnableHUD()
    {
        m_hud.SetActive(true);
    }

    /// <summary>
    /// Called when Bonnie moves to location
    /// </summary>
    public void GameEnd()
    {
        // Reached from Update when Bonnie is in range while going to the player. After the
        // capture, the Bonnie AI and the noise system are disabled.
        TryCaptureOswald();

        SingletonMB<BonnieController>.Instance.enabled = false;
        SingletonMB<NoiseSystem>.Instance.enabled = false;
        // Restarting the timer makes the jumpscare wait a full m_endDelayInSeconds from this
        // moment.
        m_delayEnd = new Timer(m_endDelayInSeconds); //Update Time
    }

    /// <summary>
    /// Delays the jumpscare on game end
    /// </summary>
    public void DelayGameEnd(float delay, bool win = true)
    {
        // After the delay, a loss first marks the capture through SetOswaldCaptured. If Oswald is
        // captured and no minigame is active, the jumpscare is queued; otherwise PlayGameOver
        // runs. A win with Oswald already captured still leads to the jumpscare.
        this.InvokeDelayed(delay, () =>
        {

            if (!win) {
                GameManager.SetOswaldCaptured();
            }
            if (OswaldCaptured && !BaseMinigame.ActiveMinigame)
                SingletonMB<GameManager>.Instance?.QueueForJumpscare();
            else
                PlayGameOver();
        });
    }

    // Used in checks to determine game unpaused behavior
    public static void ToggleUnpausedEndgame()
    {
        // Sets SceneFader.Unpause to true on every call; it never sets it back to false.
        SceneFader.Unpause = true;
    }

    /// <summary>
    /// Called when game ends
    /// </summary>
    public static void PlayGameOver()
    {
        // Returns when no instance exists. Otherwise it disables this component, which stops
        // Update, makes Oswald chaseable again, pauses music, purifies Bonnie, clears the saved
        // HUD state and restores HasBonnieJumpscare for the next run.
        Log.Message("[GameManager] Playing GameOver");
        if (!SingletonMB<GameManager>.Instance)
            return;
        SingletonMB<GameManager>.Instance.enabled = false;
        global::Oswald.CanBeChased = true;
        SingletonMB<AudioManager>.Instance.PausePlayingMusic();
        SingletonMB<NoiseSystem>.Instance.BonniePurified();

        GameSave.Current.ClearHUDSaveState();
        GameManager.HasBonnieJumpscare = true;

        // A captured Oswald leads to the ScreenGameOver scene. Otherwise the next level comes from
        // an explicit next level set on LocationManager, or failing that from LevelID + 1.
        if (GameManager.OswaldCaptured)
        {
            SceneTriggerUtility.SetLoadSceneSingle();
            SingletonMB<SceneFader>.Instance.FadeToScene("ScreenGameOver");
        }
        else
        {
            // GetNextLevel is read for the index lookup and again for the scene, before
            // ClearNextLevel drops it. The fade waits until no save is running.
            if (SingletonMB<LocationManager>.Instance.HasNextLevel() && SingletonSO<LevelInfoCollectionScript>.Instance && SingletonSO<LevelInfoCollectionScript>.Instance.TryGetLevelIndex(SingletonMB<LocationManager>.Instance.GetNextLevel(), out var id))
            {
                var nextLevelData = SingletonMB<LocationManager>.Instance.GetNextLevel();
                SingletonMB<LocationManager>.Instance.ClearNextLevel();

                GameSave.Current.LevelID = id;
                SceneFader.LoadSceneMode = LoadSceneMode.Single;
                SingletonMB<GameManager>.Instance.InvokeDelayed(new WaitUntil(() => !GameLoader.SaveRunning), () =>
                {
                    SingletonMB<SceneFader>.Instance.FadeToScene(nextLevelData.mainScene);
                });
            }
            // Continue Game
            else if (SingletonSO<LevelInfoCollectionScript>.Instance && SingletonSO<LevelInfoCollectionScript>.Instance.TryGetNextLevel(GameSave.Current.LevelID + 1, out var level))
            {
                // LevelID is advanced before the scene lookup: a LevelID of 3 becomes 4, and level
                // 4's main scene is faded to. If neither branch finds a level, no scene change
                // happens.
                GameSave.Current.LevelID += 1;
                SceneFader.LoadSceneMode = LoadSceneMode.Single;
                if (SingletonSO<LevelInfoCollectionScript>.Instance && SingletonSO<LevelInfoCollectionScript>.Instance.TryGetLevel(GameSave.Current.LevelID, out var nextLevelData))
                {
                    SingletonMB<GameManager>.Instance.InvokeDelayed(new WaitUntil(() => !GameLoader.SaveRunning), () =>
                    {
                                SingletonMB<SceneFader>.Instance.FadeToScene(nextLevelData.mainScene);
                    });
                }
            }
        }
    }

    /// <summary>
    /// Runs GameLoader.LoadAllAsync as a coroutine on this instance. After loading it invokes the
    /// callback and fades to ScreenMain. With no instance, nothing happens, and the callback is not
    /// invoked either.
    /// </summary>
    public static void ReloadLevel(System.Action callback = null)
    {
        var _instance = SingletonMB<GameManager>.Instance;

        if (_instance != null)
        {
            _instance.StartCoroutine(GameLoader.LoadAllAsync());
            _instance.InvokeDelayed(new WaitUntil(() => GameLoader.LoadingComplete), () =>
            {
                callback?.Invoke();
                SceneTriggerUtility.SetLoadSceneSingle();
                SingletonMB<SceneFader>.Instance.FadeToScene("ScreenMain");
            });
        }
    }

    /// <summary>
    /// This pauses the game.
    /// </summary>
    /// <param name="includeAudio">Determines whether the game mutes the audio or not</param>
    public static void FreezeGame(bool includeAudio = true, bool AddPauseTag = true)
    {
        // When AddPauseTag is true, a PausedTag component is added to this object. When it is
        // false, an existing tag is destroyed instead, so the game freezes without being marked as
        // paused.
        if (AddPauseTag)
        {
            if (SingletonMB<GameManager>.Instance)
            {
                SingletonMB<GameManager>.Instance.gameObject.AddComponent<PausedTag>();
            }
        }
        else if (!AddPauseTag && (PausedTag.Instance != null))
        {
            Destroy(PausedTag.Instance);
        }

        // A time scale of 0 halts time-scaled updates, physics and scaled delays until
        // UnfreezeGame sets it back to 1.
        Time.timeScale = 0;

        if (includeAudio)
        {
            // Gameplay SFX are set to linear 0 and music to linear 0.5, converted to decibels for
            // the mixer.
            SingletonSO<AudioMixerReferenceScript>.Instance.GetMainMixer.SetFloat("GameplaySFXVolume", VolumeConversion.LinearToDecibel(0));
            SingletonSO<AudioMixerReferenceScript>.Instance.GetMainMixer.SetFloat("MusicMasterVolume", VolumeConversion.LinearToDecibel(0.5f));
        }
    }

    /// <summary>
    /// This resumes the game.
    /// </summary>
    /// <param name="includeAudio">Determines whether the game audio.</param>
    public static void UnfreezeGame(bool includeAudio = true)
    {

        // The pause tag is removed and the time scale restored whatever includeAudio is. Both
        // mixer volumes return to linear 1.
        if (PausedTag.Instance != null)
        {
            Destroy(PausedTag.Instance);
        }
        Time.timeScale = 1;

        if (includeAudio)
        {
            SingletonSO<AudioMixerReferenceScript>.Instance.GetMainMixer.SetFloat("GameplaySFXVolume", VolumeConversion.LinearToDecibel(1));
            SingletonSO<AudioMixerReferenceScript>.Instance.GetMainMixer.SetFloat("MusicMasterVolume", VolumeConversion.LinearToDecibel(1f));
        }
    }

    /// <summary>
    /// Removes the pause tag.
    /// </summary>
    public void RemovePauseTag()
    {

        // Removes only the tag, leaving the time scale and audio as they are.
        if (PausedTag.Instance != null)
        {
            Destroy(PausedTag.Instance);
        }
    }

    /// <summary>
    /// Sets Oswald captured and increases times bonnie is captured
    /// </summary>
    public static void SetOswaldCaptured()
    {
        // The counter increments even when TryCaptureOswald returns early, whether because Oswald
        // is already captured, OswaldTag is present or no instance exists.
        TryCaptureOswald();
        BonnieController.Captured++;
    }

    /// <summary>
    /// Sets Oswald captured but without the Bonnie jumpscare
    /// </summary>
    public static void SetOswaldCapturedNoBonnie()
    {
        // Sets the flag directly, skipping TryCaptureOswald's animations, event and text-box
        // hiding. With HasBonnieJumpscare false, Update will not queue the jumpscare until
        // PlayGameOver restores the flag.
        OswaldCaptured = true;
        HasBonnieJumpscare = false;

        global::BonnieController.Captured++;
    }

    /// <summary>
    /// Same as SpawnPlayerAt except that the default leaves Oswald's GameObject as it is rather
    /// than activating it.
    /// </summary>
    public static void SpawnPlayerAtDisabled(Vector3 location, AbsoluteDirectionEnum direction = AbsoluteDirectionEnum.None, bool EnabledGameObject = false)
    {
        SpawnPlayerAt(location, direction, EnabledGameObject);
    }

    /// <summary>
    /// Spawns the Player in world.
    /// </summary>
    /// <param name="location">Vector3 position</param>
    public static void SpawnPlayerAt(Vector3 location, AbsoluteDirectionEnum moveDirection = AbsoluteDirectionEnum.None, bool EnableGameObject = true)
    {
        StringBuilder message = new StringBuilder();
        // Snaps the spawn to the floor with a downward ray of up to 5 units against the Floor
        // layer only. A spawn at y=2 over floor at y=0 lands at y=0; with no hit, the given
        // position is used unchanged.
        if (Physics.Raycast(location, Vector3.down, out var hit, 5f, 1 << LayerMask.NameToLayer("Floor")))
        {
            location = hit.point;
        }

        SingletonMB<GameManager>.Instance.Oswald.SetPosition(location);
        message.Append( "[GameManager] Spawning player at " + (location).ToString() );

        if (moveDirection != AbsoluteDirectionEnum.None)
        {
            SingletonMB<GameManager>.Instance.Oswald.SetFacingDirection((AbsoluteDirection)moveDirection);
            message.Append( " facing towards " + SingletonMB<GameManager>.Instance.Oswald.FacingDirection.ToString() );
        }

        if (EnableGameObject)
        {
            SingletonMB<GameManager>.Instance.Oswald.gameObject.SetActive(true);
        }
        Log.Message( message.ToString() );
    }

    /// <summary>
    /// Call this after all nights are done if the user was not captured for the entire playthrough
    /// </summary>
    static public void GameComplete()
    {
        // Call once after the final night. The stealth award needs a capture count of at most 0,
        // and the flashlight award needs at most one use.
        SingletonMB<AudioManager>.Instance?.EnableAltMusic();

        if (global::BonnieController.Captured <= 0)
        {
            AchievementHook.SetAchievementAcquired("A Master of Stealth", 1);
        }

        if (GameSave.Current.FlashLightUseCount <= 1)
        {
            AchievementHook.SetAchievementAcquired("Night Vision", 1);
        }
        var stars = StarSystem.GetCurrentStars();
        // Creepy and Frightening award by star count, 3, 2 or 1, and any other count awards
        // nothing. Terrifying and Nightmare award regardless of stars, and Nightmare adds an extra
        // award at 3 stars and marks the title background. Other difficulties award nothing here.
        switch (GameSave.Current.Difficulty_Level)
        {
            case GameSave.CustomDifficulties.Creepy:
            case GameSave.CustomDifficulties.Frightening:
                switch (stars)
                {
                    case 3:
                        AchievementHook.SetAchievementAcquired("Family Fun Night", 1);
                        break;
                    case 2:
                        AchievementHook.SetAchievementAcquired("Jeff?", 1);
                        break;
                    case 1:
                        AchievementHook.SetAchievementAcquired("Pit-y Party", 1);
                        break;
                }
                break;
            case GameSave.CustomDifficulties.Terrifying:
                AchievementHook.SetAchievementAcquired("Terrorformer", 1);
                break;
            case GameSave.CustomDifficulties.Nightmare:
                AchievementHook.SetAchievementAcquired("Night Rider", 1);
                // Sets the Nightmare Background
                TitleScreenBackground.SetNightmareComplete();
                if (stars == 3)
                {
                    AchievementHook.SetAchievementAcquired("Good Job, Sport!", 1);
                }
                break;
        }
    }
    #region Cache Direction To/From animator
    /// <summary>
    /// An empty string means no direction is cached. UseCacheDirection and ConsumeCachedDirection
    /// clear it after use, and EnablePlayerAndUseCachedDirection does nothing while it is empty.
    /// </summary>
    string cachedDir = string.Empty;
    public void CachedDirection(CustomAnimator customAnim)
    {
        if (customAnim)
        {
            cachedDir = customAnim.Direction;
        }
    }
    /// <summary>
    /// Applies whatever is cached, even an empty string, and then clears it. A null animator leaves
    /// the cache untouched.
    /// </summary>
    public void UseCacheDirection(CustomAnimator customAnim)
    {
        if (customAnim)
        {
            customAnim.SetDirection(cachedDir);
            cachedDir = string.Empty;
        }
    }
    /// <summary>
    /// Returns the cached direction and clears it, so a second call returns an empty string.
    /// </summary>
    public string ConsumeCachedDirection()
    {
        var tempDIr = this.cachedDir;
        cachedDir = string.Empty;
        return tempDIr;
    }
    /// <summary>
    /// Caches Oswald's animator direction and then deactivates him. Pair it with
    /// EnablePlayerAndUseCachedDirection to restore both.
    /// </summary>
    public void DisablePlayerAndCacheDirection()
    {
        if (this.Oswald)
        {
            CachedDirection(this.Oswald.GetCustomAnimator);
            this.Oswald?.gameObject?.SetActive(false);
        }
    }
    /// <summary>
    /// Reactivates Oswald only while a direction is cached. Without a prior
    /// DisablePlayerAndCacheDirection, or once the cache has been consumed, he stays inactive.
    /// </summary>
    public void EnablePlayerAndUseCachedDirection()
    {
        if (this.Oswald && cachedDir != string.Empty)
        {
            if (!this.Oswald.gameObject.activeSelf)
            {
                this.Oswald?.gameObject?.SetActive(true);
            }
            UseCacheDirection(this.Oswald.GetCustomAnimator);
        }
    }
    #endregion
}
