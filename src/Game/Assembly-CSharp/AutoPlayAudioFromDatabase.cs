/*
 * Plays one sound each time the component is enabled, at this object's position or at a named
 * room. The sound is either a clip looked up in SoundDatabaseDataScript by Type, AudioName and
 * Mode, or the directly assigned playableClip. When the sound is created, AfterAudio fires after
 * the clip length plus Interval. If the lookup, room search or sound creation fails, nothing plays
 * and AfterAudio does not fire.
 */
using UnityEngine;
using UnityEngine.Events;

public class AutoPlayAudioFromDatabase : MonoBehaviour
{
    /// <summary>
    /// Extra seconds after the clip before AfterAudio. A 2.5-second clip with Interval 1 fires it
    /// 3.5 seconds after enabling.
    /// </summary>
    [SerializeField]
    private float Interval = 1;
    [SerializeField]
    private AudioMix mixOverride;
    [SerializeField]
    private bool playFromAudioClip;
    [SerializeField]
    private AudioClip playableClip;
    [SerializeField]
    private AudioDatabaseType Type;
    [SerializeField]
    private string AudioName;
    [SerializeField]
    private PlayMode Mode;
    [SerializeField]
    private string Room;
    [SerializeField]
    private bool CanSoundFarAway;
    [SerializeField]
    private bool LoudFromFarAway;
    [SerializeField]
    private UnityEvent AfterAudio;

    protected void OnEnable()
    {
        // With playFromAudioClip off, only a successful database lookup leads to playback.
        if (!playFromAudioClip && SoundDatabaseDataScript.TryGetAudioByType(Type, AudioName, out AudioClip clip, Mode))
        {
            // An empty Room means this transform's position. Otherwise NavMeshLocations supplies
            // the room's position.
            if (Room == string.Empty)
            {
                if (DirectionalAudioSystem.TryCreateSound(transform.position, clip, SND_ATTR.ATTR_NONE, mixOverride != null ? mixOverride : null))
                {
                    this.InvokeDelayed(clip.length + Interval, () => AfterAudio?.Invoke());
                }
            }
            else if (NavMeshLocations.TryGetPositionOfRoom(Room, out Vector3 RoomPos))
            {
                if (DirectionalAudioSystem.TryCreateSound(RoomPos, clip, SND_ATTR.ATTR_NONE, mixOverride != null ? mixOverride : null))
                    this.InvokeDelayed(clip.length + Interval, () => AfterAudio?.Invoke());
            }
        }
        else if (playFromAudioClip && playableClip)
        {
            if (Room == string.Empty)
            {
                // Only this own-position direct-clip path uses LoudFromFarAway to pick
                // ATTR_HIREVERB. Every other path uses ATTR_NONE.
                if (DirectionalAudioSystem.TryCreateSound(transform.position, playableClip, LoudFromFarAway ? SND_ATTR.ATTR_HIREVERB : SND_ATTR.ATTR_NONE, mixOverride != null ? mixOverride : null))
                {
                    this.InvokeDelayed(playableClip.length + Interval, () => AfterAudio?.Invoke());
                }
            }
            else if (NavMeshLocations.TryGetPositionOfRoom(Room, out Vector3 RoomPos))
            {

                if (DirectionalAudioSystem.TryCreateSound(RoomPos, playableClip, SND_ATTR.ATTR_NONE, mixOverride != null ? mixOverride : null))
                {
                    this.InvokeDelayed(playableClip.length + Interval, () => AfterAudio?.Invoke());
                }
            }
        }
    }
}
