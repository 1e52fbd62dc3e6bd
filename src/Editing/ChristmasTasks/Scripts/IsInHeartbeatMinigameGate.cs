/*
 * Routes one DoEvent call into one of two inspector-assigned UnityEvents. trueEvent fires only
 * when a BaseMinigame singleton exists and reports the heartbeat minigame active; otherwise
 * falseEvent fires.
 */
using UnityEngine;
using UnityEngine.Events;

public class IsInHeartbeatMinigameGate : MonoBehaviour
{
    [SerializeField]
    private UnityEvent trueEvent;

    [SerializeField]
    private UnityEvent falseEvent;

    public void DoEvent()
    {
        if (SingletonMB<BaseMinigame>.Instance && SingletonMB<BaseMinigame>.Instance.IsHeartbeatMinigameActive())
        {
            trueEvent.Invoke();
            return;
        }
        falseEvent.Invoke();
    }
}
