/*
 * Hides the TextBox singleton, and the call is skipped when Instance is null.
 */
using UnityEngine;

public class TextBoxUtilities : MonoBehaviour
{
    public void CloseTextBox()
    {
        SingletonMB<TextBox>.Instance?.Hide();
    }
}
