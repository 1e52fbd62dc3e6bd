/*
 * Keeps an assigned render texture sized to the screen, or to a fixed resolution when auto mode is
 * off, by releasing, resizing and recreating it. Resizing runs on enable and, in auto mode, on any
 * fixed update where the screen height differs from the texture height.
 */
using UnityEngine;

public class RenderTextureAutoResolution : MonoBehaviour
{
    [SerializeField] Vector2Int resolution = new Vector2Int(0, 0);
    [SerializeField] bool autoResolution = true;
    [SerializeField] RenderTexture texture;
    void OnEnable()
    {
        ChangeRes();
    }
    private void FixedUpdate()
    {
        // Only update when height is changed, for mobile.
        if (autoResolution && texture != null && Screen.height != texture.height)
        {
            ChangeRes();
        }
    }
    void ChangeRes()
    {
        if(texture == null)
        {
            return;
        }
        // The texture is released first because a created render texture cannot change size while
        // it is allocated.
        texture.Release();

        texture.width = autoResolution ? Screen.width : resolution.x;
        texture.height = autoResolution ? Screen.height : resolution.y;

        if (autoResolution)
        {
            resolution = new Vector2Int(Screen.width, Screen.height);
        }
        texture.Create();
    }
}
