/*
 * Fires a UnityEvent when the noise gauge meets a configured comparison, waiting from each enable
 * until that holds and no scene is loading.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnNoiseLevelListener : MonoBehaviour
{
    public enum NoiseLevelComparer { Equal, LessThan, GreaterThan, Approximately }
    /// <summary>
    /// Compared with NoiseLevel on its 0–100 scale, not the normalized value, so 75 means three
    /// quarters full.
    /// </summary>
    public float NoiseToListenPercent;
    public NoiseLevelComparer Comparison;
    public UnityEvent OnNoiseLevelMatched;

    bool IsNoiseMatched(NoiseSystem noiseSystem)
    {
        switch (Comparison)
        {
            case NoiseLevelComparer.Equal:
                return noiseSystem.NoiseLevel == NoiseToListenPercent;
            case NoiseLevelComparer.LessThan:
                // LessThan and GreaterThan are inclusive: a target of 100 with GreaterThan matches
                // a full gauge.
                return noiseSystem.NoiseLevel <= NoiseToListenPercent;
            case NoiseLevelComparer.GreaterThan:
                return noiseSystem.NoiseLevel >= NoiseToListenPercent;
            case NoiseLevelComparer.Approximately:
                return noiseSystem.NoiseLevel.Approximately(NoiseToListenPercent);
            default:
                return false;
        }
    }

    void OnEnable()
    {
        // The wait keeps the instance found at enable; with no NoiseSystem at that moment nothing
        // waits until the next enable.
        if (SingletonMB<NoiseSystem>.Instance is NoiseSystem noiseSystem && noiseSystem != null)
        {
            this.InvokeDelayed(new WaitUntil(() => this.IsNoiseMatched(noiseSystem) && SingletonMB<SceneFader>.Instance?.LoadingScene != true), () =>
            {
                OnNoiseLevelMatched?.Invoke();
            });
        }
    }
}
