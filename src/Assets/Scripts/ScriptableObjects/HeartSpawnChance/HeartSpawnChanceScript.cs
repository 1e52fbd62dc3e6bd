/*
 * Singleton asset that picks a spawn type and a spawn origin at random, weighted by inspector-set
 * entries. Each picker builds a running-total array of weights on its first call and caches it. It
 * then draws one number up to the total and takes the first entry whose running total reaches it.
 * HeartSpawnInterval is a plain tunable value.
 */
using UnityEngine;
using static HidingMinigame;

[CreateAssetMenu(fileName = "HeartSpawnChanceData", menuName = "Scriptable Object Singleton/Heart Spawn Chance")]
public class HeartSpawnChanceScript : SingletonSO<HeartSpawnChanceScript>
{
    public float HeartSpawnInterval = 3.0f;
    [SerializeField] private SpawnTypeWeight[] SpawnTypesData;
    [System.Serializable]
    public struct SpawnTypeWeight
    {
        public SpawningType type;
        public float weight;
    }
    [SerializeField] private SpawnOriginWeight[] SpawnOriginData;
    [System.Serializable]
    public struct SpawnOriginWeight
    {
        public SpawningOrigin origin;
        public float weight;
    }
    /// <summary>
    /// Running totals, built on the first pick and reused on later picks without being recomputed.
    /// </summary>
    private float[] SpawnTypesCalculatedWeight;
    private float[] SpawnOriginCalculatedWeight;

    public SpawningType GetRandomSpawnType()
    {
        SpawningType type = SpawningType.Single;
        // With no entries configured, Single is returned.
        if (SpawnTypesData == null || (SpawnTypesData != null && SpawnTypesData.Length < 1)) { return type; }

        if (SpawnTypesCalculatedWeight == null)
        {
            SpawnTypesCalculatedWeight = new float[SpawnTypesData.Length];
            for (int i = 0; i < SpawnTypesCalculatedWeight.Length; i++)
            {
                // Weights 1, 3 and 2 give running totals 1, 4 and 6.
                SpawnTypesCalculatedWeight[i] = (i == 0) ? SpawnTypesData[i].weight : SpawnTypesCalculatedWeight[i - 1] + SpawnTypesData[i].weight;
            }
        }

        // Random.Range with floats includes both ends, so a draw of 2.5 over total 6 lands on the
        // second entry (1 < 2.5 ≤ 4); if every weight is 0 the draw is 0 and the first entry wins.
        float randomNumber = Random.Range(0.0f, SpawnTypesCalculatedWeight[SpawnTypesCalculatedWeight.Length - 1]);
        for (int i = 0; i < SpawnTypesCalculatedWeight.Length; i++)
        {
            if (randomNumber <= SpawnTypesCalculatedWeight[i])
            {
                type = SpawnTypesData[i].type;
                break;
            }
        }
        return type;
    }

    public SpawningOrigin GetRandomSpawnOrigin()
    {
        SpawningOrigin origin = SpawningOrigin.Left;
        // Same scheme as the type picker, defaulting to Left when nothing is configured.
        if (SpawnOriginData == null || (SpawnOriginData != null && SpawnOriginData.Length < 1)) { return origin; }

        if (SpawnOriginCalculatedWeight == null)
        {
            SpawnOriginCalculatedWeight = new float[SpawnOriginData.Length];
            for (int i = 0; i < SpawnOriginCalculatedWeight.Length; i++)
            {
                SpawnOriginCalculatedWeight[i] = (i == 0) ? SpawnOriginData[i].weight : SpawnOriginCalculatedWeight[i - 1] + SpawnOriginData[i].weight;
            }
        }

        float randomNumber = Random.Range(0.0f, SpawnOriginCalculatedWeight[SpawnOriginCalculatedWeight.Length - 1]);
        for (int i = 0; i < SpawnOriginCalculatedWeight.Length; i++)
        {
            if (randomNumber <= SpawnOriginCalculatedWeight[i])
            {
                origin = SpawnOriginData[i].origin;
                break;
            }
        }
        return origin;
    }
}
