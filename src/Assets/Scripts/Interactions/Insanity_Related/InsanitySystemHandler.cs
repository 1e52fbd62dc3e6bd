/*
 * Exposes a parameterless method that switches on the shared insanity system singleton.
 */
using UnityEngine;

public class InsanitySystemHandler : MonoBehaviour
{
    public void EnableInsanitySystem()
    {
        SingletonMB<BaseInsanitySystem>.Instance.SetInsanitySystem(true);
    }
}
