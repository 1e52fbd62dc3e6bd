/*
 * Returns a random float by first picking one of several weighted ranges and then sampling
 * uniformly inside it. The weight total is summed by Init, or by the first GetFloat call that
 * finds the flag unset, so weights changed after that are not picked up.
 */
using UnityEngine;

[System.Serializable]
public class CleverRandom
{
    [SerializeField] private ProbableRange[] probableRanges;
    [SerializeField] private float totalWeight;
    [SerializeField] private bool isInitialized;

    float rangeSelection;
    float weightRunningTotal;

    public CleverRandom()
    {
        isInitialized = false;
    }

    // Prob, Min, Max
    public CleverRandom(params float[] weightMinMax)
    {
        isInitialized = false;
        // Arguments are read as weight, min, max triples; integer division drops leftovers, so
        // seven values give two ranges.
        probableRanges = new ProbableRange[weightMinMax.Length / 3];

        int index = 0;
        for (int i = 0; i < probableRanges.Length; i++)
        {
            index = i * 3;
            probableRanges[i] = new ProbableRange(weightMinMax[index], weightMinMax[index + 1], weightMinMax[index + 2]);
        }
    }

    public void Init()
    {
        isInitialized = true;
        setTotalWeight();
    }

    public float GetFloat()
    {
        if (!isInitialized)
            Init();

        rangeSelection = UnityEngine.Random.Range(0, totalWeight);
        weightRunningTotal = 0;

        // Example: weights 1 and 3 give a total of 4; a roll of 2.5 is above the first running
        // total of 1 but not above 4, so the second range is sampled.
        for (int i = 0; i < probableRanges.Length; i++)
        {
            weightRunningTotal += probableRanges[i].Weight;

            if (rangeSelection <= weightRunningTotal)
            {
                return probableRanges[i].GetFloat();
            }
        }

        Log.Error("Clever Random did not calculate properly.");
        if (probableRanges != null && probableRanges.Length > 0)
            return probableRanges[probableRanges.Length-1].GetFloat();
        else
            return 1f;
    }

    private void setTotalWeight()
    {
        totalWeight = 0;
        foreach (ProbableRange range in probableRanges)
            totalWeight += range.Weight;
    }
}
