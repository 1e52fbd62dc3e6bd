/*
 * Sets up an item notification's button prompt. Sketchbook items map to the ViewSketchbook key and
 * every other menu type maps to ViewInventory. The key is passed to the optional converter, and
 * the label reads View followed by the menu type's enum name.
 */
using RenveDor.Localization;
using UnityEngine;
using UnityEngine.UI;

public class ItemNotifButtonPrompt : MonoBehaviour
{
    [SerializeField] private Image icon;
    [SerializeField] private TMPro.TMP_Text menuText;

    [Space]
    [SerializeField] private ConvertUISpriteImageScript convertUI;

    private GameInput.KeyMap keyType;
    private string itemMenuType;

    public void InitializeButtonPrompt(ItemMenuType menuType)
    {
        if (menuType == ItemMenuType.Sketchbook)
        {
            keyType = GameInput.KeyMap.ViewSketchbook;
            itemMenuType = "Sketchbook";
        }
        else
        {
            keyType = GameInput.KeyMap.ViewInventory;
            itemMenuType = "Inventory";
        }

        if (convertUI)
        {
            convertUI.Parse(keyType);
        }

        if (menuText)
        {
            menuText.text = "View " + menuType.ToString();
        }
    }
}
