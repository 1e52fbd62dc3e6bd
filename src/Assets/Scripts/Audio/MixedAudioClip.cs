// The game's clip with its mix: plays itself on a new AudioSource under a container, at a place or in 2D,
// once (the source goes when the clip ends) or in a loop until StopLoop; PlayingSource is the last source it made.
using System;
using UnityEngine;
using UnityEngine.Audio;

[Serializable]
public class MixedAudioClip
{
    public AudioClip Clip;
    public AudioMix Mix;
    public bool is2D;

    [NonSerialized] AudioSource playingSource;

    public AudioSource PlayingSource => playingSource;

    // Hands the source over (or lets go of it, with null): the clip no longer stops or reports it.
    public void SetAudioSource(AudioSource source) => playingSource = source;

    // Plays on this clip's own source: a previous one still playing is stopped first.
    public void Play(Transform container, Vector3 position, AudioMixerGroup group)
    {
        StopPlaying();
        Spawn(container, position, group, Volume, false, false);
    }

    public void Play(Transform container, AudioMixerGroup group) => Play(container, SourcePosition(container), group);

    // Plays over whatever is playing already.
    public void PlayOneShot(Transform container, Vector3 position, AudioMixerGroup group) => Spawn(container, position, group, Volume, false, false);

    public void PlayOneShot(Transform container, AudioMixerGroup group) => PlayOneShot(container, SourcePosition(container), group);

    public void PlayOneShot(Transform container) => PlayOneShot(container, SourcePosition(container), null);

    public void PlayLoop(Transform container, Vector3 position, AudioMixerGroup group, float volume, bool randomStart)
    {
        StopLoop();
        Spawn(container, position, group, volume, true, randomStart);
    }

    public void PlayLoop(Transform container, AudioMixerGroup group, float volume, bool randomStart)
        => PlayLoop(container, SourcePosition(container), group, volume, randomStart);

    public void PlayLoop(Transform container) => PlayLoop(container, null, Volume, false);

    public void StopLoop() => StopPlaying();

    float Volume => Mix ? Mix.Volume : 1f;

    static Vector3 SourcePosition(Transform container) => container ? container.position : Vector3.zero;

    void StopPlaying()
    {
        if (playingSource)
        {
            playingSource.Stop();
            UnityEngine.Object.Destroy(playingSource.gameObject);
        }
        playingSource = null;
    }

    void Spawn(Transform container, Vector3 position, AudioMixerGroup group, float volume, bool loop, bool randomStart)
    {
        if (Clip == null) return;

        var go = new GameObject(Clip.name);
        if (container) go.transform.SetParent(container, false);
        go.transform.position = position;

        var source = go.AddComponent<AudioSource>();
        source.playOnAwake = false;
        source.clip = Clip;
        source.loop = loop;
        source.volume = volume;
        source.pitch = Mix ? Mix.Pitch : 1f;
        source.spatialBlend = is2D ? 0f : 1f;
        source.outputAudioMixerGroup = group;
        if (randomStart && Clip.length > 0f) source.time = UnityEngine.Random.Range(0f, Clip.length);
        source.Play();

        if (!loop)
            UnityEngine.Object.Destroy(go, Clip.length / Mathf.Max(Mathf.Abs(source.pitch), 0.01f));
        playingSource = source;
    }
}
