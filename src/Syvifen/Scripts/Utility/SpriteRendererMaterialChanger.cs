/*
 * Sets the material of targetRenderer, either directly or by looking up an action name in
 * ActionMaterialPairs. RequireComponent guarantees a SpriteRenderer on this object, but
 * targetRenderer is a separate serialized reference that must be assigned.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class SpriteRendererMaterialChanger : MonoBehaviour
{
    [SerializeField] private SpriteRenderer targetRenderer;

    [SerializeField]
    private SerializableDictionary<string, Material> ActionMaterialPairs;

    public void SetRendererMaterial( Material newMat)
    {
        targetRenderer.material = newMat;
    }
    public void SetRendererMaterialByActionName(string actionName)
    {
        // An unknown name or a missing dictionary leaves the current material unchanged.
        if (ActionMaterialPairs != null && ActionMaterialPairs.TryGetValue(actionName, out Material foundMat))
        {
            SetRendererMaterial(foundMat);
        }
    }
}
