using UnityEngine;

public class MenuControllerUtility : MonoBehaviour
{
    /// <summary>
    /// Open a specific menu in the MenuController Instance based on the item owned identifier
    /// </summary>
    /// <param name="itemID">ItemID</param>
    public static void OpenItemMenu(string itemID)
    {
        // Opens only when at least one of the item is owned and the icon database maps its sprite
        // to a menu.
        GameSave.SavedItem owned = GameSave.Current.GetOwnedItem(itemID);
        string menu;
        if(owned.amount > 0)
        {
            if (SingletonSO<ItemIconDatabase>.Instance.TryGetMenu(owned.sprite, out menu))
            {
                if(SingletonMB<MenuController>.Instance)
                    SingletonMB<MenuController>.Instance.OpenMenu(menu);
            }
        }
    }

    /// <summary>
    /// Close the menu that the player opened once their animation starts
    /// </summary>
    public void CloseMenuIfExists()
    {
        // Waits until a menu is active, then closes it; if none ever opens, nothing is closed.
        this.InvokeDelayed(new WaitUntil(() => SingletonMB<MenuController>.Instance && SingletonMB<MenuController>.Instance.HasActiveMenu), () =>
        {
            SingletonMB<MenuController>.Instance?.CloseMenu();
        });
    }
}
