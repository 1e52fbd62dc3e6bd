/*
 * Instantiates prefab as a child at this object's position every interval seconds of scaled time.
 * Subtracting interval keeps leftover time, and at most one spawn happens per frame.
 */
using LazyMagic.LazyClasses;
using UnityEngine;

public class AutoSpawner : MonoBehaviour
{
    public GameObject prefab;
    public float interval;
    [SerializeField] public float elapsed;

    void Start()
    {
        elapsed = 0;
    }
    void Update()
    {

        elapsed += Time.deltaTime;
        if (elapsed >= interval)
        {
            elapsed -= interval;
            Spawn();
        }

    }

    public void Spawn()
    {
        GameObject genObj = Instantiate(prefab, transform.position, Quaternion.identity, transform);
    }


}
