/*
 * Sets the flag to spawn the player at a saved scene position and stores this object's position
 * for targetScene.
 */
using UnityEngine;

public class PositionSetter : MonoBehaviour
{
	[SerializeField]
	private string targetScene;

	public void SetPosition()
	{
		LocationManager.SpawnPlayerToScenePosition = true;
		GameSave.Current.SetPositionInScene(targetScene, this.transform.position);
	}
}
