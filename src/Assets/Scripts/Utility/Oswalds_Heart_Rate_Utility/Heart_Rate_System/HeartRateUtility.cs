/*
 * Starts the shared HeartRateSystem instance from a static call.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HeartRateUtility : MonoBehaviour
{
    public static void Initialize()
    {
        SingletonMB<HeartRateSystem>.Instance.Initialize();
    }
}
