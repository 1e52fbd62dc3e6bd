/*
 * Links this object's active, interactable child Buttons into a vertical loop using the configured
 * navigation mode. OnEnable collects and links them, and with oneTime set it does so only on the
 * first enable; GetButtons rebuilds the list and then calls FixNavigation itself.
 */
using System.Collections.Generic;
using MoreLinq.Extensions;
using UnityEngine;
using UnityEngine.UI;

public class AutoUINavigationFix : MonoBehaviour
{
    [SerializeField] Navigation.Mode mode = Navigation.Mode.Explicit;
    [SerializeField] List<Button> buttons = new();
    [SerializeField] private bool getButtons = true, fixNavigation = true, oneTime = true;
    private Coroutine _coroutine;
    private bool _hasBeenFixed;
    void OnEnable()
    {
        if (oneTime && _hasBeenFixed) { return; }
        _hasBeenFixed = true;
        if (getButtons)
            GetButtons();
        if (fixNavigation)
            FixNavigation();
    }

    public void GetButtons()
    {
        buttons.Clear();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (child.gameObject.activeSelf && child.TryGetComponent(out Button button) && button.interactable)
            {
                buttons.Add(button);
            }
        }
        FixNavigation();
    }

    public void FixNavigation()
    {
        List<Button> btns = buttons;
        if (btns.Count == 0) return;
        Button prevButton = null;
        Navigation prevNav = new Navigation();
        foreach (Button button in btns)
        {
            Navigation referenceNav = button.navigation;
            referenceNav.mode = mode;
            referenceNav.selectOnUp = prevButton != null ? prevButton : btns[btns.Count - 1];
            // Navigation is a struct, so each previous button's copy gets its down target here and
            // is written back on the next line.
            prevNav.selectOnDown = prevButton != null ? button : null;
            if (prevButton) prevButton.navigation = prevNav;
            prevButton = button;
            prevNav = referenceNav;
        }
        // This closes the loop: with [A, B, C], A's up target is C and C's down target is A, and a
        // lone button points to itself both ways.
        prevNav.selectOnDown = btns[0];
        btns[btns.Count - 1].navigation = prevNav;
    }

}
