/*
 * On start, picks the quick-time event type for the linked spawner: Single when the mode loader
 * reports single-press mode, otherwise the spawner's own type. It then spawns at once if
 * spawnOnStart is set.
 */
using UnityEngine;

public class QTECommands : MonoBehaviour
{
    [SerializeField] private bool spawnOnStart = true;
    [SerializeField] private AutoQuickTimeEventSpawner autoQuickTimeEventSpawner;
    [SerializeField] private AutoQuickTimeEventSpawner.QTEType defaultType;

    private void Start()
    {
        // The serialized defaultType is overwritten by the spawner's current type before any
        // change is made.
        defaultType = autoQuickTimeEventSpawner.GetQTEType;
        if (QTEModeLoader.Instance != null)
        {
            if (QTEModeLoader.Instance.IsSinglePressMode() == true)
            {
                autoQuickTimeEventSpawner.GetQTEType = AutoQuickTimeEventSpawner.QTEType.Single;
            }
            else
            {
                autoQuickTimeEventSpawner.GetQTEType = defaultType;
            }
        }

        if (spawnOnStart == true)
        {
            autoQuickTimeEventSpawner.Spawn();
        }
    }
}
