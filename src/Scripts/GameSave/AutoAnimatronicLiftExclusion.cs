/*
 * When enabled, adds a key made of the scene name and Identifier to the current save's animatronic
 * popup exclusions, either at once or after the configured delay. With a delay, the key is built
 * when the delayed call runs, not when the object is enabled.
 */
using UnityEngine;

public class AutoAnimatronicLiftExclusion : MonoBehaviour
{
    [SerializeField] private float delay;
    [SerializeField] private string Identifier;

    private string ExclusionID
    {
        get 
        {
            // If the object has been destroyed, the key becomes the fixed text INVALID instead of
            // a scene-based one.
            if (!gameObject)
                return "INVALID";
            return gameObject.scene.name + "/" + this.Identifier; 
        }
    }

    private void OnEnable()
    {
        if (delay > 0)
            this.InvokeDelayed(delay, delegate { GameSave.Current.AnimatronicPopupExclusions.Add(ExclusionID); });
        else
            GameSave.Current.AnimatronicPopupExclusions.Add(ExclusionID);
    }
}
