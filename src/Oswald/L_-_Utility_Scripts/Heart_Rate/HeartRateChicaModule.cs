/*
 * Registers a handler on ChicaController.OnChicaScream once per component lifetime.
 * EventRegistered stays true, so re-enabling never adds the handler again.
 */
using UnityEngine;

public class HeartRateChicaModule : MonoBehaviour
{
    bool EventRegistered = false;
    byte TargetScreamType => (byte)HeartRateSystem.AnimatronicEventType.ChicaAlarm;
    private void OnEnable()
    {
        if (EventRegistered)
        {
            return;
        }

        EventRegistered = true;
        ChicaController.OnChicaScream.AddListener(ChicaScreamEvent);
    }

    void ChicaScreamEvent()
    {
    }
}
