/*
 * Singleton asset holding four audio clip collections, one per AudioDatabaseType case. Callers
 * fetch a clip by type and identifier without playing it, and the music collection is also exposed
 * directly.
 */
using UnityEngine;

using NoxLibrary;
using LazyMagic;

[CreateAssetMenu(fileName = "Sound Database", menuName = "Scriptable Object/Sound Database")]
public class SoundDatabaseDataScript : SingletonSO<SoundDatabaseDataScript>
{
  //Array of Sound Files

  [SerializeField] private AudioClipCollectionScript EnvironmentSoundCollection;
  [SerializeField] private AudioClipCollectionScript GameMusicCollection;
  [SerializeField] private AudioClipCollectionScript HidingMinigameSoundCollection;
  [SerializeField] private AudioClipCollectionScript LoopCollection;  

  public static AudioClipCollectionScript GetMusicCollection => Instance?.GameMusicCollection ?? null;

  // in case while needed, this is how to get audio without play
  public static bool TryGetAudioByType(AudioDatabaseType type, string Identifier, out AudioClip clip, PlayMode acquisitionMode = PlayMode.SingleFirst)
  {
    clip = null;
    // With no loaded instance the lookup fails, and clip stays null.
    if (!Instance)
      return false;

    // A type outside these four cases matches nothing, so clip stays null and the call returns
    // false.
    switch (type)
    {
      case AudioDatabaseType.Environment:
        Instance.EnvironmentSoundCollection.TryGetClip(Identifier, out clip, acquisitionMode);
        break;

      case AudioDatabaseType.Music:
        Instance.GameMusicCollection.TryGetClip(Identifier, out clip, acquisitionMode);
        break;

      case AudioDatabaseType.HidingMinigame:
        Instance.HidingMinigameSoundCollection.TryGetClip(Identifier, out clip, acquisitionMode);
        break;

      case AudioDatabaseType.Loop:
        Instance.LoopCollection.TryGetClip(Identifier, out clip, acquisitionMode);
        break;
    }

    // Success depends on the clip that came back, not on TryGetClip's return value.
    return clip != null;
  }
}
