/*
 * Singleton asset holding inspector-assigned references to a music prefab, the main audio mixer
 * and its master, music, SFX and echo groups. It exposes them through read-only getters, so
 * callers can route audio to a group without searching for it. Each getter returns null if its
 * slot was left empty.
 */
using UnityEngine;
using UnityEngine.Audio;

[CreateAssetMenu(fileName = "AudioMixerReference", menuName = "Scriptable Object Singleton/Audio Mixer Reference")]
public class AudioMixerReferenceScript : SingletonSO<AudioMixerReferenceScript>
{
    [SerializeField] private GameObject MusicPrefab;

    [SerializeField] private AudioMixer MainMixer;

    [SerializeField] private AudioMixerGroup MasterGroup;
    [SerializeField] private AudioMixerGroup MusicGroup;
    [SerializeField] private AudioMixerGroup SFXGroup;
    [SerializeField] private AudioMixerGroup EchoGroup;

    public GameObject GetMusicPrefab => MusicPrefab;
    public AudioMixer GetMainMixer => MainMixer;
    public AudioMixerGroup GetMasterGroup => MasterGroup;
    public AudioMixerGroup GetMusicGroup => MusicGroup;
    public AudioMixerGroup GetSFXGroup => SFXGroup;
    public AudioMixerGroup GetEchoGroup => EchoGroup;
}
