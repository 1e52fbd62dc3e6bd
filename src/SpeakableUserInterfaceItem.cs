// The game's own type: marks a menu item that the menu voice reads when it is selected; its label's text unless a text is set.
using TMPro;
using UnityEngine;

public class SpeakableUserInterfaceItem : MonoBehaviour
{
    [SerializeField] private string textToSpeak;

    public string GetSpeakableText()
    {
        if (!string.IsNullOrEmpty(textToSpeak))
            return textToSpeak;

        var label = GetComponentInChildren<TMP_Text>();
        return label != null ? label.text : gameObject.name;
    }
}
