/*
 * Rewires one direction of the assigned Selectable's navigation per call. The targets take effect
 * only when its navigation mode is Explicit.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectableNavigationSetter : MonoBehaviour
{
    [SerializeField]
    private Selectable selectable;

    public void SetSelectOnUp(Selectable obj)
    {
        // Navigation is a struct, so a copy is edited and then written back as a whole.
        Navigation navigation = selectable.navigation;
        navigation.selectOnUp = obj;
        selectable.navigation = navigation;
    }

    public void SetSelectOnDown(Selectable obj)
    {
        Navigation navigation = selectable.navigation;
        navigation.selectOnDown = obj;
        selectable.navigation = navigation;
    }

    public void SetSelectOnLeft(Selectable obj)
    {
        Navigation navigation = selectable.navigation;
        navigation.selectOnLeft = obj;
        selectable.navigation = navigation;
    }

    public void SetSelectOnRight(Selectable obj)
    {
        Navigation navigation = selectable.navigation;
        navigation.selectOnRight = obj;
        selectable.navigation = navigation;
    }

    /// <summary>
    /// Clears only the up target and leaves the other directions as they were.
    /// </summary>
    public void SetSelectOnUpNull()
    {
        Navigation navigation = selectable.navigation;
        navigation.selectOnUp = null;
        selectable.navigation = navigation;
    }
}
