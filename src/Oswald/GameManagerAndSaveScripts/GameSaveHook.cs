/*
 * Starts a game save, then fires OnSaveDone once GameLoader reports that the save has finished.
 */
using UnityEngine;
using UnityEngine.Events;

public class GameSaveHook : MonoBehaviour
{
	[SerializeField]
	private UnityEvent OnSaveDone;
	
	public void SaveGame()
	{
		GameLoader.SaveGame();
		this.InvokeDelayed(new WaitUntil(() => !GameLoader.SaveRunning), () => OnSaveDone?.Invoke());
	}
}
