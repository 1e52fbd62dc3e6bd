/*
 * Fills a text label with every icon for one input device, so imported glyphs can be checked by
 * eye. Each per-device method only passes a fixed device key to PopulateTextByDevice. That method
 * sets the label's sprite asset for the key and picks the matching icon array from the shared icon
 * database.
 */
using TMPro;
using UnityEngine;

/*
 WHAT IT DOES:
	Helps view import glyphs quicker*/

public class FontTester : MonoBehaviour
{
    private void PopulateTextByKeyboard(TMP_Text label)
    {
        PopulateTextByDevice(label, "KeyboardMouse");
    }

    private void PopulateTextByDualshock(TMP_Text label)
    {
        PopulateTextByDevice(label, "Gamepad_Dualshock");
    }

    private void PopulateTextByGamepad(TMP_Text label)
    {
        PopulateTextByDevice(label, "Gamepad");
    }

    private void PopulateTextBySwitch(TMP_Text label)
    {
        PopulateTextByDevice(label, "Switch");
    }

    private void PopulateTextByAtari(TMP_Text label)
    {
        PopulateTextByDevice(label, "Atari");
    }

    private void PopulateTextByDevice(TMP_Text label, string device)
    {
        // Cleared first because each entry is appended to the label's text below.
        label.text = string.Empty;

        label.spriteAsset = SingletonSO<DynamicInputIconDatabaseScript>.Instance.GetSpriteAsset(device);

        // Any key other than the five listed falls back to the keyboard icons, even though the
        // sprite asset was fetched for that unknown key.
        DynamicInputIconDatabaseScript.IconData[] val = device switch
        {
            "KeyboardMouse" => SingletonSO<DynamicInputIconDatabaseScript>.Instance.GetKeyboardIcons,
            "Gamepad_Dualshock" => SingletonSO<DynamicInputIconDatabaseScript>.Instance.GetDualshockIcons,
            "Gamepad" => SingletonSO<DynamicInputIconDatabaseScript>.Instance.GetGamepadIcons,
            "Switch" => SingletonSO<DynamicInputIconDatabaseScript>.Instance.GetSwitchIcons,
            "Atari" => SingletonSO<DynamicInputIconDatabaseScript>.Instance.GetAtariIcons,
            _ => SingletonSO<DynamicInputIconDatabaseScript>.Instance.GetKeyboardIcons
        };

        foreach (DynamicInputIconDatabaseScript.IconData item in val)
        {
            // Each icon name is written once as plain text and once as the sprite tag's name, then
            // two newlines leave a blank line between entries.
            string insert = string.Format("Name: {0}:<sprite name=\"{1}\">{2}{3}", item.GetName(), item.GetName(), newLine, newLine);

            label.text += insert;
        }
    }

    private const char newLine = '\n';
}
