/*
 * Saves the game on request once the active scene is not one of the listed screen scenes, then
 * raises OnSaveDone when the loader stops running. A static flag lets one enabled handler react to
 * a pending save consumption.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.Serialization;
using EasyUnityInternals;

public class GameSaveHandler : MonoBehaviour
{
	public const string EasyKey = "FNAF/Dev/EasyMode";

	/// <summary>
	/// Set elsewhere and read once: the first handler enabled with DontHandleConsumption off fires
	/// OnSaveConsumed and resets it.
	/// </summary>
	public static bool ConsumeGameSaveHandler;

	[FormerlySerializedAs("SaveOnEasy")]
	public bool SaveOnEasyOnly;

	public UnityEvent OnSaveDone;

	public bool DontHandleConsumption;

	public UnityEvent OnSaveConsumed;

	private void OnEnable()
	{
		if (!DontHandleConsumption)
		{
			if (ConsumeGameSaveHandler)
			{
				OnSaveConsumed?.Invoke();
			}
			// Reset even when it was already false, so only one handler per set flag fires
			// OnSaveConsumed.
			ConsumeGameSaveHandler = false;
		}
	}

	public void SaveGameDelayed(float delay)
	{
		this.InvokeDelayed(delay, () => { SaveGame(); });
	}

	public void SaveGame()
	{
		// With SaveOnEasyOnly set, saving needs the easy key to equal exactly 1. A missing key
		// reads as 0 and blocks the save.
		if (SaveOnEasyOnly && GlobalSave.Current.GetInt(EasyKey, 0) != 1)
		{
			return;
		}

		// Hosted on EasySingleton's instance rather than this component. It waits until the active
		// scene's name is none of the four screen scenes.
		EasySingleton.GetInstance.InvokeDelayed(new WaitUntil(() =>
		{
			return SceneManager.GetActiveScene().name != "ScreenTitle" &&
			SceneManager.GetActiveScene().name != "ScreenGameover" &&
			SceneManager.GetActiveScene().name != "ScreenTransition" &&
			SceneManager.GetActiveScene().name != "ScreenMain";
		}), () =>
		{
			GameLoader.SaveGame(false, false);
			// A second wait follows the save call, so OnSaveDone fires only after
			// GameLoader.SaveRunning turns false.
			EasySingleton.GetInstance.InvokeDelayed(new WaitUntil(() => {
				return !GameLoader.SaveRunning;
			}), () =>
			{
				OnSaveDone?.Invoke();
			});
		});
	}
}
