/*
 * Fires OnEvent only when every entry in conditions is true, acting as an AND gate over flags set
 * by index. The Try variants check the index range and report whether they set the flag. Invoke
 * tests the gate once. On enable, with InvokeOnEnabled, the component hands InvokeDelayed a
 * WaitUntil on the gate and fires when it opens.
 */
using NoxLibrary;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class AutoAndGateEvent : MonoBehaviour
{
    public bool[] conditions = new bool[] { };
    public UnityEvent OnEvent;
    public bool InvokeOnEnabled = true;

    /// <summary>
    /// All returns true on an empty array, so a gate with no conditions is always open.
    /// </summary>
    bool gateUnlocked => conditions.All(condition => condition);

    public void SetFlagTrue(int index)
    {
        // There is no range check here, so an index outside the array throws
        // IndexOutOfRangeException.
        conditions[index] = true;
    }

    public void SetFlagFalse(int index)
    {
        conditions[index] = false;
    }
    public bool TrySetFlagTrue(int index)
    {
        if (conditions != null && 0 <= index && index < conditions.Length)
        {
            SetFlagTrue(index);
            return true;
        }
        return false;
    }
    public bool TrySetFlagFalse(int index)
    {
        if (conditions != null && 0 <= index && index < conditions.Length)
        {
            SetFlagFalse(index);
            return true;
        }
        return false;
    }

    public void Invoke()
    {
        if (gateUnlocked)
        {
            OnEvent?.Invoke();
        }
    }

    private void OnEnable()
    {
        if(InvokeOnEnabled) {
            this.InvokeDelayed(new WaitUntil(() => gateUnlocked), () => OnEvent?.Invoke());
        }
    }
}
