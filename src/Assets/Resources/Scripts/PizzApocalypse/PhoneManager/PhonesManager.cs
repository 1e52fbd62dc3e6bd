/*
 * Passes power loss and power restoration on to every phone in Phones, in array order.
 */
using UnityEngine;

public class PhonesManager : MonoBehaviour
{
    public PhoneGuyController[] Phones;

    public void ShutoffAll()
    {
        foreach (PhoneGuyController p in Phones)
        {
            p.losePower();
        }
    }

    public void ActivateAll()
    {
        foreach (PhoneGuyController p in Phones)
        {
            p.regainPower();
        }
    }
}
