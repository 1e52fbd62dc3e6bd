using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Hides the cursor after idleTimeThreshold seconds without mouse movement or clicks, but only
/// while the pause panel is cleared.
/// </summary>
public class CursorManager : MonoBehaviour
{
    public float idleTimeThreshold = 5.0f; // Time in seconds
    private float lastInputTime;
    private void Start()
    {
        Cursor.visible = true; // Ensure the cursor is visible at game start
        lastInputTime = Time.time; // Initialize the last input time
    }
    private void Update()
    {
        DetectMouseMovement();
    }

   public void DetectMouseMovement()
    {
        Vector2 mouseDelta = Mouse.current.delta.ReadValue();

        if(SingletonMB<PauseMenu>.Instance.IsPausePanelCleared)
        {
            // Visibility uses the input time from earlier frames, so moving after idling shows the
            // cursor again one frame later.
            if (Time.time - lastInputTime > idleTimeThreshold)
            {
                // Hide the cursor if idle for too long
                Cursor.visible = false;
            }
            else if (!Cursor.visible)
            {
                // Ensure the cursor is visible if input detected
                Cursor.visible = true;
            }

            if (mouseDelta.x != 0 || mouseDelta.y != 0 || Mouse.current.leftButton.wasPressedThisFrame || Mouse.current.middleButton.wasPressedThisFrame || Mouse.current.rightButton.wasPressedThisFrame)
            {
                lastInputTime = Time.time;
                return;
            }
        }
        else
        {
            // While paused, the cursor stays visible and the idle timer keeps resetting, so the
            // cursor does not vanish the moment play resumes.
            Cursor.visible = true;
            lastInputTime = Time.time;
        }

    }

}
