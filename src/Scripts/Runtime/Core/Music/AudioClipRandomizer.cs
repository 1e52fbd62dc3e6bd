using System.Linq;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Class that handles randomized audio clips based off of an array.
/// Supports <see cref="MixedAudioPlayer"/> and <see cref="AudioSource"/> to play these clips.
/// </summary>
public class AudioClipRandomizer : MonoBehaviour
{
    #region Variables

    [SerializeField]
    private AudioClipWeightWrapper[] m_clips = new AudioClipWeightWrapper[0];

    /// <summary>
    /// A reference to the possible audio player.
    /// </summary>
    [SerializeField]
    private MixedAudioPlayer m_mixedPlayer;

    /// <summary>
    /// Cleared for intervalTime by AudioCoolDown. It gates only the AudioSource fallback, and only
    /// when hasInterval is set.
    /// </summary>
    private bool canPlay = true;

    [SerializeField]
    private float delay;

    /// <summary>
    /// Determines if the audio playback should allow directional sound.
    /// </summary>
    [SerializeField]
    private bool playDirectional;

    /// <summary>
    /// The audio playback mode.
    /// </summary>
    [SerializeField]
    private PlayMode m_playMode;

    /// <summary>
    /// A bool value indicating if audio can echo.
    /// </summary>
    [SerializeField]
    private bool canEcho;

    /// <summary>
    /// A bool value indicating if audio has a cooldown.
    /// </summary>
    [SerializeField]
    private bool hasInterval;

    /// <summary>
    /// The cooldown between each playback.
    /// </summary>
    [SerializeField]
    private float intervalTime;

    /// <summary>
    /// A reference to a generic audio source if needed.
    /// </summary>
    [SerializeField]
    private AudioSource m_audioSrc;

    /// <summary>
    /// When null, the AudioSource fallback plays at volume 1.
    /// </summary>
    [SerializeField]
    private AudioMix m_mixOverride;

    [SerializeField]
    private UnityEvent<float> OnAudioPlayed;

    #endregion

    #region Properties

    /// <summary>
    /// A bool value determining if there's no audio player.
    /// </summary>
    private bool HasNoMixedPlayer => m_mixedPlayer == null;

    /// <summary>
    /// Gets the player.
    /// </summary>
    public MixedAudioPlayer AudioPlayer => m_mixedPlayer;
    #endregion

    #region Functions

    /// <summary>
    /// Plays an audio clip based off of the <see cref="AudioPlayer"/>'s <see cref="PlayMode"/>.
    /// </summary>
    public void Play() => Play(m_playMode);

    /// <summary>
    /// Calls a coroutine for the begining of this audio to play based on a delay.
    /// </summary>
    public void PlayDelayed()
    {
        // Waits delay seconds of scaled time, then plays with the default m_playMode.
        StartCoroutine(PlayWithDelay());
    }

    IEnumerator PlayWithDelay()
    {
        yield return new WaitForSeconds(delay);
        Play();
    }

