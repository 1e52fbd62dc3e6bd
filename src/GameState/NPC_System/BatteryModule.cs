/*
 * Adds m_value to the BatterySystem singleton, multiplying Bar values by five: for example, 2 bars
 * adds 10.
 */
using UnityEngine;

public class BatteryModule : MonoBehaviour
{
    [SerializeField]
    private float m_value;
    [SerializeField]
    private ValueType m_type;

    private enum ValueType
    {
        Real,
        Bar
    }

    public void AddBattery()
    {
        SingletonMB<BatterySystem>.Instance?.AddBattery(m_type.Equals(ValueType.Real) ? m_value : m_value * 5);
    }
}
