/*
 * Plays a big or small noise through DirectionalAudioSystem, using only the clip and Mix of the
 * chosen MixedAudioPlayer. When BonnieController's current room equals Oswald's, the sound spawns
 * at this object's position; otherwise it spawns at the first door of the visible room whose
 * connected room is in the spring Bonnie's currentRoom collection.
 */
using NoxLibrary;
using UnityEngine;

public class NoiseBreaker : MonoBehaviour
{
	public MixedAudioPlayer bigNoisePlayer;

	public MixedAudioPlayer smallNoisePlayer;

	public void PlayBigNoise()
	{
		if (BonnieController.Instance.CurrentRoom == Oswald.CurrentRoom)
		{
			DirectionalAudioSystem.SpawnAudio(transform.position, bigNoisePlayer.mixedAudio.Clip, false, bigNoisePlayer.mixedAudio.Mix, false);
			return;
		}
		// Doors are checked in array order; if none matches, nothing plays and one message is
		// logged for each door checked.
		for (int j = 0; j < LocationManager.Instance.VisibleRoom.InteractableDoors.Length; j++)
		{
			if (BonnieController.Instance.GetSpringBonnie.currentRoom.Contains(LocationManager.Instance.VisibleRoom.InteractableDoors[j].ConnectedRoom))
			{
				DirectionalAudioSystem.SpawnAudio(LocationManager.Instance.VisibleRoom.InteractableDoors[j].Position, bigNoisePlayer.mixedAudio.Clip, false, bigNoisePlayer.mixedAudio.Mix, false);
				Debug.Log("Bonnie is in a nearby room, be cautious");
				break;
			}

			Debug.Log("Bonnie is not in a nearby room");
		}
	}

	/// <summary>
	/// Same room and door logic as PlayBigNoise, using smallNoisePlayer's clip and mix.
	/// </summary>
	public void PlaySmallNoise()
	{
		if (BonnieController.Instance.CurrentRoom == Oswald.CurrentRoom)
		{
			DirectionalAudioSystem.SpawnAudio(transform.position, smallNoisePlayer.mixedAudio.Clip, false, smallNoisePlayer.mixedAudio.Mix, false);
			return;
		}
		for (int i = 0; i < LocationManager.Instance.VisibleRoom.InteractableDoors.Length; i++)
		{
			if (BonnieController.Instance.GetSpringBonnie.currentRoom.Contains(LocationManager.Instance.VisibleRoom.InteractableDoors[i].ConnectedRoom))
			{
				DirectionalAudioSystem.SpawnAudio(LocationManager.Instance.VisibleRoom.InteractableDoors[i].Position, smallNoisePlayer.mixedAudio.Clip, false, smallNoisePlayer.mixedAudio.Mix, false);
				Debug.Log("Bonnie is in a nearby room, be cautious");
				break;
			}

			Debug.Log("Bonnie is not in a nearby room");
		}
	}
}
