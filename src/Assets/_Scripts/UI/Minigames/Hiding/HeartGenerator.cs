/*
 * Spawns heart prefabs chosen by weighted chance and sends each one toward the assigned
 * HeartCatcher. OnEnable turns the per-prefab Chance values into a running total, RandomHeart
 * samples against that total, and SpawnHeart instantiates the pick and initializes its movement in
 * either UI or world coordinates.
 */
using UnityEngine;
using UnityEngine.Events;

public class HeartGenerator : MonoBehaviour
{
    [SerializeField] HeartCatcher AssignedCatcher;
    /// <summary>
    /// Running total of Chance values, one entry per HeartPrefabs entry. It is rebuilt on every
    /// OnEnable.
    /// </summary>
    float[] HeartPrefabRandomValue;
    [System.Serializable]
    public struct HeartSpawnInfo
    {
        public GameObject Prefab;
        public float Chance;
    }
    [SerializeField] HeartSpawnInfo[] HeartPrefabs;
    [SerializeField] UnityEngine.Transform Spawn, HeartContainer;
    [SerializeField] float HeartSpeed;
    [SerializeField] UnityEvent OnHeartSpawned;
    private void OnEnable()
    {
        HeartPrefabRandomValue = new float[HeartPrefabs.Length];
        for (int i = 0; i < HeartPrefabRandomValue.Length; i++)
        {
            if (i == 0)
            {
                HeartPrefabRandomValue[i] = HeartPrefabs[i].Chance;
            } else
            {
                // Example: Chance values 1 and 3 give [1, 4], so the second prefab is three times
                // as likely as the first. The weights do not need to sum to 1.
                HeartPrefabRandomValue[i] = HeartPrefabs[i].Chance + HeartPrefabRandomValue[i - 1];
            }
        }
    }
    public GameObject RandomHeart()
    {
        // Needs at least one prefab entry. The float Random.Range samples between 0 and the total,
        // and the first cumulative value at or above the sample wins. For example, with [1, 4], a
        // sample of 2.5 picks index 1.
        float rand = Random.Range(0, HeartPrefabRandomValue[HeartPrefabRandomValue.Length - 1]);
        for (int i = 0; i < HeartPrefabs.Length; i++)
        {
            if (rand <= HeartPrefabRandomValue[i])
            {
                return HeartPrefabs[i].Prefab;
            }
        }
        return null;
    }

    public void SpawnHeart()
    {
        var heartToSpawn = RandomHeart();
        var heartSpeed = HeartSpeed;
        if (heartToSpawn)
        {
            // Spawned hearts go under HeartContainer, or under this generator if no container is
            // set.
            if (Instantiate(heartToSpawn, Spawn.position, Quaternion.identity, HeartContainer ? HeartContainer : transform) is GameObject heart)
            { 
                if (heart.GetComponent<Heart>() is Heart h)
                {
                    h.AssignedHeartCatcher = AssignedCatcher;
                    if (h.HasComponent<RectTransform>())
                    {
                        // For UI hearts, the start point is this generator's anchored position
                        // plus the Spawn anchored offset, and the target is the catcher's anchored
                        // position.
                        h.Initialize(heartSpeed, this.GetRectTransform().anchoredPosition + Spawn.GetRectTransform().anchoredPosition, AssignedCatcher.GetRectTransform().anchoredPosition);

                    } else
                    {
                        h.Initialize(heartSpeed, Spawn.position, AssignedCatcher.transform.position);
                    }
                    OnHeartSpawned?.Invoke();
                }
            }
        }
    }

}
