/*
 * Holds references to the flashlight's parts and exposes three methods for on, off and low. Each
 * method does nothing itself beyond invoking its matching serialized event.
 */
using UnityEngine;
using UnityEngine.Events;

public class FlashlightManager : MonoBehaviour
{
    public UnityEvent OnFlashlightOn;
    public UnityEvent OnFlashlightOff;
    
    public UnityEvent OnFlashlightLow;
    
    public GameObject Flashlight;

    public FlashlightMovement FlashlightMovement;

    public DynamicLayerTargeting FlashlightLayering;

    public UnityEngine.Rendering.Universal.Light2D Light2DComponent;

    public void TurnOn()
    {
        OnFlashlightOn?.Invoke();
    }

    public void TurnOff()
    {
        OnFlashlightOff?.Invoke();
    }
    
    public void TurnLow()
    {
        OnFlashlightLow?.Invoke();
    }
}
