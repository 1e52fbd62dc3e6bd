/*
 * Debug helpers that edit the current GameSave: one increments the cutscene interaction count, the
 * other sets the interacted objects to the noisemaker requirement list. The GameObject destroys
 * itself on Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebugGameSave : MonoBehaviour
{
    private void Start()
    {
        Destroy(this.gameObject);
    }

    private Dictionary<byte, GameSave> GameSaves => GameLoader.GameSaves;

    public void AddCutsceneInteractionCount()
    {
        GameSave.Current.CutsceneInteractionCount = GameSave.Current.CutsceneInteractionCount + 1;
    }

    public void SetInteractedNoisemaker()
    {
        SingletonSO<NoiseMakerRequirementsDataScript>.Instance.TryGetRequirements(out var requirementsList);
        GameSave.Current.InteractedObjects = requirementsList;
    }
}
