/*
 * Keeps one speedrun timer alive across scene loads and shows its total time and a list of
 * checkpoint rows. It stores the display mode in GlobalSave and the timer data in the current
 * GameSave. Scene loads pause the timer for transition, main and navmesh scenes, and resume it
 * after such an automatic pause. The SpeedrunTimer is created lazily from the save by
 * LoadTimerFromGameSave, and End discards it. Checkpoints are accepted only in the name order
 * given by GetCheckpointName.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using NoxLibrary;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;
using TMPro;
using Image = UnityEngine.UI.Image;

public class SpeedrunTimerMB : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. SpeedrunTimerController reaches the timer through this field.
    /// </summary>
    public static SpeedrunTimerMB Instance;

	[SerializeField] private GameObject display;
	[SerializeField] private TMP_Text totalText;
	[SerializeField] private SpeedrunChekpoint checkpointPrefab;
	[SerializeField] private Transform checkpointParent;
	[SerializeField] private GameObject mainPanel; 
	/// <summary>
	/// Rows in creation order. The list's Count is the index of the next checkpoint name that will
	/// be accepted.
	/// </summary>
	private readonly List<SpeedrunChekpoint> checkPoints = new();
	/// <summary>
	/// The newest row, whose time Refresh updates each frame.
	/// </summary>
	private SpeedrunChekpoint currentCheckpoint;

	public string CurrentDisplayModeName => currentDisplayMode.ToString();
	private DisplayMode currentDisplayMode = DisplayMode.Off;
	/// <summary>
	/// Integer form of the mode, from 0 (Off) to 2 (Simplified). This value is what gets saved and
	/// restored.
	/// </summary>
	private int currentDisplayModeIndex = 0;
	public const string SPEEDRUNTIMERKEY = "SpeedRunEnabler";
	public bool IsActive { get; private set; }
    public bool AutoPaused { get; private set; } = false;
	private Canvas displayCanvas;

	private enum DisplayMode
	{
		Off = 0,
		On = 1,
		Simplified = 2,
	}

	private int CheckpointIndex => checkPoints.Count;
	private SpeedrunTimer speedrunTimer;
	
	private bool IsBeingDisplayed;
	private int testIndex;

	private void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		DontDestroyOnLoad(gameObject);
		// The default of 0 means Off, so IsActive starts false.
		currentDisplayModeIndex = GlobalSave.Current.GetInt(SPEEDRUNTIMERKEY, 0);
		IsActive = currentDisplayModeIndex > 0;
		Display(false);
		SceneManager.sceneLoaded += OnSceneLoaded;
		GameLoader.OnSaveGameStarted += SaveTimer;
	}

	private void OnApplicationQuit()
	{
		Stop();
	}

	private void Hide()
	{
		if (!IsBeingDisplayed)
			return;
		Display(false);
	}

	private void UnHide()
	{
		if (IsBeingDisplayed)
			return;
		Display(true);
	}

     public void ChangeTimerDisplayMode(int mode)
     {
         // mode is a step such as +1 or -1. With three modes maxLength is 2, so 2+1 wraps to 0 and
         // 0-1 wraps to 2.
         currentDisplayModeIndex += mode;

         int maxLength = Enum.GetValues(typeof(DisplayMode)).Length - 1;
         if (currentDisplayModeIndex > maxLength)
         {
             currentDisplayModeIndex = 0;
         }
         else if (currentDisplayModeIndex < 0)
         {
             currentDisplayModeIndex = maxLength;
         }

         currentDisplayMode = (DisplayMode)currentDisplayModeIndex;

         SetActive(currentDisplayModeIndex > 0);

         // The row list shows in every mode except the last, so Simplified shows only the total.
         checkpointParent.SetActive(currentDisplayModeIndex < maxLength);

		// check if currently in main menu scene? dont display if so.
		for (int i = 0; i < SceneManager.sceneCount; i++)
		{
			// In the title scene the new mode is kept but the panel is not shown.
			if (SceneManager.GetSceneAt(i).name.Equals("ScreenTitle"))
			{
				return;
			}
		}

		Display(currentDisplayMode > 0);
     }

	public void ToDefault() {
		currentDisplayMode = DisplayMode.Off;
		currentDisplayModeIndex = 0;
		SetActive(false);
	}

	void OnDestroy()
	{
		// Saved here and read back in Start.
		GlobalSave.Current.SetInt(SPEEDRUNTIMERKEY, currentDisplayModeIndex);
		GameLoader.OnSaveGameStarted -= SaveTimer;
	}

	// The game's save keeps the run's time, so that a continued game goes on from it.
	private void SaveTimer()
	{
		// Writes only when both a timer and a current save exist.
		if (speedrunTimer != null && GameSave.TryGetCurrent(out GameSave gameSave))
			gameSave.SpeedrunData = speedrunTimer.Serialize();
	}

	void Update()
	{
		if (!IsActive || speedrunTimer == null)
		{
			DisableCanvas();
			return;
		}
		Refresh();
	}

	void Refresh()
	{
		if (speedrunTimer == null || currentCheckpoint == null)
		{
			DisableCanvas();
			return;
		}
		displayCanvas.enabled = true;
		// Formatted as hh:mm:ss.ff, where ff is hundredths. For example, 1 h 2 min 3.456 s shows
		// as 01:02:03.45.
		totalText.SetText(speedrunTimer.TotalElapsedTime.ToString(@"hh\:mm\:ss\.ff"), true);
		currentCheckpoint.SetTime(speedrunTimer.CurrentElapsedTime.ToString(@"hh\:mm\:ss\.ff"));
	}

	void OnSceneLoaded(Scene loadedScene, LoadSceneMode loadSceneMode)
	{
		if (speedrunTimer != null)
		{
			// Only a timer that already exists is paused on these scene loads.
			if ((TryCheckIfTransition(loadedScene.name)) || loadedScene.name.Contains("_MainScene") || loadedScene.name.Contains("_NavMesh")) {
				PauseForSceneLoad();
				return;
			}
		}
        // Any other scene resumes only a pause made by PauseForSceneLoad. A manual Pause leaves
        // AutoPaused false, so it stays paused.
        if (AutoPaused)
        {
            AutoPaused = false;
            Continue();
        }
    }

    public void PauseForSceneLoad() {
        if (speedrunTimer != null && speedrunTimer.IsRunning)
        {
            AutoPaused = true;
            Pause();
        }

    }

	public void DisableCanvas() {
		// Looks up this object's Canvas on the first call and caches it.
		if (displayCanvas || this.gameObject.TryGetComponent<Canvas>(out displayCanvas))
		{
			if (displayCanvas.enabled)
			{
				displayCanvas.enabled = false;
			}
		}
	}

	public void Display(bool flag)
	{
		IsBeingDisplayed = flag;
		// The panel shows only when a display was requested, the mode is active and a timer
		// exists. IsBeingDisplayed keeps the request so SetActive and LoadTimerFromGameSave can
		// apply it again.
		display.SetActive(flag && IsActive && (speedrunTimer != null));
	}

	public void SetActive(bool flag)
	{
		IsActive = flag;
		Display(IsBeingDisplayed);
	}

	public void ResetTimer()
	{
		foreach (var item in checkPoints)
		{
			Destroy(item.gameObject);
		}

		checkPoints.Clear();

		// Rebuilds the rows from the save: one filled row per stored checkpoint time, then one
		// open row for the next checkpoint.
		LoadTimerFromGameSave();
		
		for (int i = 0; i < speedrunTimer.CheckpointElapsedTimes.Count; i++)
		{
			InstantiateCheckpoint(GetCheckpointName(i), speedrunTimer.CheckpointElapsedTimes[i]);
		}
		//last checkpoint
		InstantiateCheckpoint(GetCheckpointName(speedrunTimer.CheckpointElapsedTimes.Count));

		totalText.SetText(speedrunTimer?.TotalElapsedTime.ToString(@"hh\:mm\:ss\.ff"), true);
	}

	public string GetCheckpointName(int checkpointIndex) {
		// Worked names: 0 is Prologue, 1 is Night 1 since ceil(2/2) is 1, 2 is Day 2 since
		// ceil(3/2) is 2, 3 is Night 2, and 4 is Day 3.
		if (checkpointIndex == 0) {
			return $"Prologue";
		}
		else return $"{((checkpointIndex % 2) == 0 ? "Day" : "Night" )} {Mathf.CeilToInt((checkpointIndex + 1f) / 2f)}";
	}

	public void Checkpoint(string levelName)
	{
		if (speedrunTimer == null)
			return;

		// Only the name for index Count is accepted, so names out of order or repeated are
		// ignored.
		if (levelName != GetCheckpointName(CheckpointIndex))
		{
			return;
		}

		speedrunTimer.SaveCheckpoint();

		InstantiateCheckpoint(levelName);
	}

    /// <summary>
    /// Rebuilds from the save, then starts the timer and requests display.
    /// </summary>
    public void StartTimer() {
        ResetTimer();
        speedrunTimer.Start();
        Display(true);
    }

	void InstantiateCheckpoint(string levelName, TimeSpan? time = null)
	{
		if (speedrunTimer == null)
			return;
		if (levelName != GetCheckpointName(CheckpointIndex))
		{
			return;
		}
	
		Debug.Log($"SpeedrunTimerMB.Checkpoint {CheckpointIndex}");
		// New rows go first under checkpointParent, so the newest appears at the top.
		checkPoints.Add(currentCheckpoint = Instantiate(checkpointPrefab, checkpointParent));
		currentCheckpoint.Setup(levelName, (time ?? speedrunTimer.CurrentElapsedTime).ToString(@"hh\:mm\:ss\.ff"));
		currentCheckpoint.transform.SetAsFirstSibling();
		currentCheckpoint.gameObject.SetActive(true);
	}

	public void ContinueTest()
	{
		if (speedrunTimer != null)
		{
			// testIndex counts up from 1, and each call requests the next name in the sequence.
			int testIndexPP = ++testIndex;
			Checkpoint(GetCheckpointName(testIndexPP));
		}
	}
	public void Continue()
	{
        // A missing timer is rebuilt from the save first. A timer that is already running is left
        // alone.
        if (speedrunTimer == null)
			ResetTimer();
			
		if (speedrunTimer == null || speedrunTimer.IsRunning)
			return;

		// The first matching loaded scene decides the outcome: the title scene hides and stops,
		// credits ends the run, and a transition pauses.
		for (int i = 0; i < SceneManager.sceneCount; i++)
		{
			string sceneName = SceneManager.GetSceneAt(i).name;
			if (sceneName.Equals("ScreenTitle"))
			{
				Display(false);
				Stop();
				return;
			}
			else if (sceneName.Equals("CreditsScene"))
			{
				Display(currentDisplayModeIndex > 0);
				End();
				return;
			}
			else if (TryCheckIfTransition(sceneName))
			{
				Pause();
				return;
			} 
		}

		Display(currentDisplayModeIndex > 0);
        
		speedrunTimer.Start();
	}

	bool TryCheckIfTransition(string sceneName) {
		return sceneName.Contains("_Transition");
	}

	public void Pause()
	{
		if (speedrunTimer == null)
		{
			LoadTimerFromGameSave();
		}

		if (speedrunTimer == null || !speedrunTimer.IsRunning)
			return;

        // Refreshing before pausing makes the shown time match the paused value.
        Refresh();
		speedrunTimer.Pause();
	}

	public void Stop()
	{
		if (speedrunTimer == null)
		{
			LoadTimerFromGameSave();
		}

		if (speedrunTimer == null)
			return;

        Refresh();
        ChangeCheckpointsVisible(true);
        speedrunTimer.Stop();
	}

    public void ChangeCheckpointsVisible(bool visible) {
        // In the last mode the rows stay hidden even when visible is true.
        if(visible && currentDisplayModeIndex == Enum.GetValues(typeof(DisplayMode)).Length - 1) {
            return;
        }
        checkpointParent.SetActive(visible);
    }

	private void LoadTimerFromGameSave()
	{
		// Restores the save's SpeedrunData when present, otherwise starts a new timer.
		speedrunTimer = GameSave.TryGetCurrent(out GameSave gameSave) && gameSave.SpeedrunData != null
			? SpeedrunTimer.Deserialize(gameSave.SpeedrunData)
			: new SpeedrunTimer();

		Display(IsBeingDisplayed);
	}

	public void End()
	{
		// After End, the next Continue rebuilds the timer through ResetTimer.
		Pause();
		speedrunTimer = null;
	}
}
