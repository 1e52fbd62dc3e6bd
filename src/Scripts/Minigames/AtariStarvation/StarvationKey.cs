/*
 * Aims its pickup trigger at the starvation player on Start; OnPickup reports the key to
 * StarvationMain, which wins and ends the minigame. Both steps do nothing if the active minigame
 * is not StarvationMain.
 */
using UnityEngine;

public class StarvationKey : MonoBehaviour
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
            nom.OnKeyPickup();
        }
    }
}
