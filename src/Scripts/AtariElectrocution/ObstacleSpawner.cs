/*
 * Spawns weighted-random obstacles at intervals, but only once the main minigame reports ready and
 * level info has arrived through SetSpawnerInfo. Each spawn restarts the timer with a new random
 * interval and picks small, medium or large by weight. It then instantiates the prefab under
 * ObstacleParent and gives it its speed, end target and a reference back to this spawner. Spawned
 * obstacles stay in ActiveObstacles until they report reaching the end or CleanupObstacles
 * destroys them all.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using LazyMagic.LazyClasses;
using LazyMagic.LazyHelpers;

public class ObstacleSpawner : MonoBehaviour
{
    [SerializeField] ElectrocutionMain electrocutionMain;
    Timer SpawnTimer;
    [SerializeField] GameObject SmallObstacle;
    [SerializeField] GameObject MediumObstacle;
    [SerializeField] GameObject LargeObstacle;
    [SerializeField] Transform SpawnPosition;
    [SerializeField] Transform EndPosition;
    [SerializeField] Transform ObstacleParent;


    List<GameObject> ActiveObstacles = new List<GameObject>();


    /// <summary>
    /// Update does nothing until SetSpawnerInfo sets this.
    /// </summary>
    bool spawnerSet = false;
    AtariElectrocutionSettingScriptable.LevelInfo SpawnerInfo;

    void Start()
    {
        spawnerSet = false;
        ActiveObstacles = new List<GameObject>();
        SpawnTimer = new Timer(SpawnerInfo.SpawnFrequency.Random(), 1f);
    }

    public void SetSpawnerInfo(AtariElectrocutionSettingScriptable.LevelInfo info)
    {
        SpawnerInfo = info;
        spawnerSet = true;
    }



    public void CleanupObstacles()
    {
        for (int i = 0; i < ActiveObstacles.Count; i++)
        {
            // Destroyed Unity objects compare as null, so entries already destroyed are skipped
            // here.
            if (ActiveObstacles[i])
                Destroy(ActiveObstacles[i]);
        }

        ActiveObstacles.Clear();
    }


    /// <summary>
    /// Called by Obstacle.ReachedEnd; it takes the object out of tracking before destroying it.
    /// </summary>
    public void ObjectRemoved(GameObject obj)
    {
        ActiveObstacles.Remove(obj);
        Destroy(obj);
    }


    // Update is called once per frame
    void Update()
    {
        if (!electrocutionMain.IsReady)
            return;

        if(!spawnerSet)
            return;

        // A false result from Run is treated as the interval having elapsed.
        if (!SpawnTimer.Run())
        {
            

            SpawnTimer = new Timer(SpawnerInfo.SpawnFrequency.Random(), 1f);


            // Weights are summed into cumulative thresholds. For example, small 2, medium 3 and
            // large 5 give thresholds 2, 5 and 10, and a roll of 4.2 is first under 5, so it picks
            // medium. If all weights are zero, the roll is 0 and small is picked.
            float[] thresholds = new float[3];
            thresholds[0] = SpawnerInfo.SmallWeight;
            thresholds[1] = thresholds[0] + SpawnerInfo.MediumWeight;
            thresholds[2] = thresholds[1] + SpawnerInfo.LargeWeight;

            float hit = UnityEngine.Random.Range(0f, thresholds[2]);

            GameObject selectedObstacle = null;



            // A null prefab leaves selectedObstacle null, so the loop carries on to the next
            // larger slot.
            for (int i = 0; i < thresholds.Length && selectedObstacle == null; i++)
            {
                if (hit <= thresholds[i])
                {
                    switch (i)
                    {
                        case 0:
                            selectedObstacle = SmallObstacle;
                            break;
                        case 1:
                            selectedObstacle = MediumObstacle;
                            break;
                        case 2:
                            selectedObstacle = LargeObstacle;
                            break;

                    }
                }
            }


            if (selectedObstacle == null)
            {
                selectedObstacle = LargeObstacle;
            }



            GameObject newOb = Instantiate(selectedObstacle, SpawnPosition.position, Quaternion.identity, ObstacleParent);

            if (newOb != null)
            {
                Obstacle s = newOb.GetComponent<Obstacle>();
                // An instance without an Obstacle component stays in the scene but is never
                // tracked, so CleanupObstacles will not remove it.
                if(s != null)
                {
                    TargetProximityTrigger trigger = newOb.GetComponentInChildren<TargetProximityTrigger>();
                    if(trigger != null)
                    {
                        trigger.SetTarget(EndPosition);
                    }

                    s.speed = SpawnerInfo.ObstacleSpeed;
                    s.spawner = this;






                    ActiveObstacles.Add(newOb);
                }

            }
        }
    }
}
