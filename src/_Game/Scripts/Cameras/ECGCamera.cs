/*
 * Every frame, points the assigned canvas at the current main camera. A separate helper sets the
 * object's CanvasGroup alpha to 1 when an AdventurePC instance exists and to 0 otherwise.
 */
using LazyMagic;
using UnityEngine;

public class ECGCamera : MonoBehaviour
{
    [SerializeField] Canvas CurrentCanvas;
    private bool hasCinematic;
    private float canvasAlpha;
    // Update is called once per frame
    void Update()
    {
        CurrentCanvas.worldCamera = Camera.main;
    }
    void HandleIconVisibility()
    {
        canvasAlpha = (AdventurePC.Instance == null) ? 0 : 1;

        UnityEngine.Debug.LogError(hasCinematic);
        gameObject.GetComponent<CanvasGroup>().alpha = canvasAlpha;
    }
}
