/*
 * A white heart entering this trigger counts as a miss through DecreaseDelay(). A black heart only
 * plays a beat through HeartSlotV2Script.Instance, so passing a black heart is never penalised.
 */
using UnityEngine;

public class MissHitboxScript : MonoBehaviour
{
    public HeartPathSpawnerScript heartPathSpawnerScript;
    void OnTriggerEnter2D(Collider2D collision)
    {
        HeartBeatV2Script heart = collision.GetComponent<HeartBeatV2Script>();
        if(collision.isActiveAndEnabled && heart)
        {
                if (heart.isBlack == false)
                    heartPathSpawnerScript.DecreaseDelay();
                else
                    HeartSlotV2Script.Instance?.PlayBlackHeartBeat(heart);
        }
    }
}
