/*
 * Measures the minimum spawn interval. This object moves left at the spawner's currentGraphSpeed
 * and adds up fixed-step time, and on its first trigger exit it passes that time to SetReady and
 * destroys itself.
 */
using UnityEngine;

public class HidingV2MinSpawnTimeTester : MonoBehaviour
{
    Rigidbody2D body; 

    public float minSpawnInterval;
    public bool isCalculating = true;   
    [SerializeField]
    HeartPathSpawnerScript heartPathSpawnerScript;
    void Awake()
    {
        body = GetComponent<Rigidbody2D>();   
    }

    void Start()
    {
        
    }

    void FixedUpdate()
    {
        // Time.deltaTime gives the fixed step inside FixedUpdate, so this is elapsed physics time.
        minSpawnInterval += Time.deltaTime;
        body.transform.Translate(Time.deltaTime * -1 * heartPathSpawnerScript.currentGraphSpeed, 0, 0);
    }

    private void OnTriggerExit2D(Collider2D collision) {
        isCalculating = false;
        heartPathSpawnerScript.SetReady(minSpawnInterval);
        this.gameObject.Destroy();
    }
}
