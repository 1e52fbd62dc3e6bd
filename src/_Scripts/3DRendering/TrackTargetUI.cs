using UnityEngine;

/// <summary>
/// Projects any target onto the canvas the same way TrackOswald projects the player.
/// </summary>
public class TrackTargetUI : MonoBehaviour
{
    // We need our own rectTransform
    private RectTransform rectTransform;
    // We need a reference to our mainCamera
    private Camera mainCamera;
    // We need a reference to our target
    [SerializeField] private Transform target;
    // We need a canvas to reference
    [SerializeField] private RectTransform canvasRectTransform;

    [SerializeField] private Vector3 offset;

    private void OnEnable()
    {
        rectTransform = this.GetRectTransform();
        // Camera.main is cached on enable, so a camera change is picked up only after re-enabling.
        mainCamera = Camera.main;
    }

    private void Update()
    {
        Track();
    }

    public void Track()
    {
        if(!target)
        {
            return;
        }
        // Viewport: Rectangle in 0-1
        // Screenpoint: Map of actual pixel coords
        Vector2 ViewportPosition = mainCamera.WorldToViewportPoint(target.position + offset);

        // y = 0.25 on a 1080-high canvas gives 270 - 540 = -270, which is below the centre.
        Vector2 canvasPos = new Vector2(
            (ViewportPosition.x * canvasRectTransform.sizeDelta.x) - canvasRectTransform.sizeDelta.x * 0.5f,
            (ViewportPosition.y * canvasRectTransform.sizeDelta.y) - canvasRectTransform.sizeDelta.y * 0.5f
        );

        // Set pos
        rectTransform.anchoredPosition = canvasPos;
    }
}
