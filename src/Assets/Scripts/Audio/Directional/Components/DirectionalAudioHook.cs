/*
 * Per-object directional sound settings plus the managed source last spawned for them.
 */
using UnityEngine;

public class DirectionalAudioHook : MonoBehaviour
{
    public bool loop;
    public AudioClip clip;
    public bool singleInstance;
    public ManagedAudioSource managedAudioSource;

    public void DestroyAudioSource()
    {
        managedAudioSource?.DoCleanup();
    }
}
