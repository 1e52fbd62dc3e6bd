/*
 * Plays the persistent noise sound as a chain of clips at NoiseSystem's noise position, with one
 * spawned source shared by every instance through the static ActiveAudio. Each request tears down
 * the previous source without its event, picks a tag for the requested mode, draws a weighted
 * random Environment clip for that tag and spawns it. Activation and loop clips register an
 * expiration callback that requests Loop mode again. An activation sound therefore rolls into a
 * loop that keeps re-spawning itself until something clears it.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoomPersistentNoiseHandler : MonoBehaviour
{
    private ManagedAudioSource m_ActiveAudio => ActiveAudio;
    public static ManagedAudioSource ActiveAudio;
    static List<ManagedAudioSource> ActiveSources;
    PersistentNoiseAudio LastNoiseAudio;
    protected void Start()
    {
    }

    /// <param name="mode">When determining which audio to get from the info, this determines the category as well as if the clip is a loop, or not.</param>
    public virtual bool TryCreatePersistentNoise(PersistentNoiseAudio newAudio, PersistentNoiseAudio.Mode mode = PersistentNoiseAudio.Mode.Activation)
    {
        // Stored so that expiration callbacks, which read this field when they run, request the
        // next loop with the most recent noise.
        LastNoiseAudio = newAudio;
        if (!NoiseSystem.PersistentNoiseAudioInfo.IsEmpty)
        {
            if (ActiveAudio?.IsActive() ?? false)
            {
                // Clean up the previous audio if possible, without throwing the active sound event
                ActiveAudio.DoCleanupWithoutEvent(false);
            }
            // Cleared before the lookup, so a request whose tag is empty or has no clip leaves no
            // source referenced.
            ActiveAudio = null;

            string desiredTag = string.Empty;
            bool isLoop = false;
            switch (mode)
            {
                case PersistentNoiseAudio.Mode.Activation:
                    {
                        desiredTag = NoiseSystem.PersistentNoiseAudioInfo.OnNoiseActivation;
                        isLoop = false;
                        break;
                    }
                case PersistentNoiseAudio.Mode.Loop:
                    {
                        desiredTag = NoiseSystem.PersistentNoiseAudioInfo.OnNoiseLoop;
                        isLoop = true;
                        break;
                    }
                case PersistentNoiseAudio.Mode.Deactivation:
                    {
                        desiredTag = NoiseSystem.PersistentNoiseAudioInfo.OnNoiseDeactivation;
                        isLoop = false;
                        break;
                    }
            }

            // An empty tag skips the database lookup entirely.
            if (desiredTag != string.Empty && SoundDatabaseDataScript.TryGetAudioByType(AudioDatabaseType.Environment, desiredTag, out AudioClip resultClip, PlayMode.SingleFromMultipleRandomByWeight))
            {
                ActiveAudio = DirectionalAudioSystem.SpawnAudio(NoiseSystem.NoisePosition, resultClip, isLoop, NoiseSystem.PersistentNoiseAudioInfo.MixOverride);
                
                if (mode == PersistentNoiseAudio.Mode.Activation)
                {
                    ActiveAudio.OnExpirationEvent = () => {TryCreatePersistentNoise(LastNoiseAudio, PersistentNoiseAudio.Mode.Loop);};
                }
                
                if (mode == PersistentNoiseAudio.Mode.Loop)
                {
                    ActiveAudio.OnExpirationEvent = () => {TryCreatePersistentNoise(LastNoiseAudio, PersistentNoiseAudio.Mode.Loop);};
                }
            }
            else if (desiredTag == string.Empty && mode == PersistentNoiseAudio.Mode.Deactivation && ActiveAudio && ActiveAudio.AudioSrc.loop)
            {
                // Kill the loop if there is an active loop && no loop was found to transfer to.
                ActiveAudio.SetLoop(false);
            }
        }

        // The Unity object converts to true only when a source exists. When the info is empty,
        // this reports the previous source, which is left untouched.
        return ActiveAudio;
    }

    public void ClearActiveAudio(bool ClearEvents = false)
    {
        if (ActiveAudio != null && ActiveAudio.IsActive())
        {
            // Clear and Destroy the active audio
            if (!ClearEvents)
            {
                ActiveAudio.DoCleanupWithoutEvent();
            }
            else
            {
                ActiveAudio.DoCleanupWithoutEvent(true);
            }
        }
        ActiveAudio = null;
    }

    /// <summary>
    /// Only drops the shared reference; the spawned sound itself is not cleaned up here.
    /// </summary>
    protected virtual void OnDestroy()
    {
        ActiveAudio = null;
    }
}
