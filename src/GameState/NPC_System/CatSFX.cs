/*
 * Each event method assigns a random hiss or meow clip to its player's mixed audio and then raises
 * OnHiss or OnMeow; no play call is made here.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class CatSFX : MonoBehaviour
{
    [SerializeField] AudioClip[] _clipsMeow;
    [SerializeField] AudioClip[] _clipsHiss;
    [SerializeField] MixedAudioPlayer _sourceMeow;
    [SerializeField] MixedAudioPlayer _sourceHiss;

    public UnityEvent OnHiss;
    public UnityEvent OnMeow;

    public void OnHissEvent()
    {
        // The integer Range excludes its max, so 3 clips give index 0, 1 or 2. An empty array
        // gives 0, and the lookup throws.
        int index = Random.Range(0, _clipsHiss.Length);
        _sourceHiss.mixedAudio.Clip = _clipsHiss[index];
        OnHiss?.Invoke();
    }

    public void OnMeowEvent()
    {
        int index = Random.Range(0, _clipsMeow.Length);
        _sourceMeow.mixedAudio.Clip = _clipsMeow[index];
        OnMeow?.Invoke();
    }
}
