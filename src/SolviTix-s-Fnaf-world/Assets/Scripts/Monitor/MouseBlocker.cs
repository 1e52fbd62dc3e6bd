/*
 * Shows a blocking object and hides the cursor when the gamepad scheme is active. Start checks
 * this once by comparing the scheme's name.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class MouseBlocker : SingletonMB<MouseBlocker>
{
    [SerializeField] private GameObject mouseBlocker;

    private void Start()
    {
        BlockMouse(GameInput.CurrentControlScheme == (GameInput.ControlScheme.Gamepad).ToString());
    }

    public void BlockMouse(bool flag)
    {
        // Acts only when the blocker's state actually changes, so each block or unblock is logged
        // once.
        if (flag && !mouseBlocker.activeSelf)
        {
            Log.Message("Mouse has been blocked");
            mouseBlocker.SetActive(flag);
            Cursor.visible = !flag;
        }
        else if (!flag && mouseBlocker.activeSelf)
        {
            Log.Message("Mouse has been unblocked");
            mouseBlocker.SetActive(flag);
            Cursor.visible = !flag;
        }
    }
}