    /// <summary>
    /// Plays an audio clip based off of the <see cref="AudioPlayer"/>.
    /// </summary>
    /// <param name="mode">Changes the way the <see cref="MixedAudioPlayer"/> plays it's clip.</param>
    public void Play(PlayMode mode)
    {
        // Nothing plays when there are no clips or the current minigame is a
        // HeartbeatMinigameScript. The accompaniment roll below is skipped as well.
        if (m_clips.Length == 0 || SingletonMB<BaseMinigame>.Instance is HeartbeatMinigameScript)
        {
            return;
        }

        AudioClip clip = null;
        switch (mode)
        {
            case PlayMode.SingleFirst:
                if(m_clips.Length > 0)
                {
                    clip = m_clips[0].Value;
                }
                break;
            // Determine a random between 0 and the max length of the list.
            case PlayMode.SingleFromMultipleRandom:
                if (m_clips.Length > 1)
                {
                    // The int overload of Random.Range excludes the maximum, so the index stays
                    // within 0..Length-1.
                    clip = m_clips[UnityEngine.Random.Range(0, m_clips.Length)].Value;
                }
                else if (m_clips.Length > 0)
                {
                    clip = m_clips[0].Value;
                }
                break;
            // Determines a random between 1 and the max weight property in all AudioClipWeightWrapper elements.
            case PlayMode.SingleFromMultipleRandomByWeight:
                if(m_clips.Length > 1)
                {
                    // This is a weighted pick: the roll falls in [0, total weight] and the
                    // cumulative weights are walked until one reaches it. With weights 1 and 3,
                    // the total is 4; a roll of 0.5 picks the first entry and 2.7 picks the
                    // second.
                    float random = UnityEngine.Random.Range(0.0f, m_clips.Select(c => c.Weight).Sum());
                    float weight = 0.0f;
                    foreach (var entry in m_clips)
                    {
                        weight += entry.Weight;
                        if (random <= weight)
                        {
                            clip = entry.Value;
                            break;
                        }
                    }
                    // A uniform pick is used when no cumulative weight reached the roll, or when
                    // the matched entry has no clip.
                    if (clip == null)
                    {
                        clip = m_clips[UnityEngine.Random.Range(0, m_clips.Length)].Value;
                    }
                }
                else if (m_clips.Length > 0)
                {
                    clip = m_clips[0].Value;
                }
                break;
        }

        // Play the clip if found
        if (HasNoMixedPlayer)
        {
            // Without a MixedAudioPlayer the clip goes to the directional system or falls back to
            // m_audioSrc.
            TryPlayDirectionalOneShot(clip);
        }
        else
        {
            m_mixedPlayer.PlayAudio(clip);
        }

        // The accompaniment plays when the manager's audioTag matches triggerTag, ignoring case.
        // It then rolls against triggerChance plus increaseChance: 0.2 + 0.1 plays 30% of the
        // time, and a sum of 1 or more always plays.
        var accompanyClipScript = GetComponent<AudioClipAccompaniment>();
        if (accompanyClipScript is not null)
        {
            var Manager = SingletonMB<AudoClipAccompanimentManager>.Instance;
            if (Manager is not null)
            {
                if (Manager.audioTag != string.Empty && accompanyClipScript.triggerTag != string.Empty)
                {
                    if (Manager.audioTag.ToLower() == accompanyClipScript.triggerTag.ToLower())
                    {
                        if (UnityEngine.Random.Range(0f, 1f) <= accompanyClipScript.triggerChance
                            + Manager.increaseChance)
                        {
                            // The accompaniment uses this object's MixedAudioPlayer with its own
                            // clip, not the clip chosen above.
                            GetComponent<MixedAudioPlayer>().PlayAudio();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Play the generic, or randomly picked clip at a point in space.
    /// </summary>
    /// <param name="location">Where to play the clip</param>
    public void PlayAtLocation(Vector3 location) => PlayAtLocation(location, m_playMode);

    /// <summary>
    /// Play the generic, or randomly picked clip at a point in space.
    /// </summary>
    /// <param name="location">Where to play the clip</param>
    public void PlayAtLocation(Vector3 location, PlayMode mode)
    {
        // Any active minigame blocks this method, which is broader than Play, where only the
        // heartbeat minigame blocks.
        if (SingletonMB<BaseMinigame>.Instance)
        {
            return;
        }

        switch (mode)
        {
            // Unlisted modes play nothing.
            default:
                return;
            case PlayMode.SingleFirst:
                if (m_clips.Length > 0)
                {
                    TryPlayDirectionalOneShotAtLocation(location, m_clips[0].Value);
                }
                break;
            // Determine a random between 0 and the max length of the list.
            case PlayMode.SingleFromMultipleRandom:
                if (m_clips.Length > 1)
                {
                    TryPlayDirectionalOneShotAtLocation(location, m_clips[UnityEngine.Random.Range(0, m_clips.Length)].Value);
                }
                else if (m_clips.Length > 0)
                {
                    TryPlayDirectionalOneShotAtLocation(location, m_clips[0].Value);
                }
                break;
            // Determines a random between 1 and the max weight property in all AudioClipWeightWrapper elements.
            case PlayMode.SingleFromMultipleRandomByWeight:
                if (m_clips.Length > 1)
                {
                    // Same weighted pick as Play. Here the uniform fallback runs only when no
                    // cumulative weight reaches the roll, and a matched entry without a clip is
                    // passed on as is.
                    float random = UnityEngine.Random.Range(0.0f, m_clips.Select(c => c.Weight).Sum());
                    float weight = 0.0f;
                    foreach (var entry in m_clips)
                    {
                        weight += entry.Weight;
                        if (random <= weight)
                        {
                            TryPlayDirectionalOneShotAtLocation(location, entry.Value);
                            return;
                        }
                    }
                    TryPlayDirectionalOneShotAtLocation(location, m_clips[UnityEngine.Random.Range(0, m_clips.Length)].Value);
                }
                else if (m_clips.Length > 0)
                {
                    TryPlayDirectionalOneShotAtLocation(location, m_clips[0].Value);
                }
                break;
        }
    }

    /// <summary>
    /// Tries to use a directional audio clip.
    /// </summary>
    protected bool TryPlayDirectionalOneShot(AudioClip clip)
    {
        // The directional system is tried first; if it is off or fails, m_audioSrc is used. The
        // method returns true on every path, whether or not anything played.
        if (playDirectional && DirectionalAudioSystem.IsValid())
        {
            if (DirectionalAudioSystem.TryCreateSound(
                transform.position, clip, out var v,
                canEcho ? SND_ATTR.ECHO : SND_ATTR.NONE, m_mixOverride))
            {
                OnAudioPlayed?.Invoke(v.AudioSrc.volume);
                return true;
            }
        }
        if (m_audioSrc)
        {
            // With hasInterval set, a request during the cooldown is dropped and does not restart
            // the cooldown.
            if (hasInterval && canPlay)
            {
                m_audioSrc.PlayOneShot(clip, m_mixOverride != null ? m_mixOverride.Volume : 1f);
                StartCoroutine(AudioCoolDown());
            }
            else if (!hasInterval)
            {
                m_audioSrc.PlayOneShot(clip, m_mixOverride != null ? m_mixOverride.Volume : 1f);
            }
        }
        return true;
    }

    /// <summary>
    /// Tries to use a directional audio clip at a position.
    /// </summary>
    protected bool TryPlayDirectionalOneShotAtLocation(Vector3 position, AudioClip clip)
    {
        if (playDirectional && DirectionalAudioSystem.IsValid())
        {
            if (DirectionalAudioSystem.TryCreateSound(
                position, clip, out var v,
                canEcho ? SND_ATTR.ECHO : SND_ATTR.NONE, m_mixOverride))
            {
                OnAudioPlayed?.Invoke(v.AudioSrc.volume);
                return true;
            }
        }
        if (m_audioSrc)
        {
            // Same cooldown rule as TryPlayDirectionalOneShot: requests during the cooldown are
            // dropped.
            if (hasInterval && canPlay)
            {
                m_audioSrc.PlayOneShot(clip, m_mixOverride != null ? m_mixOverride.Volume : 1f);
                StartCoroutine(AudioCoolDown());
            }
            else if (!hasInterval)
            {
                m_audioSrc.PlayOneShot(clip, m_mixOverride != null ? m_mixOverride.Volume : 1f);
            }
        }
        return true;
    }

    /// <summary>
    /// Used to manage audio cooldowns.
    /// </summary>
    IEnumerator AudioCoolDown()
    {
        // canPlay already gates the start, so only one cooldown runs at a time. The wait uses
        // scaled time.
        canPlay = false;
        yield return new WaitForSeconds(intervalTime);
        canPlay = true;
    }
    #endregion
}
