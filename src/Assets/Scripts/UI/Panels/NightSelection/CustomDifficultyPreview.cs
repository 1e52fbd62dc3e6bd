/*
 * Fills a preview of a save's custom difficulty. It resets the scrollbar and icon components,
 * copies aggression and chance values into sliders, and writes localized labels, where hiding
 * minigame level 1 shows Easy, 2 shows Medium and any other value Hard. Toggles in each panel turn
 * on when the save lists a key built from the panel name and the toggle's parent name.
 */
using RenveDor.Localization;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CustomDifficultyPreview : MonoBehaviour
{
    [SerializeField]
    private Slider springBonnieAggression;
    [SerializeField]
    private Slider chicaAggression;
    [SerializeField]
    private Slider purpleBonnieChance;
    [SerializeField]
    private Slider freddyChance;
    [SerializeField]
    private TMP_Text hidingMinigameText;
    [SerializeField]
    private TMP_Text difficultyText;
    [SerializeField]
    private TMP_Text frequentCheckpointsText;
    [SerializeField]
    private TMP_Text batteryQualityText;
    [SerializeField]
    private TMP_Text permaDeathText;
    [SerializeField]
    private TMP_Text noiseMakerBrekableText;
    [SerializeField]
    private GameObject[] togglePanels;

    public void UpdateUI(GameSave gameSave)
    {
        // Resets a Scrollbar on this same object to 1, if one exists.
        if (TryGetComponent(out Scrollbar s))
            s.value = 1;

        // Reset Animatronic Icons
        foreach (var icon in GetComponentsInChildren<AnimatronicIconUpdate>())
            icon.IconChange();


        // Update Sliders
        springBonnieAggression.value = gameSave.Difficulty_SpringBonnieAggression;
        chicaAggression.value = gameSave.Difficulty_ChicaAggression;
        purpleBonnieChance.value = gameSave.Difficulty_PurpleBonnieChance;
        freddyChance.value = gameSave.Difficulty_FreddyChance;

        // Update Texts
        hidingMinigameText.text = gameSave.Difficulty_HidingMinigames switch
        {
            1 => LocalizationManager.Get("Easy"),
            2 => LocalizationManager.Get("Medium"),
            _ => LocalizationManager.Get("Hard"),
        };
        // The level's ToString() text is used directly as the localization key.
        difficultyText.text = LocalizationManager.Get(gameSave.Difficulty_Level.ToString());
        // Each flag picks one of two fixed keys; for example, a true battery flag looks up Name
        // Brand.
        frequentCheckpointsText.text = LocalizationManager.Get(gameSave.Difficulty_FrequentCheckpoints ? "High" : "Low");
        batteryQualityText.text = LocalizationManager.Get(gameSave.Difficulty_GoodBattery ? "Name Brand" : "Generic");
        permaDeathText.text = LocalizationManager.Get(gameSave.Difficulty_Permadeath ? "On" : "Off");
        noiseMakerBrekableText.text = LocalizationManager.Get(gameSave.Difficulty_BreakableNoiseMakers ? "On" : "Off");

        foreach (GameObject panel in togglePanels)
        {
            string panelName = panel.name;

            // Panels whose name contains Hiding (case-sensitive) read the hiding spot list, and
            // every other panel reads the noise maker list.
            if (panelName.Contains("Hiding"))
            {
                foreach (Toggle toggle in panel.GetComponentsInChildren<Toggle>(true))
                {
                    // Inactive toggles are included. For a panel named Hiding whose toggle's
                    // GetParent() object is named Closet, the key checked is Hiding_Closet.
                    toggle.isOn = gameSave.Difficulty_AvailableHidingSpots.Contains(panelName + "_" + toggle.gameObject.GetParent().name);
                }
            }
            else
            {
                foreach(Toggle toggle in panel.GetComponentsInChildren<Toggle>(true))
                {
                    toggle.isOn = gameSave.Difficulty_AvailableNoiseMakers.Contains(panelName + "_" + toggle.gameObject.GetParent().name);
                }
            }
        }
    }
}
