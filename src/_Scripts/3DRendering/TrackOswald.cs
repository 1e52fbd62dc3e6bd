using UnityEngine;

/// <summary>
/// Keeps this UI element over the player every frame. bgTransformFix moves the opposite way so it
/// stays fixed on screen.
/// </summary>
public class TrackOswald : MonoBehaviour
{
    // We need our own rectTransform
    RectTransform rectTransform;
    // We need a canvas to track
    [SerializeField] RectTransform bgTransformFix;
    // We need a reference to our mainCamera
    Camera mainCamera;
    // We need a canvas to reference
    [SerializeField] RectTransform canvasRectTransform;
    [SerializeField] Vector3 offset;

    private void OnEnable()
    {
        rectTransform = this.GetRectTransform();
        // Camera.main is cached only on enable.
        mainCamera = Camera.main;
    }

    private void Update()
    {
        Track();
    }

    public void Track()
    {
        if(!AdventurePC.Instance)
        {
            return;
        }
        // Viewport: Rectangle in 0-1
        // Screenpoint: Map of actual pixel coords
        Vector2 ViewportPosition = mainCamera.WorldToViewportPoint(AdventurePC.Instance.Position + offset);

        // Maps viewport 0..1 to canvas units centred on the middle. x = 0.75 on a 1920-wide canvas
        // gives 1440 - 960 = 480. This assumes the element is anchored at the canvas centre.
        Vector2 canvasPos = new Vector2(
            (ViewportPosition.x * canvasRectTransform.sizeDelta.x) - canvasRectTransform.sizeDelta.x * 0.5f,
            (ViewportPosition.y * canvasRectTransform.sizeDelta.y) - canvasRectTransform.sizeDelta.y * 0.5f
        );

        // Set pos
        rectTransform.anchoredPosition = canvasPos;
        // Cancels the parent's movement for the background.
        bgTransformFix.anchoredPosition = -rectTransform.anchoredPosition;
    }
}
