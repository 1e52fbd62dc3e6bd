/*
 * Destroys graph peaks that enter this trigger once their connector reports being linked; unlinked
 * peaks, or peaks without a connector, survive.
 */
using UnityEngine;

public class CleanupHitbox : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        HeartPathPeakScript heartPeakScript = collision.GetComponent<HeartPathPeakScript>();
        if (heartPeakScript != null && heartPeakScript.ECGGraphConnector?.isConnected == true)
            Destroy(collision.gameObject);
    }
}
