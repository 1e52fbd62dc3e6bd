using UnityEngine;

//To create adaptive lowpass filters for your locations, simply:
//1. Create new empty gameObject as a child of your location
//reset(?) its transform in the location's scene
//2. Add this script to it, then fetch references such as the mixed audio player and gamemanager (oswald)

public class AdaptiveLowPass : MonoBehaviour
{
    [SerializeField] AddLowPassFilter filter; //<= checking if audio is playing
    [Range(10, 22000)] public float maximumCutOffFreq; //default: 22000 (this will ignore the filter effect, beware!)
    [Range(10, 22000)] public float minimumCutOffFreq; //default: 10 (this setting is aggressive, tread carefully!)
    public float debugDistance; //<= for debugging
    [Tooltip("Maximum distance you could get from a scene/room, check debugDistance property to determine")]
    public float maxDistance; //<= max distance
    [Tooltip("Minimum distance you could get from a scene/room, check debugDistance property to determine (value could be negative)")]
    public float minDistance; //<= min distance, useful for setup with several maps as 'minimum' differs between maps
    float clampedDistance; //<= distance value input after being clamped
    float cutOffFrequency; //<= cutoff value to be immediately applied

    //horizontal distance from oswald to gameObject
    float Distance() => ((Vector3)GameManager.Instance?.Oswald.transform.position).x - filter.transform.position.x;
    //core function
    private void Update() {
        // Holds the unclamped value so the inspector shows the real range to copy into minDistance
        // and maxDistance.
        debugDistance = Distance();

        //clamp
        clampedDistance = Mathf.Clamp(Distance(), minDistance, maxDistance);

        //lerp between both max and min based on distance
        cutOffFrequency = Mathf.Lerp(maximumCutOffFreq, minimumCutOffFreq, Mathf.InverseLerp(minDistance, maxDistance, clampedDistance));

        //apply
        if (filter.MuffleFilter != null)
            filter.MuffleFilter.cutoffFrequency = cutOffFrequency;
    }
}
