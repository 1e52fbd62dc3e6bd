/*
 * Pushes the battery level to listeners as a rounded-up percent string, once on enable and again
 * each time the Timer's Run reports false. For example, 24.1 becomes "25%".
 */
using LazyMagic.LazyClasses;
using UnityEngine;
using UnityEngine.Events;

public class BatteryInfoReceiver : MonoBehaviour
{
    public UnityEvent<string> OnBatteryPercentUpdated;
    public float interval = 1f;
    Timer Interval;

    private void OnEnable()
    {
        Interval = new(interval, 1, false);
        OnBatteryPercentUpdated?.Invoke($"{Mathf.CeilToInt(BatterySystem.Instance.BatteryPercentage)}%");
    }

    void Update()
    {
        if (BatterySystem.Instance && !Interval.Run())
        {
            Interval.Reset();
            OnBatteryPercentUpdated?.Invoke($"{Mathf.CeilToInt(BatterySystem.Instance.BatteryPercentage)}%");
        }
    }
}
