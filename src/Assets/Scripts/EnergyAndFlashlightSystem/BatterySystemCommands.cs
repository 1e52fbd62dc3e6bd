/*
 * Sets the flashlight reload permission on the live battery system and records the same flag in
 * the current save.
 */
using UnityEngine;

public class BatterySystemCommands : MonoBehaviour
{
    public void AllowFlashlightReload(bool flag)
    {
        SingletonMB<BatterySystem>.Instance.AllowFlashlightReload = flag;
        GameSave.Current.AllowedFlashlightReload = flag;
        Debug.Log("Is This being called????");
    }
}
