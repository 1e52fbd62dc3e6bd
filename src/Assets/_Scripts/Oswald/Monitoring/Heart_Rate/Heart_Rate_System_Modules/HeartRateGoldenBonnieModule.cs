/*
 * Maps two Bonnie controller events to heart-rate flags: a lure raises AlertGoldenBonnie and a
 * chase raises TriggerChaseScene.
 */
using UnityEngine;

public class HeartRateGoldenBonnieModule : MonoBehaviour
{
    bool EventRegistered = false;
    private void OnEnable()
    {
        // EventRegistered is never set back and no listener is removed, so the listeners are added
        // once and stay after the component is disabled.
        if(EventRegistered)
        {
            return;
        }

        EventRegistered = true;
        BonnieController.OnLureEvent.AddListener(AlertBonnieEvent);
        BonnieController.OnChaseEvent.AddListener(ChaseSceneEvent);
    }

    void AlertBonnieEvent()
    {
        // Without a ChicaController instance, the lure adds no flag.
        if (ChicaController.Instance && ChicaController.Instance.GetAIState() != ChicaState.Screaming)
        {
            HeartRateSystem.AddActiveType(HeartRateSystem.AnimatronicEventType.AlertGoldenBonnie);
        }
    }

    void ChaseSceneEvent()
    {
        HeartRateSystem.AddActiveType(HeartRateSystem.AnimatronicEventType.TriggerChaseScene);
    }
}
