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
            if (cutoutMaterial != null && cutoutSource == base.materialForRendering)
                return cutoutMaterial;
            cutoutSource = base.materialForRendering;
            Material material = new Material(base.materialForRendering);
            material.SetInt("_StencilComp", (int)UnityEngine.Rendering.CompareFunction.NotEqual);
            return cutoutMaterial = material;
        }
    }
}
