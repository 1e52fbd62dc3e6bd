/*
 * While enabled, repeatedly plays a random clip from Clips through DirectionalAudioSystem, at this
 * transform or at a named room's position. A coroutine waits StartDelay, then loops: it picks a
 * clip, creates a sound, optionally waits the clip's length, and waits RepeatDelay. The last
 * created source is kept so OnDisable can clean it up.
 */
using System.Collections;
using UnityEngine;

public class AutoPlayAudioFromClip : MonoBehaviour
{
    [SerializeField]
    private AudioMix MixOverride;
    [SerializeField]
    private AudioClip[] Clips;
    [SerializeField]
    private FloatRange StartDelay;
    [SerializeField]
    private FloatRange RepeatDelay;
    [SerializeField]
    private bool WaitForAudioBeforeRepeat;
    [SerializeField]
    private string Room;
    /// <summary>
    /// Holds only the most recent source; each successful play replaces it.
    /// </summary>
    ManagedAudioSource _playingSource;

    private IEnumerator AutoPlayAudio()
    {
        // FloatRange goes straight into WaitForSeconds, which requires a conversion from
        // FloatRange to float.
        yield return new WaitForSeconds(StartDelay);
        while (true)
        {
            // The int overload of Random.Range excludes the upper bound, so the index stays inside
            // the array. An empty or missing array gives null.
            AudioClip clipToPlay = Clips != null && Clips.Length > 0 ? Clips[Random.Range(0, Clips.Length)] : null;
            PlayAudio(ref clipToPlay);
            if (WaitForAudioBeforeRepeat)
            {
                // Adding the clip length measures RepeatDelay from the end of the clip rather than
                // its start.
                yield return new WaitForSeconds(clipToPlay.length);
            }
            yield return new WaitForSeconds(RepeatDelay);
        }
    }

    void PlayAudio(ref AudioClip clipToPlay)
    {

        // An empty Room plays at this object's position. Otherwise the room's position is looked
        // up, and an unknown room plays nothing and logs nothing.
        if (Room == string.Empty)
        {
            if (DirectionalAudioSystem.TryCreateSound(transform.position, clipToPlay, out ManagedAudioSource source, SND_ATTR.ATTR_NONE, MixOverride ?? null))
            {
                _playingSource = source;
            }
            else
            {
                Log.Error("Failed to create a sound source");
            }
            return;
        }

        if (NavMeshLocations.TryGetPositionOfRoom(Room, out Vector3 RoomPos))
        {
            if (DirectionalAudioSystem.TryCreateSound(RoomPos, clipToPlay, out ManagedAudioSource roomSource, SND_ATTR.ATTR_NONE, MixOverride ?? null))
            {
                _playingSource = roomSource;
            }
            else
            {
                Log.Error("Failed to create a sound source");
            }
        }
    }

    /// <summary>
    /// Cleans up only the last source created.
    /// </summary>
    protected void OnDisable()
    {
        if (_playingSource != null)
            _playingSource.DoCleanupWithoutEvent(false);
    }
    
    protected void OnEnable()
    {
        StartCoroutine(AutoPlayAudio());
    }
}
