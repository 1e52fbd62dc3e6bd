/*
 * Entry points that drain the battery, block Oswald's input while an empty flashlight flickers,
 * then unblock input while forcing the low-battery state or switching the flashlight off.
 */
using UnityEngine;
using NoxLibrary;

public class FlashlightCommands: MonoBehaviour
{

    public void FullyDepleteFlashlightBattery()
    {
        SingletonMB<BatterySystem>.Instance.FullyDepleteBattery();
    }
    public void FlashLightEmptyStartFlicker()
    {
        SingletonMB<PlayerController>.Instance.GetComponent<OswaldController>().ToggleCharacterInputBlockerEnabled(true);

    }

    public void FlashlightOnEmpty()
    {
        // If the player character is not an Oswald the cast gives null and nothing runs, leaving
        // the input blocker as it was.
        var oc = AdventurePC.Instance as Oswald;
        if (oc is not null)
        {
            SingletonMB<PlayerController>.Instance.GetComponent<OswaldController>().ToggleCharacterInputBlockerEnabled(false);
            oc.Forced_FlashlightLowBatteryState();
        }
    }

    public void ForceDisableFlashlight()
    {
        var oc = AdventurePC.Instance as Oswald;
        if (oc is not null)
        {
            SingletonMB<PlayerController>.Instance.GetComponent<OswaldController>().ToggleCharacterInputBlockerEnabled(false);
            if(oc.FlashtlightEquipped)
            {
                oc.ForceDisableFlashlight();
            }

           
        }
    }
}
