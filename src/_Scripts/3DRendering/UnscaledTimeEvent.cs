/*
 * Each frame, feeds Time.unscaledTime into the sibling UpdateShaderValue, so the shader keeps
 * animating when the time scale is zero.
 */
using UnityEngine;

public class UnscaledTimeEvent : MonoBehaviour
{
    [SerializeField]
    private UpdateShaderValue UpdateShaderValue;

    private void Start()
    {
        // Calls OnValidate so the reference is also fetched at runtime.
        OnValidate();
    }

    private void OnValidate()
    {
        UpdateShaderValue = GetComponent<UpdateShaderValue>();
    }

    private void Update()
    {
        UpdateShaderValue.SetParamVal(Time.unscaledTime);
    }
}
