/*
 * Draws this Image with a cached copy of its normal rendering material whose stencil comparison is
 * set to NotEqual, so pixels show only where the stencil buffer differs from the reference value.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CutoutEffect : Image
{
    private Material cutoutSource;
    private Material cutoutMaterial;

    public override Material materialForRendering
    {
        get 
        {
            Material baseMaterial = base.materialForRendering;
            // The copy is reused until the base material changes; a new base material causes a
            // fresh copy on the next call.
            if (cutoutMaterial != null && cutoutSource == baseMaterial)
                return cutoutMaterial;
            cutoutSource = baseMaterial;
            Material material = new Material(baseMaterial);
            material.SetInt("_StencilComp", (int)UnityEngine.Rendering.CompareFunction.NotEqual);
            return cutoutMaterial = material;
        }
    }
}
