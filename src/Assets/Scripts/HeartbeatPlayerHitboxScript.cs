/*
 * When an active heart beat enters the player hitbox, it tells the hiding script to play a half
 * beat for that heart's side.
 */
using UnityEngine;

public class HeartbeatPlayerHitboxScript : MonoBehaviour
{
    [SerializeField] HidingV2Script HidingV2Script;
    void OnTriggerEnter2D(Collider2D collision)
    {
        HeartBeatV2Script heartBeat = collision.GetComponent<HeartBeatV2Script>();
        if (collision.isActiveAndEnabled && heartBeat)
            HidingV2Script.PlayHalfBeat(heartBeat.isLeft);
    }
}
