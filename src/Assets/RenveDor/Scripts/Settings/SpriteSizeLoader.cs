/*
 * Sets the uniform scale of SpriteRenderers under the listed objects to the sprite size. On Awake
 * it applies the value saved under "SPRITESIZE", falling back to
 * SpriteSizeManager.initialSpriteSize, and then follows OnSpriteSizeChanged. Instance is set in
 * every Awake, so the most recent loader to wake is the one SpriteSizeManager drives.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteSizeLoader : MonoBehaviour
{
    public static SpriteSizeLoader Instance;

    private float lastSpriteSize;

    public List<GameObject> objectsToResize = new List<GameObject>();
    public bool adjustChildren = true;

    private void Awake()
    {
        Instance = this;

        LoadSettings();
        SpriteSizeManager.OnSpriteSizeChanged += OnSpriteSizeChanged;
    }

    private void OnDestroy()
    {
        SpriteSizeManager.OnSpriteSizeChanged -= OnSpriteSizeChanged;
    }

    private void OnSpriteSizeChanged(float newSize)
    {
        AdjustSpriteSize(newSize);
        lastSpriteSize = newSize;
    }

    /// <summary>
    /// The scale is absolute, not relative: a size of 0.2 gives (0.2, 0.2, 0.2). With
    /// adjustChildren set, the object's own renderer and inactive descendants are included. Without
    /// it, only the object's own renderer changes.
    /// </summary>
    public void AdjustSpriteSize(float newSize)
    {
        foreach (GameObject obj in objectsToResize)
        {
            if (obj == null)
                continue;

            if (adjustChildren)
            {
                foreach (SpriteRenderer spriteRenderer in obj.GetComponentsInChildren<SpriteRenderer>(true))
                {
                    spriteRenderer.transform.localScale = Vector3.one * newSize;
                }
            }
            else
            {
                SpriteRenderer spriteRenderer = obj.GetComponent<SpriteRenderer>();
                if (spriteRenderer != null)
                    spriteRenderer.transform.localScale = Vector3.one * newSize;
            }
        }
    }

    private void LoadSettings()
    {
        lastSpriteSize = SettingsSave.Current.GetFloat("SPRITESIZE", SpriteSizeManager.initialSpriteSize);
        AdjustSpriteSize(lastSpriteSize);
    }
}
