/*
 * Sets the transition of a Button on the same object from a Selectable.Transition name. A string
 * that does not parse leaves it unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonExtendedCommands : MonoBehaviour
{
    public void SetTransitionType(string type)
    {
        Button button = GetComponent<Button>();

        if(button != null && button != null)
        {
            if(System.Enum.TryParse(type, out Selectable.Transition t))
            {
                button.transition = t;
            }
        }
    }
}
