// The game's range of floats, Min to Max, set in the inspector; Random() picks a value in it.
using System;

[Serializable]
public struct FloatRange
{
    public float Min;
    public float Max;

    public FloatRange(float min, float max)
    {
        Min = min;
        Max = max;
    }

    public float Random() => UnityEngine.Random.Range(Min, Max);
}
