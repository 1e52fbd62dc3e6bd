/*
 * Sets the mask interaction of the SpriteRenderer on this GameObject from an integer, which lets a
 * UnityEvent pass the mode.
 */
using UnityEngine;

public class SpriteRendererExtended : MonoBehaviour
{
    public void SetSpriteMaskInteraction(int mode)
    {
        SpriteRenderer sr = GetComponent<SpriteRenderer>();
        //mode: None = 0, VisibleInsideMask = 1, VisibleOutsideMask = 2
        mode = Mathf.Clamp(mode, 0, 2);
        // The clamp keeps the cast inside the enum, so 5 becomes VisibleOutsideMask and -1 becomes
        // None.
        sr.maskInteraction = (SpriteMaskInteraction)mode;
    }
}
