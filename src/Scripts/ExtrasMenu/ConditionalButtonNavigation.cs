/*
 * Each frame, while targetObject is active, sets the button's navigation so up goes to
 * selectOnUpButton and down to conditionalTargetButton; nothing restores it when the object goes
 * inactive.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ConditionalButtonNavigation : MonoBehaviour
{
    public Button button;
    public Button selectOnUpButton;
    public Button selectOnDownButton;
    public Button conditionalTargetButton;

    public GameObject targetObject;

    private void Update()
    {
        if (CheckCondition())
        {
            SetButtonNavigation(conditionalTargetButton);
            return;
        }
    }

    private bool CheckCondition()
    {
        return targetObject.activeSelf;
    }

    private void SetButtonNavigation(Button conditionalTargetButton)
    {
        // Navigation is a struct, so it is copied, edited and assigned back for the change to take
        // effect.
        Navigation nav = button.navigation;
        nav.selectOnUp = selectOnUpButton;
        nav.selectOnDown = conditionalTargetButton;
        button.navigation = nav;
    }
}
