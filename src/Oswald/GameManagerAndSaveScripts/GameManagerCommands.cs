/*
 * Static entry points for UI events that forward to GameManager, SceneFader,
 * LocationManagerCommands and GlobalSave. EndGame is the shared ending: it either queues a
 * jumpscare or plays game over, and LoseGame, LoseGameNoBonnie and GoToNextLevel set capture state
 * or the next level before calling it. A "Cinematic" entry in GlobalSave is written by
 * GoToFirstSceneCINE and read by several methods to show or hide the extras UI, the selection
 * manager and the title screen. The static isInitialize flag lets GoToMinigame start the extra
 * minigame only once until a GameManagerCommands component is enabled again.
 */
using UnityEngine;

/// <summary>
/// UI Events
/// </summary>
public class GameManagerCommands : MonoBehaviour 
{
    /// <summary>
    /// Shared by all instances: GoToMinigame sets it, and OnEnable on any instance clears it.
    /// </summary>
    [SerializeField]
    private static bool isInitialize = false;

    private void OnEnable()
    {
        isInitialize = false;
    }

    /// <summary>
    /// Sets Oswald Captured
    /// </summary>
    public static void SetOswaldCaptured()
    {
        GameManager.SetOswaldCaptured();
    }

    /// <summary>
    /// Ends the game
    /// </summary>
    public static void EndGame()
    {
        // The jumpscare is queued only when Oswald is captured, a Bonnie jumpscare is pending and
        // no minigame is active. If no GameManager instance exists, that branch still returns
        // without playing game over.
        if (GameManager.IsOswaldCaptured && GameManager.HasBonnieJumpscare && !BaseMinigame.ActiveMinigame)
        {
            SingletonMB<GameManager>.Instance?.QueueForJumpscare();
 
            return;
        }

        GameManager.PlayGameOver();
    }

    public static void LoseGame()
    {
        // The capture is set first so that EndGame's check can take the jumpscare branch.
        SetOswaldCaptured();
        EndGame();
    }

    public static void LoseGameNoBonnie()
    {
        GameManager.SetOswaldCapturedNoBonnie();
        EndGame();
    }

    public static void GoToMinigame()
    {
        // Repeated calls do nothing until OnEnable resets the flag.
        if (!isInitialize)
        {
            isInitialize = true;
            GameManager.InitiateExtraMinigame();
        }
    }

    public static void returnFromCINEExtra(GameObject ExtraUI)
    {
        // Shows the extras UI only while a Cinematic entry is stored.
        if (GlobalSave.Current.HasKey("Cinematic"))
        {
            ExtraUI.SetActive(true);
        }
        else
        {
            GlobalSave.Current.DeleteKey("Cinematic");
            ExtraUI.SetActive(false);
        }
    }

    public static void deletePlayerPrefExtraCinKey()
    {
        if (GlobalSave.Current.HasKey("Cinematic"))
        {
            GlobalSave.Current.DeleteKey("Cinematic");
        }
    }

    public static void enableSelection(SelectionManager selectionManager)
    {
        // The selection manager runs only when no Cinematic entry is stored.
        if (GlobalSave.Current.HasKey("Cinematic"))
        {
            selectionManager.enabled = false;
        }
        else
        {
            selectionManager.enabled = true;
        }
    }

    public static void enableTitleScreen(TitleScreen titleScreen)
    {
        // This only disables the title screen; it is never re-enabled here.
        if (GlobalSave.Current.HasKey("Cinematic"))
        {
            titleScreen.enabled = false;
        }
    }

    public static void GoToFirstSceneCINE(string sceneName)
    {
        // Only the first scene name is stored, and later calls keep it, but every call still loads
        // the given scene.
        if (!GlobalSave.Current.HasKey("Cinematic"))
        {
            GlobalSave.Current.SetString("Cinematic", sceneName);
        }
        SceneFader.LoadScene(sceneName);
    }


    /// <summary>
    /// Initiates end of the current level.
    /// </summary>
    public static void GoToNextLevel(NightInfoDataScript level)
    {
        LocationManagerCommands.SetNextLevel(level);
        EndGame();
    }

    public static void GameOver()
    {
        SetOswaldCaptured();
        // Unlike EndGame, this goes straight to game over with no jumpscare branch.
        GameManager.PlayGameOver();
    }

    public static void FastTransitionNextFade(float duration)
    {
        SceneFader.FastTransition = true;
        SceneFader.QuickFadeValue = duration;
    }

    public static void ToggleEndgameUnpause()
    {
        GameManager.ToggleUnpausedEndgame();
    }

    /// <summary>
    /// This overload sets no capture state; it only asks GameManager to delay the end by the given
    /// seconds.
    /// </summary>
    public static void LoseGame(float seconds)
    {
        SingletonMB<GameManager>.Instance?.DelayGameEnd(seconds);
    }

    public static void LoadGameRoom()
    {
        GameManager.DebugLoadRoom();
    }

    public static void HideUI()
    {
        SingletonMB<GameManager>.Instance?.DisableHUD();
    }

    public static void ShowUI()
    {
        SingletonMB<GameManager>.Instance?.EnableHUD();
    }

    public static void GameComplete()
    {
        GameManager.GameComplete();
    }

    public static void ClearTextLogDataInstant()
    {
        GameManager.ClearLogBookDataInstant();
    }

    public static void ClearQuestlogDataInstant()
    {
        GameManager.ClearQuestlogDataInstant();
    }

    ///<summary>
    /// Force spawn assigned prefab in scene.
    /// </summary>
    public static void SpawnPrefab(GameObject prefab)
    {
        // Instantiate places the copy in the active scene, so it is moved into GameManager's scene
        // when both objects exist.
        GameObject newObj = Instantiate(prefab);

        if(SingletonMB<GameManager>.Instance && newObj)
            UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(newObj, SingletonMB<GameManager>.Instance.gameObject.scene);
    }

    public static void SetForceGodMode(bool flag)
    {
        GameManager.IsGodeMode = flag;
    }

    public static void SetOswaldControlsState(bool state)
    {
        // Both singletons must exist here, as no null check is made.
        SingletonMB<GameManager>.Instance.Oswald.enabled = state;
        SingletonMB<PlayerController>.Instance.enabled = state;
        SingletonMB<PlayerController>.Instance.gameObject.SetActive(state);
    }
}
