/*
 * On enable, sets this object's Canvas worldCamera to Camera.main, or to the Camera on the scene
 * object that GameObject.Find returns for cameraName.
 */
using UnityEngine;

public class AutoAssignCanvasCamera : MonoBehaviour
{
    [SerializeField]
    private bool useMainCamera;
    [SerializeField]
    private string cameraName;
    private bool finding;

    private void OnEnable()
    {
        finding =  true;
        var canvas = GetComponent<Canvas>();
        if (canvas is not null)
        {
            canvas.worldCamera = useMainCamera ? Camera.main : GameObject.Find(cameraName).GetComponent<Camera>();
        }

        finding = false;
    }
    void Update()
    {
    }
}
