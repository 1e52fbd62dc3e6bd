/*
 * Switches the _MaskRange float on a material: Start saves its value, DimEmissive sets it to 0,
 * and NormalEmissive writes the saved value back.
 */
using UnityEngine;

public class MinigameBonnieEyeGlowVFX : MonoBehaviour
{
    
    #region VARIABLES

    public Material HidingBonnieMinigameMaterial;

    /// <summary>
    /// This is filled only in Start. If NormalEmissive runs before Start, it writes the default of
    /// 0.
    /// </summary>
    private float MaskRange;
    #endregion


    #region BUILT-IN UNITY FUNCTIONS

    // Start is called once at the start
    public void Start() 
    {
        MaskRange = HidingBonnieMinigameMaterial.GetFloat("_MaskRange");
        Debug.Log("ROWAN: Start: " + MaskRange);
    }
    #endregion

    #region BUILT-IN METHODS

    public void DimEmissive() 
    {
        HidingBonnieMinigameMaterial.SetFloat("_MaskRange", 0);
        Debug.Log("ROWAN: Searching: " + MaskRange);
    }

    public void NormalEmissive() 
    {
        HidingBonnieMinigameMaterial.SetFloat("_MaskRange", MaskRange);
        Debug.Log("ROWAN: Normal: " + MaskRange);
    }

    #endregion
}
