/*
 * Inspector-callable hook that shows the popup for its serialized item, doing nothing when no
 * ItemPopupManager exists.
 */
using UnityEngine;

public class ItemPopupManagerCommands : MonoBehaviour
{
    [SerializeField] private PopupItem item;

    public void ShowPopup()
    {
        if (SingletonMB<ItemPopupManager>.Instance != null)
        {
            SingletonMB<ItemPopupManager>.Instance.ShowPopup(item);
        }
    }
}
