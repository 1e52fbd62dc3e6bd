/*
 * Sets the renderer's mask interaction from an int cast to SpriteMaskInteraction. Awake falls back
 * to this object's SpriteRenderer and removes the component if there is none.
 */
using UnityEngine;

public class SpriteMaskExtended : MonoBehaviour
{
    [SerializeField] private SpriteRenderer spriteRenderer;

    private void Awake()
    {
        if (!spriteRenderer && !(spriteRenderer = GetComponent<SpriteRenderer>()))
        {
            Destroy(this);
        }
    }

    public void SetMaskInteraction(int spriteMaskInteraction)
    {
        spriteRenderer.maskInteraction = (SpriteMaskInteraction)spriteMaskInteraction;
    }
}
