/*
 * One segment of the heart path, carrying a left and a right heart beat. Awake reads the settings
 * once and may turn each heart black independently. It then places both hearts on the graph
 * surface by raycasting up from a random x between the min and max markers, or from the fixed peak
 * marker. FixedUpdate scrolls the segment left at the spawner's current graph speed, so the
 * spawner field must be assigned before the first physics step.
 */
using System;
using UnityEngine;

public class HeartPathPeakScript : MonoBehaviour
{
    Rigidbody2D body;
    public float speed = 100f;
    public GameObject HeartBeat;


    [SerializeField] Transform LeftMin;
    [SerializeField] Transform LeftMax;
    [SerializeField] Transform LeftPeak;

    [SerializeField] Transform RightMin;
    [SerializeField] Transform RightMax;
    [SerializeField] Transform RightPeak;

    public GameObject leftHeart;
    public GameObject rightHeart;
    public HeartBeatV2Script leftHeartBeatV2Script;
    public HeartBeatV2Script rightHeartBeatV2Script;

    public ECGGraphConnector ECGGraphConnector;
    [HideInInspector] public HeartPathSpawnerScript heartPathSpawnerScript;

    /// <summary>
    /// These are cached in Awake, so later settings changes never affect segments that already
    /// exist.
    /// </summary>
    bool isblackHeartsEnabled = false;
    bool isFixedHeartLocationsEnabled = false;
    float blackHeartSpawnRate = 0f;
    private void Awake()
    {
        isblackHeartsEnabled = SingletonMB<HeartbeatMinigameSettings>.Instance.isBlackHeartsEnabled;
        isFixedHeartLocationsEnabled = SingletonMB<HeartbeatMinigameSettings>.Instance.isFixedHeartLocationsEnabled;
        blackHeartSpawnRate = SingletonMB<HeartbeatMinigameSettings>.Instance.blackHeartSpawnRate;

        if (isblackHeartsEnabled)
        {
            // Two separate draws, so at rate 0.1 each heart is black with chance 0.1, and both
            // with 0.01.
            float ran = UnityEngine.Random.Range(0f, 1f);
            float ranTwo = UnityEngine.Random.Range(0f, 1f);
            if (ran < blackHeartSpawnRate)
            {
                leftHeartBeatV2Script.SetBlack();
            }
            if (ranTwo < blackHeartSpawnRate)
            {
                rightHeartBeatV2Script.SetBlack();
            }
        }

        body = GetComponent<Rigidbody2D>();
        if (isFixedHeartLocationsEnabled)
        {
            // Passing the peak as both bounds makes Range(x, x) return x, so the heart lands
            // directly on the peak's column.
            leftHeart.GetComponent<Rigidbody2D>().transform.position = GetHeartSpawnPos(LeftPeak, LeftPeak);
            rightHeart.GetComponent<Rigidbody2D>().transform.position = GetHeartSpawnPos(RightPeak, RightPeak);

        }
        else
        {
            leftHeart.GetComponent<Rigidbody2D>().transform.position = GetHeartSpawnPos(LeftMin, LeftMax);
            rightHeart.GetComponent<Rigidbody2D>().transform.position = GetHeartSpawnPos(RightMin, RightMax);
        }
    }
    
    private void FixedUpdate()
    {
        // Moves left by speed times the fixed step; for example, speed 2 with a 0.02 s step gives
        // 0.04 units per step.
        body.transform.Translate(-1 * heartPathSpawnerScript.currentGraphSpeed * Time.fixedDeltaTime, 0f, 0f);
    }

    Vector2 GetHeartSpawnPos(Transform min, Transform max)
    {
        float minY = min.position.y;
        float minX = min.position.x;
        float maxX = max.position.x;

        float spawnX = UnityEngine.Random.Range(minX, maxX);
        Vector2 rayStart = new Vector2(spawnX, minY);

        // The ray only hits layer 11; with no hit, point is the zero vector, so the heart is
        // placed at the origin.
        int mask = 1 << 11; 

        RaycastHit2D hit = Physics2D.Raycast(rayStart, Vector2.up, Mathf.Infinity, mask);
        return hit.point;
    }
    GameObject SpawnHeart(Transform min, Transform max)
    {
        Vector2 SpawnedPos = GetHeartSpawnPos(min, max);
        GameObject rhsObject = GameObject.Instantiate(HeartBeat, gameObject.transform);
        rhsObject.GetComponent<Rigidbody2D>().transform.position = SpawnedPos;
        return rhsObject;
    }
}
