using UnityEngine;
using TMPro;

// Script to set the color of a TMP_Text (TextMeshPro) in code

public class SetTmpTextColor : MonoBehaviour
{
    // Placed inspector public field that can be changed in editor:
    public Color color;

    // Code method that changes the actual color:
    public void SetColor()
    {
        // Gets the TMP_Text component and stores it in a variable for later use:
        TMP_Text textMesh = GetComponent<TMP_Text>();

        // Sets the color property in the TMP_Text variable to the color set
        // in the editor in the component:
        // GetComponent returns null if no component was found, so a null check is used:
        if(textMesh != null) {
            // A missing TMP_Text makes this a no-op. The component is looked up on every call.
            textMesh.color = color;
        }
    }
}
