/*
 * Each frame, writes a stored float to a named property on the sibling Image's material. The value
 * is changed through SetParamVal.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpdateShaderValue : MonoBehaviour
{
    [SerializeField]
    private Image rendererReference;

    [SerializeField]
    private string paramName;
    [SerializeField]
    private float paramVal;

    private void Start()
    {
        // Calls OnValidate so the Image is fetched at runtime, not only in the editor.
        OnValidate();
    }

    private void OnValidate()
    {
        rendererReference = GetComponent<Image>();
    }

    private void Update()
    {
        rendererReference.material.SetFloat(paramName, paramVal);
    }

    public void SetParamVal(float val)
    {
        // Takes effect at the next Update.
        paramVal = val;
    }
}
