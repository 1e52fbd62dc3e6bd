/*
 * Trigger zone for heart beats: a non-black beat entering it shortens the path spawner's delay,
 * while a black beat is handed to the heart slot singleton to play.
 */
using UnityEngine;

public class BlackHeartBeatBox : MonoBehaviour
{
    public HeartPathSpawnerScript heartPathSpawnerScript;
    private void OnTriggerEnter2D(Collider2D collision)
    {
        HeartBeatV2Script heartBeat = collision.GetComponent<HeartBeatV2Script>();
        if (collision.isActiveAndEnabled && heartBeat)
        {
            if (!heartBeat.isBlack)
                heartPathSpawnerScript.DecreaseDelay(false);
            else
            {
                HeartSlotV2Script.Instance?.PlayBlackHeartBeat(heartBeat);
            }
        }
    }

}
