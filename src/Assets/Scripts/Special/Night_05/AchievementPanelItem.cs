/*
 * A UI row that shows an achievement's icon, title and description, and switches between its
 * locked and unlocked views. Initialize binds the data and turns on the State object only if the
 * player holds the achievement, looked up by title. InitializeAsHidden only swaps the views and
 * leaves the text as it was. In the editor, OnValidate copies the assigned achievement into the
 * object name and the fields.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AchievementPanelItem : MonoBehaviour {
    public AchievementDataScript RelatedAchievement;
    
    public Image Icon;
    public TMP_Text Label;
    public TMP_Text Description;
    public GameObject State;
    public GameObject LockedGameObject;
    public GameObject UnlockedGameObject;

    void Awake() {
        Icon.sprite = RelatedAchievement?.icon;
        // If no achievement is assigned, the label and description fall back to the literal
        // "ERR04".
        Label.text = RelatedAchievement?.title ?? "ERR04";
        Description.text = RelatedAchievement?.description ?? "ERR04";
    }

    public void Initialize(AchievementDataScript data) {
        UnlockedGameObject.SetActive(true);
        LockedGameObject.SetActive(false);

        Icon.sprite = data.icon;
        Label.text = data.title;
        Description.text = data.description;

        RelatedAchievement = data;
        // RelatedAchievement is set just above, so the lookup uses the new data's title.
        State?.SetActive(AchievementManager.HasAchievement(RelatedAchievement.title));
    }
    public void InitializeAsHidden() {
        UnlockedGameObject.SetActive(false);
        LockedGameObject.SetActive(true);
    }

    void OnValidate() {
        if (RelatedAchievement) {
            name = $"Achievement: {RelatedAchievement?.title ?? "ERR04"}";

            if (Label) {
                Label.text = RelatedAchievement?.title ?? "ERR04";
            }
            if (Description) {
                Description.text = RelatedAchievement?.description ?? "ERR04";
            }
            if (Icon) {
                Icon.sprite = RelatedAchievement?.icon;
            }
            State?.SetActive(false);
        }
    }
}
