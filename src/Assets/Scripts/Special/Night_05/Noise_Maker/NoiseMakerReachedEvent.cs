/*
 * Checks whether the current save's interacted objects contain every requirement from the noise
 * maker requirements asset. The && chain returns false early when there is no save, no interacted
 * set, or no requirements.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class NoiseMakerReachedEvent : MonoBehaviour {
    
    [SerializeField] private AchievementDataScript relatedAchievement;

    private HashSet<string> NotAcquired;
    
    private void Start() {
    }

    bool HasAcquiredNoiseMaker() {
        return GameSave.Current != null &&
            GameSave.Current.InteractedObjects != null &&
            SingletonSO<NoiseMakerRequirementsDataScript>.Instance.TryGetRequirements(out var req) &&
            req.IsSubsetOf(GameSave.Current.InteractedObjects);
    }
}
