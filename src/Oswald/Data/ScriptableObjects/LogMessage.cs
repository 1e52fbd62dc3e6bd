/*
 * Passes text from a scene component to the static Log message and error calls.
 */
using UnityEngine;

/// <summary>
/// Wrapper
/// </summary>
public class LogMessage : MonoBehaviour
{
    public void Message(string txt)
    {
        Log.Message(txt);
    }

    public void Error(string txt)
    {
        Log.Error(txt);
    }
}
