/*
 * Each enabled instance adds its NoiseReductionPercent to a static list, and
 * ActiveNoiseReductionPercent sums them. For example, 0.25 and 0.5 give 0.75, which makes
 * NoiseModule.EmitNoiseMutable scale noise by 0.25.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NoiseEffectors : MonoBehaviour
{
    public float NoiseReductionPercent;
    
    public static List<NoiseEffectors> ActiveEffectors = new List<NoiseEffectors>();
    public static float ActiveNoiseReductionPercent => ActiveEffectors.Sum(t => t.NoiseReductionPercent);
    
    void OnEnable()
    {
        ActiveEffectors.Add(this);
    }

    void OnDisable()
    {
        ActiveEffectors.Remove(this);
    }
}
