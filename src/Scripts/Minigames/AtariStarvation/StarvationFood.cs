/*
 * Points its pickup trigger at the starvation player on Start. On pickup it adds the recovery
 * percentage times max life points to the life timer; for example, 0.25 × 200 adds 50.
 */
using UnityEngine;

public class StarvationFood : MonoBehaviour
{
    [SerializeField] TargetProximityTrigger PickupProximity;

    protected void Start()
    {
        StarvationMain nom = SingletonMB<BaseMinigame>.Instance as StarvationMain;
        if (nom != null)
        {
            PickupProximity.SetTarget(nom.GetGreyGirlObject.transform);
        }
    }

    public void OnPickup()
    {
        StarvationMain nom = SingletonMB<BaseMinigame>.Instance as StarvationMain;
        if (nom != null)
        {
            nom.AddHealth(SingletonSO<AtariStarvationSettingScriptable>.Instance.LifeRecoveryFromFoodByPercentage * SingletonSO<AtariStarvationSettingScriptable>.Instance.MaxLifePoints);
        }
    }
}
