/*
 * Spawns a directional sound at this object's position from the required DirectionalAudioHook's
 * clip and loop settings. In single-instance mode the hook stores the spawned source, and a new
 * one is spawned only once that source is missing or inactive.
 */
using UnityEngine;

[RequireComponent(typeof(DirectionalAudioHook))]
public class DirectionalAudioCommands : MonoBehaviour
{
    public void PlayDirectionalAudio()
    {
        DirectionalAudioHook directionalAudioHook = GetComponent<DirectionalAudioHook>();
        if (directionalAudioHook is not null)
        {
            if (directionalAudioHook.singleInstance)
            {
                if (!directionalAudioHook.managedAudioSource || !directionalAudioHook.managedAudioSource.IsActive())
                    directionalAudioHook.managedAudioSource = DirectionalAudioSystem.SpawnAudio(transform.position, directionalAudioHook.clip, directionalAudioHook.loop);
                return;
            }

            DirectionalAudioSystem.SpawnAudio(transform.position, directionalAudioHook.clip, directionalAudioHook.loop);
        }
    }
}
