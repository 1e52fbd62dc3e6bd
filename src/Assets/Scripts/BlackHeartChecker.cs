/*
 * Raises the heart slot's black-heart-in-range event when a collider carrying a black heart beat
 * enters this trigger; every other collider is ignored.
 */
using UnityEngine;

public class BlackHeartChecker : MonoBehaviour
{
    [SerializeField] HeartSlotV2Script HeartSlotV2Script;
    // Start is called before the first frame update
    private void Start()
    {
    }
    private void Update()
    {
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        HeartBeatV2Script heartBeat = collision.GetComponent<HeartBeatV2Script>();
        if (heartBeat != null && heartBeat != default && heartBeat.isBlack)
        {
            HeartSlotV2Script.OnHeartInRangeBlack?.Invoke();
        }
    }
}
