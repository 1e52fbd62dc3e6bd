/*
 * Each frame, keeps the BeingGrabbedByPurpleBonnie flag in step with the controller's
 * IsGrabbingOswald.
 */
using UnityEngine;

public class HeartRatePurpleBonnieModule : MonoBehaviour
{
    void Update()
    {
        // The HasActiveType checks limit changes to the moment the grab state flips. With no
        // controller instance, neither branch runs and the flag keeps its last value.
        if (PurpleBonnieController.Instance && PurpleBonnieController.Instance.IsGrabbingOswald &&
            !HeartRateSystem.HasActiveType(HeartRateSystem.AnimatronicEventType.BeingGrabbedByPurpleBonnie))
        {
            HeartRateSystem.AddActiveType(HeartRateSystem.AnimatronicEventType.BeingGrabbedByPurpleBonnie);
        }
        else if (PurpleBonnieController.Instance && !PurpleBonnieController.Instance.IsGrabbingOswald &&
            HeartRateSystem.HasActiveType(HeartRateSystem.AnimatronicEventType.BeingGrabbedByPurpleBonnie))
        {
            HeartRateSystem.RemoveActiveType(HeartRateSystem.AnimatronicEventType.BeingGrabbedByPurpleBonnie);
        }
    }
}
