// The game's range of floats, Min to Max, set in the inspector; Random() picks a value in it, as does its use as a float.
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

    // Where a single value is wanted (a delay, an interval), a value picked in the range.
    public static implicit operator float(FloatRange range) => range.Random();
}
