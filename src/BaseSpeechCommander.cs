using System.Text;
using UnityEngine;
using Logic.Speech;
using Logic;

/// <summary>
/// Base class for objects that converts text into speech through default TTS or UnityText2Speech
/// </summary>
public abstract class BaseSpeechCommander : MonoBehaviour
{
    // Protective sanitization for visual and grammatical integrity of the converted speech
    protected string MakeTextSpeakable(in string inputString)
    {
        // Only the last character is checked for a space, so "Hi  " becomes "Hi ". An empty input
        // returns empty. The "..." replacement runs before the other removals.
        StringBuilder stringStr = new StringBuilder(inputString);
        // Remove things that shouldn't be spoken
        stringStr.Replace("...", ".");
        stringStr.Replace("*", string.Empty);
        stringStr.Replace("<i>", string.Empty);
        stringStr.Replace("</i>", string.Empty);
        stringStr.Replace("<b>", string.Empty);
        stringStr.Replace("</b>", string.Empty);
        // Remove space at the end of the string
        if (stringStr.Length > 0)
            stringStr.Replace(" ", string.Empty, stringStr.Length - 1, 1);
        return stringStr.ToString();
    }
}
