/*
 * Switches every SpriteRenderer in spriteRenderers to one of two preset materials through
 * SetMaterialA or SetMaterialB, which a UnityEvent can call.
 */
using UnityEngine;

public class SpriteRendererMaterialSwapper : MonoBehaviour
{
    public Material materialA;
    public Material materialB;
    public SpriteRenderer[] spriteRenderers;
    private void SetMaterial(Material mat)
    {
        // Checking for null inside the loop condition means an unassigned array makes the call do
        // nothing instead of throwing.
        for (int i = 0; spriteRenderers!=null && i < spriteRenderers.Length; i++)
        {
            spriteRenderers[i].material = mat;
        }
    }
    public void SetMaterialA()
    {
        SetMaterial(materialA);
    }
    public void SetMaterialB()
    {
        SetMaterial(materialB);
    }
}
