/*
 * Remembers the item name a notification slot was activated with. On a ViewInventory input, it
 * opens the pause menu's inventory panel with the selector moved to that item.
 */
using UnityEngine;
using UnityEngine.InputSystem;

using static GameInput;

public class ItemNotification : MonoBehaviour
{
    private string itemPickedup;

    private void UnregisterInput()
    {
        // Deactivate removes this handler before hiding the slot.
        Deregister(KeyMap.ViewInventory, 200000, OnViewInventoryInput);
    }

    public void Activate(string itemName)
    {
        itemPickedup = itemName;
    }

    public void Deactivate()
    {
        UnregisterInput();
        gameObject.SetActive(false);
    }

    public void OpenInventory()
    {
        PauseMenu.Instance.ReadyDelayCall(0.05f);
        PauseMenu.Instance.TogglePausePanelCall(PauseMenu.PausePanels.Inventory, true);
        InventorySystemScript.Instance.MoveSelectorToIndex(itemPickedup);
    }

    public bool OnViewInventoryInput(InputAction.CallbackContext ctx)
    {
        // The input is acted on only in its started phase and only while no TutorialOneTimeScreen
        // exists; the method returns true in every case.
        if(ctx.started && TutorialOneTimeScreen.Instance == null)
            OpenInventory();
        return true;
    }
}
