/*
 * Spawns obstacle prefabs at a spawn point, endlessly, and aims each one at a shared target and
 * direction. The timer spawns one obstacle, may schedule a delayed second one by chance, then
 * waits a random interval from spawnTime before repeating. Spawn starts the timer only when it is
 * not already running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoadCrossing_ObstacleSpawner : MonoBehaviour
{
    [SerializeField] private bool isSpawning = true;
    [SerializeField] private GameObject obstacles;
    [SerializeField] private Transform spawnPoint;
    [SerializeField] private bool isTargetingLeft;
    [SerializeField] private Transform target;
    [SerializeField] private FloatRange spawnTime;
    [SerializeField] private bool randomSpawnDouble;
    [SerializeField] private float randomSpawnDoubleChance = 0.5f; 
    [SerializeField] private FloatRange spawnDoubleDelay;

    private void Start()
    {
        if(isSpawning)
        {
            StartCoroutine(SpawnObstacleTimer());
        }
    }

    public void Spawn()
    {
        // Nothing in this class sets isSpawning back to false, so once spawning has started this
        // call does nothing.
        if (!isSpawning)
        {
            isSpawning = true;
            StartCoroutine(SpawnObstacleTimer());
        }
    }

    IEnumerator SpawnObstacleTimer()
    {
        while(true)
        {
            SpawnObstacle();
            // Runs as its own coroutine so the double-spawn delay does not hold up the main
            // interval; delayed spawns can overlap later cycles.
            StartCoroutine(DelaySpawnObstacle());
            yield return new WaitForSeconds(UnityEngine.Random.Range(spawnTime.Min, spawnTime.Max));
        }
    }

    public void SpawnObstacle()
    {
        var newObject = Instantiate(obstacles, spawnPoint);
        var obstacle = newObject.GetComponent<RoadCrossing_ObstacleNew>();
        // Takes the spawn point's x and keeps the y the prefab got when it was parented under
        // spawnPoint.
        obstacle.transform.position = new Vector2(spawnPoint.position.x, obstacle.transform.position.y);
        obstacle.target = target;
        obstacle.isTargetingLeft = isTargetingLeft;
    }

    IEnumerator DelaySpawnObstacle()
    {
        // Example: with a chance of 0.5, roughly half of the cycles add a second obstacle.
        if(randomSpawnDouble == true && UnityEngine.Random.Range(0f,1f) <= randomSpawnDoubleChance)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(spawnDoubleDelay.Min, spawnDoubleDelay.Max));
            SpawnObstacle();
        }
    }
}
