using UnityEngine;

// Script to set the color of a SpriteRenderer in code

public class SpriteColorSetter : MonoBehaviour
{
    // private serializable variable only accessable from inspector, NOT another script:
    [SerializeField]
    private Color color;

    public Color ColorAccessor { get; set; }

    public void SetColor(SpriteRenderer targetRenderer)
    {
        // Applies the serialized color field. The renderer is passed in, so one setter can color
        // any renderer.
        targetRenderer.color = color;
    }
}
