/*
 * Pairs a selection weight, read by the weighted picker, with a float range that GetFloat samples
 * uniformly between min and max.
 */
using UnityEngine;

[System.Serializable]
public class ProbableRange
{
    [SerializeField] private float m_weight;
    [SerializeField] private FloatRange Range;

    public float Weight { get { return m_weight; } }
    
    public ProbableRange(float prob, float min, float max)
    {
        m_weight = prob;
        Range = new FloatRange(min, max);
    }

    public float GetFloat()
    {
        return UnityEngine.Random.Range(Range.Min, Range.Max);
    }
}
