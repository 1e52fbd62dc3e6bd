/*
 * Shows the current heart rate in a TMP label once the system is ready, and updates it on every
 * broadcast change.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class HeartRateUI : MonoBehaviour
{
    public TMP_Text HeartRateLabel;

    IEnumerator Start()
    {
        // The coroutine waits for IsReady, so the subscription comes after Initialize. The direct
        // display call then shows the value that was broadcast before subscribing.
        yield return new WaitUntil(() => HeartRateSystem.IsReady);
        SingletonMB<HeartRateSystem>.Instance.OnHeartRateChanged.AddListener(DisplayHeartRate);
        DisplayHeartRate(HeartRateSystem.CurrentHeartRate);

    }

    void DisplayHeartRate(float heartRate)
    {
        if (!HeartRateLabel)
        {
            return;
        }

        // F2 formats 72.5 as "72.50". An alignment of 0 adds no padding.
        HeartRateLabel.text = $"Heart Rate:\n{heartRate,0:F2}";
    }
}
