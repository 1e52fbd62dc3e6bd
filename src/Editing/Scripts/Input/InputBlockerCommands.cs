/*
 * Finds the object tagged PlayerInputBlocker and turns its InputBlocker component on or off.
 */
using UnityEngine;

public class InputBlockerCommands : MonoBehaviour
{
    public void EnableInputBlocker(bool flag)
    {
        GameObject.FindGameObjectWithTag("PlayerInputBlocker").GetComponent<InputBlocker>().enabled = flag;
    }
}
