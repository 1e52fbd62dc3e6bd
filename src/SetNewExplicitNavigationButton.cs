/*
 * Both methods replace the given button's navigation with nav only when the global save holds an
 * int under the game-completed key, whatever its value. Otherwise the button keeps its current
 * navigation.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetNewExplicitNavigationButton : MonoBehaviour
{
    public Navigation nav;
    public void SelectNewDownNavigation(Button down)
    {
        if (GlobalSave.Current.HasInt("ExtraMenuManager: IsGameCompleted"))
        {
            down.navigation = nav;
        }
    }
    
    public void SelectNewUpNavigation(Button up)
    {
        if (GlobalSave.Current.HasInt("ExtraMenuManager: IsGameCompleted"))
        {
            up.navigation = nav;
        }
    }
}
