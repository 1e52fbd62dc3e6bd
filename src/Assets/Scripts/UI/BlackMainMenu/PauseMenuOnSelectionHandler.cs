/*
 * Keeps a group of pause-menu buttons exclusive: InitializeButtons marks only initBtn as selected,
 * and OnSelect clears every other button in menuButtons.
 */
using UnityEngine;

public class PauseMenuOnSelectionHandler : MonoBehaviour
{
    [SerializeField] PauseMenuButtonSelected[] menuButtons;
    [SerializeField] PauseMenuButtonSelected initBtn;

    /// <summary>
    /// Leaves currentBtn's own state unchanged, and does nothing when the array is null.
    /// </summary>
    public void OnSelect(PauseMenuButtonSelected currentBtn)
    {
        if (menuButtons== null) return;
        // Loop through all buttons
        foreach (var btn in menuButtons)
        {
            if(currentBtn != btn)
            {
                btn.SetSelected(false);
            }
        }
    }
    /// <summary>
    /// If initBtn is not in menuButtons, every button ends up deselected.
    /// </summary>
    public void InitializeButtons() {
        // Loop through all buttons
        foreach (var btn in menuButtons)
        {
            if(initBtn != btn)
            {
                btn.SetSelected(false);
            }else{
                btn.SetSelected(true);
            }
        }
    }
}
