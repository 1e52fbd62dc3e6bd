/*
 * Each frame assigns Camera.main as the canvas world camera, so camera changes are followed.
 */
using UnityEngine;

public class InsanityIconCamera : MonoBehaviour
{
    [SerializeField]
    private Canvas CurrentCanvas;

    private void Update()
    {
        CurrentCanvas.worldCamera = Camera.main;
    }
}
