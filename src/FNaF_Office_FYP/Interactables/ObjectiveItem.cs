using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ObjectiveItem
{
    public int Priority;

    /// <summary>
    /// The name to place on the map upon having spawned.
    /// </summary>
    public string Identifier;

    /// <summary>
    /// The object that will be spawned. Make sure to have the InteractableObjectScript on the prefab.
    /// </summary>
    public GameObject Prefab;

    /// <summary>
    /// Defines each variation on spawning based on config value selected.
    /// Ex: You select Config Type = "Wednesday", this will define which room to spawn in.
    /// </summary>
    public List<SpawnVariation> SpawnVariations;

    [System.Serializable]
    public struct SpawnVariation
    {
        /// <summary>
        /// Selects this variation when it equals the chosen config value.
        /// </summary>
        public string ConfigType;
        public string Room;
        public InteractableSpawnLocation SpawnLocation;
    }

    [System.Serializable]
    public struct InteractionSettings
    {
        public bool HideWhenInteracted;
    }
}
