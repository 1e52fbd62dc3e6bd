/*
 * Each frame, projects Oswald's position plus an offset into this canvas's local space and moves
 * and resizes a vignette rect toward that point. Softness is both the mask's softness and the
 * blend factor between the centered, original-size state and the tracking state. Oswald comes from
 * the player instance when there is one, otherwise from the game manager, and a frame with no
 * Oswald changes nothing.
 */
using Coffee.UISoftMask;
using NoxLibrary;
using UnityEngine;

public class VignetteStamina : MonoBehaviour
{
    [SerializeField] Vector3 offset;
    [SerializeField] float softness;
    [SerializeField] Camera mainCamera;
    [SerializeField] SoftMask vignetteMask;
    [SerializeField] RectTransform vignetteRect;

    [SerializeField] Vector2 originalSize;
    [SerializeField] Vector2 trackingSize;

    Vector3 trackPosition;

    float CurrentTimeScale => Time.timeScale;

    public void SetOffset(Vector3 offset)
    {
        this.offset = offset;
    }
    
    public void SetSoftness(float softness)
    {
        this.softness = softness;
    }

    private void OnEnable()
    {
        if (mainCamera = Camera.main)
        {
            if (GetComponent<Canvas>() is Canvas canvas)
            {
                canvas.worldCamera = mainCamera;
            }
        }
    }

    void Update()
    {
        Oswald oswald = null;
        if (AdventurePC.Instance)
        {
            oswald = AdventurePC.Instance as Oswald;
        }
        else if (SingletonMB<GameManager>.Instance && SingletonMB<GameManager>.Instance.Oswald)
        {
            oswald = SingletonMB<GameManager>.Instance.Oswald;
        }
        
        if(oswald == null)
        {
            return;
        }
        
        var viewportPosition = mainCamera.WorldToViewportPoint(oswald.Position + offset);
        // Viewport coordinates run from 0 to 1, so scaling by this rect's size and subtracting
        // half centers them: on an 800x600 rect, viewport (0.5, 0.5) maps to (0, 0) and (1, 1)
        // maps to (400, 300).
        var proportionalPosition = new Vector2(viewportPosition.x * this.GetRectTransform().sizeDelta.x - this.GetRectTransform().sizeDelta.x * 0.5f, viewportPosition.y * this.GetRectTransform().sizeDelta.y - this.GetRectTransform().sizeDelta.y * 0.5f);

        trackPosition = proportionalPosition;

        if(vignetteMask)
        {
            vignetteMask.softness = softness;
        }

        // Unity's Lerp clamps t to 0..1, so softness 0 keeps the rect centered at originalSize and
        // softness 1 puts it on the tracked point at trackingSize.
        var t = softness;
        vignetteRect.anchoredPosition = Vector2.Lerp(Vector2.zero, trackPosition, t);

        vignetteRect.SetWidth(Mathf.Lerp(originalSize.x, trackingSize.x, t));
        vignetteRect.SetHeight(Mathf.Lerp(originalSize.y, trackingSize.y, t));
    }
}
