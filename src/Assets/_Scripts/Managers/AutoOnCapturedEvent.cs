/*
 * On every enable, waits until GameManager.IsOswaldCaptured is true and then invokes OnCaptured.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class AutoOnCapturedEvent : MonoBehaviour
{
    public UnityEvent OnCaptured;

    public void OnEnable()
    {            
        this.InvokeDelayed(new WaitUntil( ()=> {return GameManager.IsOswaldCaptured;} ), ()=>OnCaptured?.Invoke());
    }
}
